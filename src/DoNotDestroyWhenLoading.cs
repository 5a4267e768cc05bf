/*
 * Keeps its GameObject alive across scene loads.
 */
using UnityEngine;

public class DoNotDestroyWhenLoading : MonoBehaviour {
	void Awake () {
		DontDestroyOnLoad (gameObject);
	}
}
