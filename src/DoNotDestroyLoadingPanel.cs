/*
 * Keeps the loading panel across scene loads and hides it once a new level has loaded.
 */
using UnityEngine;

public class DoNotDestroyLoadingPanel : MonoBehaviour {

	void Awake () {
		DontDestroyOnLoad (gameObject);
	}

	void OnLevelWasLoaded(){
		gameObject.SetActive (false);
	}
}
