/*
 * Drives the screen where the player types a user name to look up an opponent and then starts a
 * game with them. OnActivating resets the screen to the find dialog with empty input. Search input
 * is enabled only once the slide-in has finished, in OnActivated. A find hides the find dialog and
 * shows a loading dialog. The result, success or error, is shown there after the indicator's
 * minimum display time. Both this class's `working` flag and the shared `Working.instance` flag
 * are raised for each server request and cleared in every callback. The left button is ignored
 * while the local flag is set.
 */
using UnityEngine;
using TelleTor.GameServer.Models;
using TelleTor.GameServer;
using UI.ElementControllers;

namespace UI.Controllers
{
	public class OpponentFindPlayerScreenController : NewGameBaseController {

		public UILabel labelForMessage;
		public UIInput labelForInput;
		public UIButton buttonFind;
		public UIButton buttonRetry;
		public UIButton btnStartGame;
		public UIWidget findDialog;
		public UIWidget loadingDialog;
		public UILabel labelStatus;
		public LoadingIndicator loadingDialogIndicator;
		public LoadingIndicator loadingDialogIndicator2;
		public UILabel labelFoundId;

		/// <summary>
		/// The user returned by the last successful lookup. StartGameClicked challenges this user
		/// by UserName.
		/// </summary>
		public User foundUser;
		/// <summary>
		/// The trimmed text that was searched. It is kept so the "not found" message names the term
		/// actually sent, even if the input changes.
		/// </summary>
		string searchingFor;

		bool working; 

		public override void OnActivating (System.Action onDone)
		{
			base.OnActivating (onDone);

			loadingDialog.gameObject.SetActive(false);
			btnStartGame.gameObject.SetActive(false);
			findDialog.gameObject.SetActive(true);
			buttonRetry.gameObject.SetActive(false);

			labelForInput.value = string.Empty;
			labelForInput.EnsureSelected();

			// Clears the retry router's callback left over from an earlier visit. A result later
			// assigns a new one.
			buttonRetry.GetComponent<NGUIButtonEventRouter>().onClickedDelegate = null;
		}

		public override void OnActivated ()
		{
			base.OnActivated ();

			SetSearchActive(true);
		}

		public void FindButtonClicked() {
			// Input made only of whitespace counts as empty, so no request is sent.
			if(string.IsNullOrEmpty(labelForInput.value.Trim())) {
				Debug.LogError("Error there is no input");
				return;
			}
			SetSearchActive(false);

			findDialog.gameObject.SetActive(false);
			loadingDialog.gameObject.SetActive(true);
			
			loadingDialogIndicator.Show();

			labelStatus.text = Texts.FindOpponent_Loading;

			if(working) {
				Debug.LogError("error we are allready working on some request");
			}
			Working.instance.SetWorking(true);
			working = true;

			labelFoundId.text = string.Empty;

			searchingFor = labelForInput.value.Trim();

			// The user name is trimmed again here. For example, " bob " is looked up as "bob".
			GameServerAPI.DoFindUserByUsername(labelForInput.value.Trim(), 
				(User defaultObject) => { //success
					// The result is shown only after the indicator has been visible for its
					// minimum time. Then the dialog switches to the found state and both working
					// flags are cleared.
					loadingDialogIndicator.EnsureShowedAtLeastSomeTime(() => {
						btnStartGame.gameObject.SetActive(true);
						btnStartGame.buttonLabel.text = "Start";
						buttonRetry.GetComponent<NGUIButtonEventRouter>().onClickedDelegate = StartGameClicked;

						foundUser = defaultObject;
						labelStatus.text = Texts.FindOpponent_PlayerFound;
						labelFoundId.text = string.Empty + defaultObject.DisplayName;
						working = false;
						loadingDialogIndicator.Stop();

						Working.instance.SetWorking(false);
					});
				}, (Error e) => { //error
					// Errors switch the dialog to a Retry button. That button returns to the find
					// dialog rather than resending the request.
					loadingDialogIndicator.EnsureShowedAtLeastSomeTime(() => {
						buttonRetry.gameObject.SetActive(true);
						buttonRetry.GetComponent<NGUIButtonEventRouter>().onClickedDelegate = RetryButtonClicked;
						buttonRetry.buttonLabel.text = "Retry";
						labelStatus.text = Texts.FindOpponent_Error;
						labelFoundId.text = Texts.FindOpponent_NotFound + " " + searchingFor;
						Debug.LogError(e.message);
						loadingDialogIndicator.Stop();
						working = false;

						Working.instance.SetWorking(false);
					});
				});
		}

		public void RetryButtonClicked() {
			buttonRetry.gameObject.SetActive(false);
			loadingDialog.gameObject.SetActive(false);

			findDialog.gameObject.SetActive(true);
			labelForInput.EnsureSelected();

			SetSearchActive(true);
		}

		public void StartGameClicked() {
			btnStartGame.gameObject.SetActive(false);
			if(working) Debug.LogError("error we are allready working on some request");
			Working.instance.SetWorking(true);
			working = true;
			loadingDialogIndicator2.Show();

			// Starts a game against the found user. The start button is hidden while the request
			// runs and shown again if the request fails.
			DoStartNewGame(foundUser.UserName,
				() => { //success
					UIController.instance.GotoGameInfoScreen(false, false, false);
					Working.instance.SetWorking(false);
					loadingDialogIndicator2.Stop();
					working = false;
				}, 
				(Error e) => { //error
					labelStatus.text = Texts.FindOpponent_ErrorCaption;
					labelFoundId.text = Texts.FindOpponent_CouldNotStartGame;
					Debug.LogError(e.message);
					// An existing challenge gets its own message, in place of the generic
					// could-not-start text.
					if(e.errorCode == ErrorCodes.CHALLENGE_ALREADYHAVECHALLENGE) {
						labelFoundId.text = Texts.FindOpponent_CouldNotStartGame2;
					}
					btnStartGame.gameObject.SetActive(true);
					Working.instance.SetWorking(false);
					loadingDialogIndicator2.Stop();
					working = false;
				});
		}

		/// <summary>
		/// Turns the find button and the input field on or off together, and shows or hides the
		/// on-screen keyboard to match.
		/// </summary>
		void SetSearchActive(bool enabled) {
			buttonFind.collider.enabled = enabled;
			buttonFind.SetState(enabled ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, true);
			labelForInput.collider.enabled = enabled;

			if(enabled) {
				Keyboard.Show(true);	
				labelForInput.isSelected = true;
			}
			else {
				Keyboard.Show(false);	
			}
		}

		public override System.Action GetLeftButtonDelegate() {
			return () => {
				if(working) {
					Debug.LogError("Error clicking home is ignored becourse we are wokring");
					return;
				}
				UIController.instance.GotoMain(false);
			};
		}
	}
}
