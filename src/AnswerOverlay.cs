/*
 * Shows a question hint panel and, after an answer, one of three result panels (right, wrong or
 * timed out), driving each change through UIAnimation objects and a spin animation on Brazuka.
 * Which result panel is up is kept in rightWrongOrTimedOutShown, and that state links the methods.
 * ShowRightOrWrong sets it. ShowQuestion hides the recorded panel and clears it, while
 * OnGameScreenActivated clears it too. HideOverlayForFinalQuestion hides the recorded panel and
 * runs its callback when the hide ends.
 */
using UnityEngine;

public class AnswerOverlay : MonoBehaviour {

	public UI.UIAnimation showAnimation;
	public UI.UIAnimation hideAnimation;
	public UI.UIAnimation waiting;

	public UIWidget background;
	public UILabel labelForHint;


	public UIWidget label_right;
	public UIWidget label_wrong;
	public UIWidget label_timeout;

	public UIWidget background_right;
	public UIWidget background_wrong;
	public UIWidget background_timeout;

	#region singleton

	/// <summary>
	/// Set in Awake; a second instance logs an error but still replaces the first, so the last one
	/// to wake wins.
	/// </summary>
	public static AnswerOverlay instance = null;

	void Awake(){
		if (instance != null) {
			Debug.LogError("Error more than once inst");
		}
		instance = this;
	}

	#endregion

	void Start () {
	}

	private bool questionShown= false;
	/// <summary>
	/// 0 means no result panel is up, 1 right, 2 wrong, 3 timed out.
	/// </summary>
	private int rightWrongOrTimedOutShown=0;

	void PlayShowRightOrWrong(){
	}

	/// <summary>
	/// Resets the state so the next ShowQuestion only deactivates all three result backgrounds and
	/// skips the hide animation.
	/// </summary>
	public void OnGameScreenActivated(){
		rightWrongOrTimedOutShown=0;
	}




	public void ShowRightOrWrong(bool correctAnswer,bool timedOut,System.Action onDoneShowing){
		// The question background hides while the result panel shows; nothing waits for this hide
		// to finish.
		hideAnimation.PlayFromStartWithNewTarget(background.gameObject, null, delegate(){
			Debug.Log("Done hiding");
		});

		GameObject shownObject = null;
		// Correct wins over timedOut, so correctAnswer=true with timedOut=true still shows the
		// right panel (state 1).
		if (correctAnswer) {

			background_right.gameObject.SetActive(true);
			background_wrong.gameObject.SetActive(false);
			background_timeout.gameObject.SetActive(false);
			shownObject = background_right.gameObject;
			rightWrongOrTimedOutShown=1;
		}else if(! timedOut){
			background_right.gameObject.SetActive(false);
			background_wrong.gameObject.SetActive(true);
			background_timeout.gameObject.SetActive(false);
			shownObject = background_wrong.gameObject;
			rightWrongOrTimedOutShown=2;
		}else{
			background_right.gameObject.SetActive(false);
			background_wrong.gameObject.SetActive(false);
			background_timeout.gameObject.SetActive(true);
			shownObject = background_timeout.gameObject;
			rightWrongOrTimedOutShown=3;
		}

		showAnimation.PlayFromStartWithNewTarget(shownObject, null, delegate(){
			Debug.Log("Done showing");
			// The waiting animation is rebuilt each time, so onDoneShowing runs only after both
			// the show and the waiting animation finish.
			waiting.Clear();
			waiting.Nothing(1, null);

			waiting.PlayFromStart(null, delegate(){
				Debug.Log("Done waiting");
				onDoneShowing();
			});



		});

		// The spin runs alongside the show, and its end is not awaited.
		Brazuka.instance.PlaySpinAnimation (delegate() {
			Debug.Log("Done spinning");
		});
	}

	public void ShowQuestion(string question){
		// Sets the hint text, activates the question background, plays the show animation and a
		// spin.
		System.Action callback =  delegate(){
			labelForHint.text = ""+question;
			background.gameObject.SetActive(true);
			showAnimation.PlayFromStartWithNewTarget(background.gameObject, null, delegate(){
				Debug.Log("Done showing");
			});
			Brazuka.instance.PlaySpinAnimation (delegate() {
				Debug.Log("Spin Animation");
			});
		};

		// The recorded result panel starts hiding, but callback runs at once, so the question
		// appears while the result fades. All three result backgrounds are deactivated only when
		// that hide ends.
		if (rightWrongOrTimedOutShown != 0) {
			UIWidget whichBackground=null;
			if(rightWrongOrTimedOutShown == 1){
				whichBackground = background_right;
			}else if(rightWrongOrTimedOutShown == 2){
				whichBackground = background_wrong;
			}else{
				whichBackground = background_timeout;
			}
			if(whichBackground == null){
				Debug.LogError("Error the background widget of right,wrong or timeout is null");
			}
			hideAnimation.PlayFromStartWithNewTarget(whichBackground.gameObject, null, delegate(){
				Debug.Log("Done hiding right wrong.. now shoing next step");
				background_right.gameObject.SetActive(false);
				background_wrong.gameObject.SetActive(false);
				background_timeout.gameObject.SetActive(false);
			});
			callback();
			// Cleared so a second ShowQuestion without a new result takes the else branch.
			rightWrongOrTimedOutShown=0;

		}else{
			background_right.gameObject.SetActive(false);
			background_wrong.gameObject.SetActive(false);
			background_timeout.gameObject.SetActive(false);
			callback();
		}


	}



	/// <summary>
	/// Unlike ShowQuestion, this waits for the hide to end before calling deleg and leaves
	/// rightWrongOrTimedOutShown unchanged. With no result panel recorded it only logs an error and
	/// deleg never runs.
	/// </summary>
	public void HideOverlayForFinalQuestion(System.Action deleg){
		if (rightWrongOrTimedOutShown != 0) {
			UIWidget whichBackground=null;
			if(rightWrongOrTimedOutShown == 1){
				whichBackground = background_right;
			}else if(rightWrongOrTimedOutShown == 2){
				whichBackground = background_wrong;
			}else{
				whichBackground = background_timeout;
			}
			if(whichBackground == null){
				Debug.LogError("Error the background widget of right,wrong or timeout is null");
			}

			Brazuka.instance.PlaySpinAnimation (delegate() {
				Debug.Log("Done spinning");
			});
			PanelWithAnswers.instance.HideWithAnimation();


			hideAnimation.PlayFromStartWithNewTarget(whichBackground.gameObject, null, delegate(){
				Debug.Log("Done hiding right wrong.. now shoing next step");
				deleg();
			});
			
		}else{
			Debug.LogError("Error we expected there to be a right wrong overlay displayed at this state");
		}
	}

}
