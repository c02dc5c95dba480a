/*
 * Screen that starts the Facebook connection once it has finished showing. On success it opens the
 * Facebook opponent screen, and its left navigation button returns to the main screen.
 */
using UnityEngine;
using TelleTor.GameServer;
using UI.Helpers;
using UI.ElementControllers;
using System;

namespace UI.Controllers {

 
	[RequireComponent (typeof(UIPanel))]
	public class ConnectWithFacebookScreen : BaseController 
	{
		UIPanel viewPanel;
 
		void Awake()
		{
			viewPanel = GetComponent<UIPanel>();
		}
		public override void OnActivating(Action onDone)
		{
			base.OnActivating(onDone);
 		}
		
		public override void OnActivated()
		{
			base.OnActivated();
			
			// The success action is wrapped by WorkerAction.TimedOutCallback. The error action
			// only logs, because FacebookHelper shows its own alerts and navigation on failure.
			FacebookHelper.ConnectUserWithFacebook(this, WorkerAction.TimedOutCallback(()=>
			{
				UIController.instance.GotoFacebookOpponentScreen();
 			}),

			()=>
			{
				Debug.LogError("Error logging in to facebook... this is not handled here");
			});
		}
		
		public void GoBack()
		{
			UIController.instance.BackToMain();
		}
 
		public void GotoFindOpponentScreen()
		{
			UIController.instance.GotoFindOpponentScreen();
 		}
		
		public override Action GetLeftButtonDelegate()
		{
			return ()=>{GoBack();};
		}
	}
}
