/*
 * Shows Google Play and Facebook login state by toggling logged-in and logged-out objects. Start
 * either marks Google Play as connected or calls Authenticate. The result then arrives through
 * onAuthenticateEvent, which Awake subscribes and RemoveListeners drops. Facebook is checked only
 * when FBInit is called.
 */
using TabTale;
using TabTale.MenuCore;
using TabTale.LeaderboardCore;
using UnityEngine;
using ModelView;
using TabTale.Plugins.Ga;

public class SocialServicesLogin : GameView {
	
	public bool connectedToGP;	// GooglePlay
	public bool connectedToFB;	//	Facebook
	public GameObject gpLoggedIn;
	public GameObject gpLoggedOut;
	public GameObject fbLoggedIn;
	public GameObject fbLoggedOut;
	
	#region Controller change facebook and google play
	
	[Inject] public SocialSyncCompletedSignal socialSyncCompletedSignal { get; set; } 
	[Inject] public ISocialNetworkService facebook  { get; set; } // Facebook
	[Inject] public ISocialService google  { get; set; } // Google Play
	
	
	#endregion
	
	#region Controller model stuff
	
	[Inject] public LeaderboardConfigModel leaderboardConfigModel { get; set; }
	
	#endregion
	
	private void Awake ()
	{
		base.Awake ();
		GameManager.gameManager._loginSystem = this;
		// Subscribed in Awake so the event is already attached when Start calls Authenticate.
		google.onAuthenticateEvent += OnGPAuthenticate;
	}

	private void Start ()
	{
		base.Start ();
		SetLoginBttns();
	}

	protected override void RemoveListeners ()
	{
		base.RemoveListeners ();
		google.onAuthenticateEvent -= OnGPAuthenticate;
	}

	public void SetLoginBttns()
	{

		// GooglePlay
		if (google.IsAuthenticated)
		{
			connectedToGP = true;
			gpLoggedIn.SetActive(true);
			gpLoggedOut.SetActive(false);
		}
		else
		{
			// The objects and flag for this branch are set later, in OnGPAuthenticate.
			GPInit();
		}
		
	}
	#region GooglePlay
	
	public void GPInit()
	{
		google.Authenticate();
	}
	
	private void OnGPAuthenticate(bool result)
	{
		if(result)
		{
			connectedToGP = true;
			gpLoggedIn.SetActive(true);
			gpLoggedOut.SetActive(false);
		}
		else
		{
			connectedToGP = false;
			gpLoggedIn.SetActive(false);
			gpLoggedOut.SetActive(true);
		}
	}
	
	#endregion
	
	#region Facebook
	
	public void FBInit()
	{
		// The objects show logged-out before Login is requested, and nothing in this class updates
		// them once Login finishes.
		if (!facebook.IsLoggedIn)
		{
			fbLoggedIn.SetActive(false);
			fbLoggedOut.SetActive(true);
			connectedToFB = false;
			facebook.Login();
		}
		else
		{
			fbLoggedIn.SetActive(true);
			fbLoggedOut.SetActive(false);
			connectedToFB = true;
		}
	}
	
	#endregion
	
	#region GPLeaderboard
	
	public void GetLeaderboard()
	{
		// Does nothing when Google Play is not authenticated.
		if (google.IsAuthenticated)
		{
			google.ShowLeaderboard();
		}
	}
	
	#endregion
}
