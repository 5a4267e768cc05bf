/*
 * Holds references to an exclamation model and a particle system; Start is empty.
 */
using UnityEngine;

public class CharNotification : MonoBehaviour
{
    public Transform ExclamationMarkModel;
    public ParticleSystem ExclamationSFX;

	void Start ()
    {
	
	}
	

}
