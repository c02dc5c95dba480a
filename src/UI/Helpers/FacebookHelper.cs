/*
 * Connects the signed-in player to Facebook through the game server and handles each outcome with
 * alerts and navigation. ConnectUserWithFacebook first logs in through FacebookWrapper, then sends
 * the access token to the server. If the account already belongs to another user, the player can
 * switch to it with PleaseSwitchAccount, which logs in with that token and returns to the main
 * screen.
 */
using UnityEngine;
using TelleTor.GameServer;
using UI.Controllers;
using UI.ElementControllers;
using System;

namespace UI.Helpers {
 
	public static class FacebookHelper  {
 
 		//should be in the game server side code...
 		
		public static void PleaseSwitchAccount()
		{
			Debug.LogWarning("Please switch account");
			// Both success and failure wait for the working overlay to hide before showing an
			// alert. Only a successful switch passes true to GotoMain.
			GameServerAPI.DoFacebookLogin(FB.AccessToken,
				()=>
				{
					Debug.LogWarning("DONE ( now waiting for hideing overlay ");
					
					WorkingOverlay.Hide(
					()=>{
						UIController.instance.ShowAlert("Success", "You are now logged in as " + GameServerAPI.myUserDisplayName, ()=>{
							UIController.instance.GotoMain(true);
						});
					});
				},ee=>{

					Debug.LogError("Error switching account : " + ee.ToString());
					
					WorkingOverlay.Hide(
					()=>{
						UIController.instance.ShowAlert(string.Empty, "Could not log in: " + ee.message, ()=>{
							UIController.instance.GotoMain(false);
						});
					});
 				});
		}
		
		public static void ConnectUserWithFacebook(BaseController controllerToHide, Action onConnected, Action onError)
		{
			FacebookWrapper.instance.Login(()=>{
				GameServerAPI.DoConnectWithFacebook(FB.AccessToken, ()=>
				{
					if (onConnected != null)
					{
						onConnected();
					}
				}, (e)=>
				{
				// These two codes lead to the switch-account choice, and onError is not called on
				// this path.
				if ((e.errorCode == ErrorCodes.USER_NOTALLOWEDACTION) || (e.errorCode == ErrorCodes.USER_FACEBOOKACCOUNTALREADYINUSEBYANOTHERUSER))
				{
 					//have you played on this device before?
					var amIPlayedBefore = false;
	        		if (MatchListController.instance != null)
					{
						// A list that ClearList left null counts as empty. The result is never used.
						amIPlayedBefore = (MatchListController.instance.activeList != null && MatchListController.instance.activeList.Count != 0)
 							|| (MatchListController.instance.waitingList != null && MatchListController.instance.waitingList.Count != 0)
							|| (MatchListController.instance.completedList != null && MatchListController.instance.completedList.Count != 0);
					}
 
 
					GenericAlert.ShowWithOkCancel("Facebook account has been used before", "Cancel", "Switch account", 
					() =>{
							UIController.instance.GotoMain(false);
						},()=>{

						PleaseSwitchAccount();
					});
				}
				else
				{
					UIController.instance.ShowAlert("Error", e.message, ()=>{
						UIController.instance.GotoMain(false);
					});
					
					// Other server errors show the alert and call onError right away, without
					// waiting for the alert to close.
					if (onError != null)
					{
						onError();
					}
				}
				});
			},()=>
			{
				// Here the Facebook login itself failed. onError runs only after the alert is
				// dismissed, just before the main screen opens.
				UIController.instance.ShowAlertEx(string.Empty, ErrMsg.CouldNotConnectToFacebook, "Okay", 
				()=>
				{
					if (onError != null)
					{
						onError();
					}
					UIController.instance.GotoMain(false);
				});
			});
				
		}
 
	}
}
