/*
 * Component holding one inspector reference to a smoke object.
 */
using UnityEngine;

public class effects : MonoBehaviour {

	public GameObject smoke;

}
