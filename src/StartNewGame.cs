/*
 * Shows the menu's loading panel, then loads the scene named Level.
 */
using UnityEngine;

public class StartNewGame : MonoBehaviour 
{
	public void StartNewGameLevel()
	{
		GameManager.mainMenu.LoadingPanel.SetActive(true);
		Application.LoadLevel("Level");
	}
}
