/*
 * Switches between full-screen controllers and keeps a single static instance for other code to
 * reach. Each Goto method returns early while a transition is running. Otherwise it moves
 * currentController into previousController, makes the target current, calls its
 * OnWillBeActivated, configures the NavigationBar from the target's flags and button delegates,
 * and then starts a transition. A transition hides the old screen and shows the new one, and
 * isInTransition is cleared only when the show completes, so navigation requests made in between
 * are dropped. The class also builds modal alerts from a prefab and opens a challenge from a
 * push-notification payload.
 */
using UnityEngine;
using System.Collections;
using UI.Controllers;
using System.Collections.Generic;
using TelleTor.GameServer;
using TelleTor.GameServer.Models;
using System.Linq;
using UI.ElementControllers;
using SimpleJSON;
using System;

namespace UI.Controllers
{

public class UIController : MonoBehaviour
{

    public Camera nguiCamera;

    public BaseController mainScreen;
    public BaseController newGameScreen;
    public BaseController opponentFindPlayerScreen;
    public BaseController opponentRandomScreen;
    public BaseController opponentFacebookScreen;
    public BaseController gameInfoScreen;
    public BaseController gameScreen;
    public BaseController showCategoryView;
    public BaseController loginInformationScreen;
    public FinalScoreScreen finalScoreScreen;
    public SearchOtherFriendsController searchOtherFriendsController;

    public GameObject navigationBar;

    /// <summary>
    /// Set by MakeTransitionWithDeleg and MakeTransitionNow and cleared only in their show-complete
    /// callbacks; while it is true, every Goto method and every transition call returns without
    /// doing anything.
    /// </summary>
    public bool isInTransition;
    public GameObject genericAlert;
    public ModalScreenController modalController;
    /// <summary>
    /// Null until Start runs GotoMain, so the first transition has no screen to hide.
    /// </summary>
    public BaseController currentController;

    public GameObject findUserAlert;


    public UIPanel testKeyboardPanel;
    /// <summary>
    /// Holds the screen that was left by the most recent navigation; GotoMain clears it once its
    /// transition finishes.
    /// </summary>
    public BaseController previousController;

    public ConnectWithFacebookScreen connectWithFacebookScreen;
    public BlankScreen blankScreen;

    public WorkingOverlay workingOverlay;

    /// <summary>
    /// Holds the last UIController that ran Awake; the instance property returns it, and it is null
    /// before any Awake.
    /// </summary>
    static UIController _instance = null;


    /// <summary>
    /// Registers the singleton and hides every screen, so that the first transition in Start shows
    /// only the main screen.
    /// </summary>
    void Awake()
    {
        _instance = this;

        blankScreen.gameObject.SetActive(false);

        // mainScreen is activated and then deactivated a few lines later, so like every other
        // screen it ends up inactive.
        navigationBar.SetActive(true);
        mainScreen.gameObject.SetActive(true);
        newGameScreen.gameObject.SetActive(false);
        mainScreen.gameObject.SetActive(false);
        opponentFindPlayerScreen.gameObject.SetActive(false);
        opponentRandomScreen.gameObject.SetActive(false);
        opponentFacebookScreen.gameObject.SetActive(false);
        gameInfoScreen.gameObject.SetActive(false);
        gameScreen.gameObject.SetActive(false);
        workingOverlay.gameObject.SetActive(false);
        // Publishes the overlay through WorkingOverlay's static field even though the overlay
        // object is inactive.
        WorkingOverlay.instance = workingOverlay;
        searchOtherFriendsController.gameObject.SetActive(false);

        // Hides every existing child of the modal container. The container itself is activated
        // afterwards, so alerts parented to it later can appear.
        for (int i = 0; i < modalController.transform.childCount; i++)
        {
            Transform t = modalController.transform.GetChild(i);
            t.gameObject.SetActive(false);
        }

        showCategoryView.gameObject.SetActive(false);
        loginInformationScreen.gameObject.SetActive(false);

        modalController.gameObject.SetActive(true);

        testKeyboardPanel.gameObject.SetActive(false);

        currentController = null;
        previousController = null;


        finalScoreScreen.gameObject.SetActive(false);

        // The notification payload is parsed as JSON and its challengeId field is read as an int.
        // The challenge is then opened through a coroutine so it can wait for the match list to
        // load.
        PushNotifications.StartedFromNotification = (s) =>
        {
            JSONNode n = JSON.Parse(s);
            JSONNode challengeIdNode = n ["challengeId"];
            StartCoroutine(StartInChallenge(challengeIdNode.AsInt));
        };
    }

    /// <summary>
    /// Acts only when no screen is current yet or the home screen is current; on any other screen
    /// it does nothing.
    /// </summary>
    public IEnumerator StartInChallenge(int id)
    {
        Debug.Log("StartInChallenge for " + id);
        if ((currentController == null) ||(currentController == HomeScreenController.instance))
        {
            Debug.Log("Waiting for stuff");
            // Yields once per frame until a MatchListController exists, its shown-challenge list
            // is non-empty, and no download is running.
            while ((MatchListController.instance == null) || (MatchListController.instance.currentShownChallenges == null) || (MatchListController.instance.currentShownChallenges.Count == 0) || (MatchListController.instance.downloadInProgress == true))
            {
                yield return 0;
            }
            Debug.Log("Done waiitng.");
            // SingleOrDefault gives null when no shown challenge has the id and throws when more
            // than one does.
            Challenge currentChallenge = MatchListController.instance.currentShownChallenges.SingleOrDefault(x => (x.ChallengeId == id));
            if (currentChallenge == null)
            {
                // challenge does not exist anymore.
                Debug.Log("Challenge no longer exists.");
                yield break;
            }
            Debug.Log("Active opponent clicked");

            // challenge exists.
            string data = currentChallenge.ChallengeData;
            // An empty or null challenge payload shows an alert whose dismiss action does nothing,
            // and the coroutine stops.
            if (string.IsNullOrEmpty(data))
            {
                Debug.LogError("Error challenge data is not valid");
                GenericAlert.Show("Challenge is not valid", () =>
                {
                });
                yield break;
            }

            // A payload that Quiz.FromString turns into null is handled the same way as an empty
            // one.
            Quiz q = Quiz.FromString(data);
            if (q == null)
            {
                Debug.LogError("Error quiz data is not valid");
                GenericAlert.Show("Challenge is not valid", () =>
                {
                });
                yield break;
            }
            
            // The challenge and quiz are stored on ChallengeSystem, and the challenge on
            // GameInfoScreenController, before the home screen's OnChallengeClicked is called with
            // it.
            ChallengeSystem.Get().SetActiveChallengeObject(currentChallenge);
            ChallengeSystem.Get().SetActiveQuiz(q);
            
            GameInfoScreenController.curChallenge = currentChallenge;
            HomeScreenController.instance.OnChallengeClicked(currentChallenge);
            
            // Sets MatchListController.isDirty once the challenge has been opened.
            MatchListController.isDirty = true;
        }

    }

    /// <summary>
    /// Returns the instance registered in Awake, so it is null if read before that.
    /// </summary>
    public static UIController instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// currentController is still null here, so GotoMain records a null previous screen and the
    /// transition only shows the main screen.
    /// </summary>
    void Start()
    {
        GotoMain(false);
    }

    /// <summary>
    /// Gives an empty string when there is no previous screen; otherwise it gives the previous
    /// controller's object name.
    /// </summary>
    public string _previousViewName
    {
        get
        {
            if (previousController == null)
            {
                return String.Empty;
                
            }
            return previousController.name;
        }
    }
    
    /// <summary>
    /// Forwards to _previousViewName.
    /// </summary>
    public string previousViewName 
    {
        get
        {
            return _previousViewName;
        }
    }

    /// <summary>
    /// Returns true, after a warning, when a transition is already running; callers return
    /// immediately on true.
    /// </summary>
    bool CheckNoTransition()
    {
        if (isInTransition)
        {
            Debug.LogWarning("Error allready in transition - wait until done.");
            return true;
        }
        return false;
    }

    /// <summary>
    /// Does nothing if already on the main screen or during a transition. Otherwise it records the
    /// current screen as previous and delegates to the current controller's BackToMain, leaving
    /// currentController unchanged here.
    /// </summary>
    public void BackToMain()
    {
        if (currentController == mainScreen)
        {
            Debug.LogWarning("Trying to go back to main but we are allready on main");
            return;
        }
        if (CheckNoTransition())
        {
            return;
        }

        previousController = currentController;

        currentController.BackToMain();
    }

    /// <summary>
    /// Shows the general navigation order. currentController is switched before OnWillBeActivated
    /// and the navigation bar setup because both read the new controller, and the transition is
    /// started last because it sets isInTransition.
    /// </summary>
    public void GotoNewGame()
    {
        if (CheckNoTransition())
        {
            return;
        }
        FlurryPlayer.TrackEvent("Clicked on New Game");

        previousController = currentController;
        currentController = newGameScreen;

        currentController.OnWillBeActivated();

        // Passes the new controller's navigation-bar flags and its left and right button
        // delegates.
        NavigationBar.instance.OnViewChanged(currentController.navigationBarEnabled, currentController.navigationBarHasHomeButton, currentController.navigationBarHasSettingsButton, true, true, false, string.Empty, currentController.GetLeftButtonDelegate(), currentController.GetRightButtonDelegate(), false, string.Empty, string.Empty);

        MakeTransition(previousController, currentController);

    }

    /// <summary>
    /// Refuses, with an error log, when the main screen is already current. With
    /// wipeMatchListAndForceUpdate set, the match list is wiped before activation and refreshed
    /// only after the show completes. For example, GotoMain(true) from the game screen wipes the
    /// list, shows the main screen, then calls UpdateMatchListNow(true) and sets previousController
    /// to null, so previousViewName then returns an empty string.
    /// </summary>
    public void GotoMain(bool wipeMatchListAndForceUpdate)
    {
        if (CheckNoTransition())
        {
            return;
        }
        if (currentController == mainScreen)
        {
            Debug.LogError("Erroor we are allready on the mainscreen");
            return;
        }
        
        
        previousController = currentController;
        currentController = mainScreen;                

        if (wipeMatchListAndForceUpdate)
        {
            HomeScreenController.instance.WipeMatchList();
        }

        currentController.OnWillBeActivated();

        // The home-button flag is passed as false here instead of the controller's own value.
        NavigationBar.instance.OnViewChanged(currentController.navigationBarEnabled, false, currentController.navigationBarHasSettingsButton, true, true, false, string.Empty, currentController.GetLeftButtonDelegate(), currentController.GetRightButtonDelegate(), false, string.Empty, string.Empty);

        // The completion callback runs only when this transition actually starts; if
        // MakeTransitionWithDeleg rejects it, neither the refresh nor the reset of
        // previousController happens.
        MakeTransitionWithDeleg(previousController, currentController, () =>
                                {
            if (wipeMatchListAndForceUpdate)
            {
                HomeScreenController.instance.UpdateMatchListNow(true);
            }
            previousController = null;
        });
    }

    /// <summary>
    /// Same navigation order as GotoNewGame, for the random-opponent screen.
    /// </summary>
    public void GotoRandomOpponentScreen()
    {
        if (CheckNoTransition())
        {
            return;
        }        
        previousController = currentController;
        currentController = opponentRandomScreen;

        currentController.OnWillBeActivated();

        NavigationBar.instance.OnViewChanged(currentController.navigationBarEnabled, currentController.navigationBarHasHomeButton, currentController.navigationBarHasSettingsButton, true, true, false, string.Empty, currentController.GetLeftButtonDelegate(), currentController.GetRightButtonDelegate(), false, string.Empty, string.Empty);

        MakeTransition(previousController, currentController);
    }

    /// <summary>
    /// Reached from the new-game screen when Facebook is not usable.
    /// </summary>
    public void GotoConnectWithFacebookScreen()
    {
        if (CheckNoTransition())
        {
            return;
        }        
        previousController = currentController;
        currentController = connectWithFacebookScreen;

        currentController.OnWillBeActivated();

        NavigationBar.instance.OnViewChanged(currentController.navigationBarEnabled, currentController.navigationBarHasHomeButton, currentController.navigationBarHasSettingsButton, true, true, false, string.Empty, currentController.GetLeftButtonDelegate(), currentController.GetRightButtonDelegate(), false, string.Empty, string.Empty);

        MakeTransition(previousController, currentController);
    }

    /// <summary>
    /// Same navigation order as GotoNewGame, for the Facebook-opponent screen.
    /// </summary>
    public void GotoFacebookOpponentScreen()
    {
        if (CheckNoTransition())
        {
            return;
        }
        previousController = currentController;
        currentController = opponentFacebookScreen;

        currentController.OnWillBeActivated();

        NavigationBar.instance.OnViewChanged(currentController.navigationBarEnabled, currentController.navigationBarHasHomeButton, currentController.navigationBarHasSettingsButton, true, true, false, string.Empty, currentController.GetLeftButtonDelegate(), currentController.GetRightButtonDelegate(), false, string.Empty, string.Empty);

        MakeTransition(previousController, currentController);
    }
	
	/// <summary>
	/// The settings flag and the next two flags are passed as false here, unlike the other opponent
	/// screens.
	/// </summary>
	public void GotoSearchOtherFriendsScreen()
    {
        if (CheckNoTransition())
        {
            return;
        }
        previousController = currentController;
        currentController = searchOtherFriendsController;

        currentController.OnWillBeActivated();
		
        NavigationBar.instance.OnViewChanged(currentController.navigationBarEnabled, currentController.navigationBarHasHomeButton, false, false, false, false, string.Empty, currentController.GetLeftButtonDelegate(), currentController.GetRightButtonDelegate(), false, string.Empty, string.Empty);

        MakeTransition(previousController, currentController);
    }

    public void GotoFindOpponentScreen()
    {
        if (CheckNoTransition())
        {
            return;
        }
        previousController = currentController;
        currentController = opponentFindPlayerScreen;

        currentController.OnWillBeActivated();

        NavigationBar.instance.OnViewChanged(currentController.navigationBarEnabled, currentController.navigationBarHasHomeButton, currentController.navigationBarHasSettingsButton, true, true, false, string.Empty, currentController.GetLeftButtonDelegate(), currentController.GetRightButtonDelegate(), false, string.Empty, string.Empty);

        MakeTransition(previousController, currentController);
    }

    /// <summary>
    /// showPreviousChallenge and testMode are assigned after OnWillBeActivated, so that call still
    /// sees the values left from the screen's previous use.
    /// </summary>
    public void GotoGameInfoScreen(bool showPreviousChallenge, bool testMode, bool now)
    {
        if (CheckNoTransition())
        {
            return;
        }
        previousController = currentController;
        currentController = gameInfoScreen;

        currentController.OnWillBeActivated();

        (gameInfoScreen as GameInfoScreenController).showPreviousChallenge = showPreviousChallenge;

        NavigationBar.instance.OnViewChanged(currentController.navigationBarEnabled, currentController.navigationBarHasHomeButton, currentController.navigationBarHasSettingsButton, true, true, false, string.Empty, currentController.GetLeftButtonDelegate(), currentController.GetRightButtonDelegate(), false, string.Empty, string.Empty);

        gameInfoScreen.testMode = testMode;

        // now picks the immediate hide and show calls instead of the animated ones.
        if (!now)
        {
            MakeTransition(previousController, currentController);
        }
        else
        {
            MakeTransitionNow(previousController, currentController);
        }
    }

    /// <summary>
    /// The blank screen receives the screen being left and the didShow action before the transition
    /// starts; testMode is set after OnWillBeActivated.
    /// </summary>
    public void GotoBlankScreen(bool testMode, bool now, Action didShow)
    {
        if (CheckNoTransition())
        {
            return;
        }
        previousController = currentController;
        currentController = blankScreen;
        currentController.OnWillBeActivated();

        blankScreen.previousView = previousController;
        blankScreen.callback = didShow;

        NavigationBar.instance.OnViewChanged(currentController.navigationBarEnabled, currentController.navigationBarHasHomeButton, currentController.navigationBarHasSettingsButton, true, true, false, string.Empty, currentController.GetLeftButtonDelegate(), currentController.GetRightButtonDelegate(), false, string.Empty, string.Empty);

        blankScreen.testMode = testMode;

        if (!now)
        {
            MakeTransition(previousController, currentController);
        }
        else
        {
            MakeTransitionNow(previousController, currentController);
        }
    }

    /// <summary>
    /// Here testMode is set before activation, and the navigation bar gets the controller's two
    /// alternative caption lines with the alternative-caption flag set to true.
    /// </summary>
    public void GotoShowCategoryScreen(bool testMode)
    {
        if (CheckNoTransition())
        {
            return;
        }
        showCategoryView.testMode = testMode;
        previousController = currentController;
        currentController = showCategoryView;

        currentController.OnWillBeActivated();

        NavigationBar.instance.OnViewChanged(currentController.navigationBarEnabled, currentController.navigationBarHasHomeButton, currentController.navigationBarHasSettingsButton, false, false, false, string.Empty, currentController.GetLeftButtonDelegate(), currentController.GetRightButtonDelegate(), true, currentController.navigationBarCaptionAltLine1, currentController.navigationBarCaptionAltLine2);

        // now is fixed to false, so this screen is always shown through the animated
        // MakeTransition.
        var now = false;
        
        if (!now)
        {
            MakeTransition(previousController, currentController);
        }
        else
        {
            MakeTransitionNow(previousController, currentController);
        }
    }

    /// <summary>
    /// testMode is set before OnWillBeActivated, so activation sees the new value.
    /// </summary>
    public void GotoGameScreen(bool testMode, bool now)
    {
        if (CheckNoTransition())
        {
            return;
        }
        gameScreen.testMode = testMode;
        previousController = currentController;
        currentController = gameScreen;

        currentController.OnWillBeActivated();
        
        NavigationBar.instance.OnViewChanged(currentController.navigationBarEnabled, currentController.navigationBarHasHomeButton, currentController.navigationBarHasSettingsButton, true, true, false, string.Empty, currentController.GetLeftButtonDelegate(), currentController.GetRightButtonDelegate(), false, string.Empty, string.Empty);
        
        if (now)
        {
            MakeTransitionNow(previousController, currentController);
        }
        else
        {
            MakeTransition(previousController, currentController);
        }
    }
    
    /// <summary>
    /// The caption is enabled from the controller's own flag, and its text flag is true only when
    /// navigationBarCaption is non-empty.
    /// </summary>
    public void GotoLoginInformationScreen()
    {
        if (CheckNoTransition())
        {
            return;
        }
        previousController = currentController;
        currentController = loginInformationScreen;

        currentController.OnWillBeActivated();

        NavigationBar.instance.OnViewChanged(currentController.navigationBarEnabled, currentController.navigationBarHasHomeButton, currentController.navigationBarHasSettingsButton, false, currentController.navigationBarCaptionEnabled, !string.IsNullOrEmpty(currentController.navigationBarCaption), currentController.navigationBarCaption, currentController.GetLeftButtonDelegate(), currentController.GetRightButtonDelegate(), false, string.Empty, string.Empty);

        MakeTransition(previousController, currentController);
    }

    /// <summary>
    /// Shows the final score only when the local user won and the win dialog has not yet been shown
    /// for this challenge. For example, with the user as Player2Id and winner number 2, willShow
    /// runs, the challenge is marked as shown, and the score screen opens; with winner number 1
    /// nothing happens, and willShow is not called. willShow is invoked without a null check.
    /// </summary>
    public void ShowFinalScoreWithDataCheck(System.Action willShow, System.Action didDismissDelegate, Challenge ch)
    {
        if ((((ch.Player1Id == GameServerAPI.myUserId) && (ChallengeSystem.GetWinnerPlayerNumber(ch) == 1)) ||
            ((ch.Player2Id == GameServerAPI.myUserId) && (ChallengeSystem.GetWinnerPlayerNumber(ch) == 2))))
        {
            if (!ChallengeSystem.HasShownWinDialog(ch))
            {
                willShow();
                ChallengeSystem.SetShownWinDialog(ch);
                ShowFinalScore(didDismissDelegate, ch);
            }   
        }
    }

    public void ShowFinalScore(System.Action didDismissDelegate, Challenge ch)
    {
        finalScoreScreen.Show(didDismissDelegate, ch);
    }

    /// <summary>
    /// Each call instantiates a new copy of the genericAlert prefab under the modal container.
    /// Scale and position are reset relative to that parent, and onDismiss is stored before
    /// Activate runs.
    /// </summary>
    public void ShowAlert(string caption, string message, Action onDismiss)
    {
        GameObject newAlert = Instantiate(genericAlert) as GameObject;
        newAlert.transform.parent = modalController.transform;
        newAlert.transform.localScale = Vector3.one;
        newAlert.transform.localPosition = Vector3.zero;

        var comp = newAlert.GetComponent<GenericAlert>();
        comp.onDismiss = onDismiss;

        comp.Activate(caption, message);
    }

    /// <summary>
    /// Same as ShowAlert, with custom text for the button.
    /// </summary>
    public void ShowAlertEx(string caption, string message, string buttonText, Action onDismiss)
    {
        GameObject newAlert = Instantiate(genericAlert) as GameObject;
        newAlert.transform.parent = modalController.transform;
        newAlert.transform.localScale = Vector3.one;
        newAlert.transform.localPosition = Vector3.zero;
        
        var comp = newAlert.GetComponent<GenericAlert>();
        comp.onDismiss = onDismiss;
        
        comp.Activate(caption, message, buttonText);
    }

    /// <summary>
    /// Two-button variant; the second button's action is stored before ActivateW2B runs.
    /// </summary>
    public void ShowAlertW2B(string caption, string message, string buttonText, string button2Text, Action onDismiss, Action delegButton2)
    {
        GameObject newAlert = Instantiate(genericAlert) as GameObject;
        newAlert.transform.parent = modalController.transform;
        newAlert.transform.localScale = Vector3.one;
        newAlert.transform.localPosition = Vector3.zero;
        
        var comp = newAlert.GetComponent<GenericAlert>();
        comp.onDismiss = onDismiss;
        comp.OnButton2ClickedDelegate = delegButton2;

        comp.ActivateW2B(caption, message, buttonText, button2Text);
    }

    /// <summary>
    /// Animated transition with no completion action.
    /// </summary>
    public static void MakeTransition(BaseController from, BaseController to)
    {
        MakeTransitionWithDeleg(from, to, null);
    }

    /// <summary>
    /// Static, and works through the singleton. The hide of the old screen and the show of the new
    /// one are both started here; only the show callback clears isInTransition and runs onDone,
    /// while the hide callback only logs. A call made during a transition returns without running
    /// onDone.
    /// </summary>
    public static void MakeTransitionWithDeleg(BaseController from, BaseController to, Action onDone)
    {
        if (instance.isInTransition)
        {
            Debug.LogError("Error allready in transition - wait until done.");
            return;
        }

        instance.isInTransition = true;

        if (from != null)
        {
            from.HideScreen2WithDeleg(() =>
                    {
                Debug.Log("Screen hidden ( " + from.name + " )");
            });
        }
        to.ShowScreen(() =>
                {
            Debug.Log("Screen showed ( " + to.name + " )");
            instance.isInTransition = false;
            if (onDone != null)
            {
                onDone();
            }
        });
    }

    /// <summary>
    /// Immediate variant of MakeTransitionWithDeleg with no completion action; the flag is again
    /// cleared only when the show completes.
    /// </summary>
    public static void MakeTransitionNow(BaseController from, BaseController to)
    {
        if (instance.isInTransition)
        {
            Debug.LogError("Error allready in transition - wait until done.");
            return;
        }

        instance.isInTransition = true;

        if (from != null)
        {
            from.HideScreenNow(() =>
                    {
                Debug.Log("Screen hidden ( " + from.name + " )");
            });
        }
        to.ShowScreenNow(() =>
            {
            Debug.Log("Screen showed ( " + to.name + " )");
       
            instance.isInTransition = false;
        });
    }
}
}
