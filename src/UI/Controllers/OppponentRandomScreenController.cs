/*
 * Drives the screen that asks the game server for a random opponent and then starts a game with
 * them. OnActivating only sets up the searching state; the request itself is sent in OnActivated,
 * after the slide animation. The single btnStartGame serves as either Start or Retry, depending on
 * which delegate the last result put on its event router. `working` blocks overlapping requests
 * and going back until each request's callback has run.
 */
using UnityEngine;
using TelleTor.GameServer.Models;
using TelleTor.GameServer;


namespace UI.Controllers
{
	public class OppponentRandomScreenController : NewGameBaseController {

		public UILabel lblStatusText;
		public UILabel lblLoadingText;
		public UIButton btnStartGame;
		public LoadingIndicator loadingIndicator;

		public User selectedUser;

		/// <summary>
		/// Time.time when the current search began.
		/// </summary>
		public float timeBegin;

		bool working;

		/// <summary>
		/// Stores the opponent from the latest reply so the delayed display callback can read it.
		/// selectedUser is assigned only when the result is shown.
		/// </summary>
		private User defaultObject;

		public override void OnActivating (System.Action onDone)
		{
			base.OnActivating (onDone);
			SetSearch();
		}

		void SetSearch() {
			timeBegin = Time.time;
			btnStartGame.gameObject.SetActive(false);
			loadingIndicator.Show();
			lblLoadingText.text = Texts.Searching;
			lblLoadingText.gameObject.SetActive(true);
			lblStatusText.gameObject.SetActive(false);
		}

		/// <summary>
		/// Retry puts the searching UI back before sending a new request, so the old result is
		/// hidden during the wait.
		/// </summary>
		void Retry() {
			SetSearch();
			FindRandomUser();
		}

		//when we are active after sliding animations
		public override void OnActivated()
		{
			base.OnActivated();
			FindRandomUser();
		}

		//Fetch a new opponent when the new game screen has been activated.
		void FindRandomUser() {
			if(working) {
				Debug.LogError("Error we are allready working on finding a random opponent");
				return;
			}
			working = true;

			GameServerAPI.DoGetRandomOpponent (
				(User defObj) => { //success
					defaultObject = defObj;
					// The name is shown only after the indicator's minimum display time. The
					// button is re-enabled here because StartNewGame may have disabled it earlier.
					loadingIndicator.EnsureShowedAtLeastSomeTime(() => {
						lblStatusText.gameObject.SetActive(true);
						lblLoadingText.gameObject.SetActive(false);

						//we found a user :)
						selectedUser = defaultObject;

						lblStatusText.text = defaultObject.DisplayName + Texts.WillBeYourOpponent;
						btnStartGame.gameObject.SetActive(true);
						btnStartGame.buttonLabel.text = "Start";
						btnStartGame.GetComponent<NGUIButtonEventRouter>().onClickedDelegate = StartNewGame;

						btnStartGame.collider.enabled = true;
						btnStartGame.SetState(UIButtonColor.State.Normal, true);


						loadingIndicator.Stop();
						working = false;
					});
				},
				(Error e) => { //error
					Debug.LogError("Error: " + e.message);

					lblStatusText.gameObject.SetActive(true);
					lblLoadingText.gameObject.SetActive(false);

					lblStatusText.text = Texts.FindRandom_ErrorNoUser;
					btnStartGame.gameObject.SetActive(true);
					btnStartGame.buttonLabel.text = "Retry";
					btnStartGame.GetComponent<NGUIButtonEventRouter>().onClickedDelegate = Retry;

					loadingIndicator.Stop();
					working = false;
				});
		}

		public void StartNewGame() {
			if(working) {
				Debug.LogError("error we are allready working");
				return;
			}
			working = true;
			lblStatusText.text = Texts.CreatingGame;
			// The button is disabled, faded to 0.25 alpha and hidden before the request, so it
			// cannot be pressed twice. Both paths restore the collider and alpha.
			btnStartGame.collider.enabled = false;
			btnStartGame.GetComponent<UISprite>().alpha = 0.25f;
			btnStartGame.gameObject.SetActive(false);

			// The game request is sent after a 0.25 second wait.
			WorkerAction.WaitForSeconds(0.25f, () => {
				DoStartNewGame(selectedUser.UserName,
					() => { //success
						UIController.instance.GotoGameInfoScreen(false, false, false);
						btnStartGame.collider.enabled = true;
						btnStartGame.GetComponent<UISprite>().alpha = 1.0f;
						working = false;
					}, 
					(Error e) => { //error
						Debug.LogError("Error: " + e.message);
						working = false;

						lblStatusText.gameObject.SetActive(true);
						lblLoadingText.gameObject.SetActive(false);
						lblStatusText.text = Texts.FindRandom_UnknownError;

						// After a failure the button reappears with its delegate still set to
						// StartNewGame, so pressing it tries the same opponent again.
						btnStartGame.gameObject.SetActive(true);
						btnStartGame.collider.enabled = true;
						btnStartGame.GetComponent<UISprite>().alpha = 1.0f;
					});
			});
		}

		public void GoBack() {
			if(working) {
				Debug.LogError("Error we are working cannot go back right now");
				return;
			}
			UIController.instance.BackToMain();
		}

		public override System.Action GetLeftButtonDelegate()
		{
			return GoBack;
		}
	}
}
