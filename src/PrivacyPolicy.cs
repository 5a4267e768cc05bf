/*
 * Opens the publisher's privacy policy page in a browser when PolicyBttn is called.
 */
using UnityEngine;

public class PrivacyPolicy : MonoBehaviour {

	public void PolicyBttn(){
		Application.OpenURL ("http://www.publisher.example/privacy_policy.html");
	}
}
