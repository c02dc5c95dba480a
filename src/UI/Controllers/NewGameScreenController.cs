/*
 * Handles the new-game screen's buttons by handing navigation to the UIController singleton,
 * passing an event name to FlurryPlayer.TrackEvent before each opponent choice. The Facebook
 * choice opens the Facebook opponent screen only when both GameServerAPI.isFacebookUser and
 * FB.IsLoggedIn are true, and otherwise opens the connect-with-Facebook screen.
 */
using UnityEngine;
using TelleTor.GameServer;

namespace UI.Controllers
{
	[RequireComponent(typeof(UIPanel))]
	public class NewGameScreenController : BaseController
	{
	
	
		UIPanel viewPanel;
	
		// Use this for initialization
		void Awake()
		{
			viewPanel = GetComponent<UIPanel>();
		}
	
	
		public void GoBack()
		{
			UIController.instance.GotoMain(false);
		}
	
		public void GotoRandomOpponnentScreen()
		{
			FlurryPlayer.TrackEvent("Start game random");
			UIController.instance.GotoRandomOpponentScreen();
		}
	
		public void GotoFacebookOpponentScreen()
		{
			FlurryPlayer.TrackEvent("Start game facebook");
			// Both checks must hold, so a Facebook user whose FB session is not logged in is sent
			// to the connect screen.
			if (GameServerAPI.isFacebookUser && FB.IsLoggedIn) {
				UIController.instance.GotoFacebookOpponentScreen();
			} else {
				UIController.instance.GotoConnectWithFacebookScreen();
			}
			
		}
	
		public void GotoFindOpponentScreen()
		{
			FlurryPlayer.TrackEvent("Start game find");
			UIController.instance.GotoFindOpponentScreen();
		}

		/// <summary>
		/// Wraps GoBack in a closure so the navigation bar's left button returns to the main screen
		/// without a wipe.
		/// </summary>
		public override System.Action GetLeftButtonDelegate ()
		{
			return () => {
				GoBack();
			};
		}
	
	}
}
