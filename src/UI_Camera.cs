/*
 * Keeps a single UI_Camera object alive across scene loads and discards any duplicates.
 */
using UnityEngine;

public class UI_Camera : MonoBehaviour {
	public static UI_Camera uiCamera;
	// Use this for initialization
	void Awake () {
		if (uiCamera == null) {
			uiCamera = this;
			DontDestroyOnLoad (this.gameObject);
		} else {
			// Any later instance, such as one in a reloaded scene, destroys itself.
			Destroy(this.gameObject);
		}
	}
}
