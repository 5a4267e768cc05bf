/*
 * Gives the object a random whole-degree rotation about one chosen axis when it starts.
 */
using UnityEngine;

public class RandomObjectRotation : MonoBehaviour {

	public bool xRotate = false;
	public bool yRotate = false;
	public bool zRotate = false;

	void Start()
	{
		// Each branch replaces the whole rotation, so if several flags are set only the last one
		// applies. The integer Range returns 0 to 359.
		if(xRotate)
		{
			transform.rotation = Quaternion.Euler(Random.Range(0,360),0,0	);
		}

		if(yRotate)
		{
			transform.rotation = Quaternion.Euler(0,Random.Range(0,360),0	);
		}

		if(zRotate)
		{
			transform.rotation = Quaternion.Euler(0,0,Random.Range(0,360)	);
		}
	}
}
