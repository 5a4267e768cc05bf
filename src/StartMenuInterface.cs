/*
 * Turns on the assigned loading object. Nothing here turns it off.
 */
using UnityEngine;

public class StartMenuInterface : MonoBehaviour 
{
	public GameObject loading;
	
	public void EnableLoadingTxt()
	{
		loading.SetActive (true);
	}
}
