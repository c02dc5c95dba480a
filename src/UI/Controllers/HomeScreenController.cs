/*
 * Drives the home screen. On activation it clears notifications and enables the match list. If a
 * session exists it fetches the list and starts polling; otherwise it first creates a random
 * account and starts the same fetch and poll once that succeeds. Polling is a Fiber coroutine that
 * Update steps every frame, and hiding the screen drops it. Manual refreshes and the match list
 * controller's "download done" delegate share the doingManualUpdate flag, so a second manual
 * refresh is ignored while one is still open. The firstTimeWeActivated and creatingUser flags
 * persist across activations and resumes.
 */
using UnityEngine;
using System.Collections;
using TelleTor.GameServer;
using System;
using System.Collections.Generic;
using TelleTor.GameServer.Models;
using UI.ElementControllers;

namespace UI.Controllers
{
    [RequireComponent(typeof(UIPanel))]
    public class HomeScreenController : BaseController
    {
        /// <summary>
        /// Set in Awake, so it refers to the most recently awakened home screen.
        /// </summary>
        public static HomeScreenController instance;

        public Transform dragObject;

        UIPanel viewPanel;

        /// <summary>
        /// Cleared by the first ActivateScreenImpl call, which is the only activation that switches
        /// the loading indicator on there.
        /// </summary>
        bool firstTimeWeActivated = true;
        

        /// <summary>
        /// The polling coroutine. TryCheckForResults replaces it and OnHiding sets it to null;
        /// Update advances it only while it is non-null.
        /// </summary>
        Fiber fiberCheckForNewResults;

        public LoadingIndicator loadingIndicator;

        public UIWidget welcomeText;
        public MatchListController matchListController;

        public UIButton newgameButton;

        bool gameSceneLoaded = false;


        public UIWidget createAccountText;

        public int numberOfTimesUpdated = 0;

        /// <summary>
        /// True from the start of a manual refresh until one second after the list controller
        /// reports the download done. While it is true, further UpdateMatchListNow calls return at
        /// once.
        /// </summary>
        bool doingManualUpdate = false;

        /// <summary>
        /// True while an account-creation request is pending or its Retry alert is open. It blocks
        /// re-entry into TryCreateUser and makes config clicks be ignored.
        /// </summary>
        bool creatingUser = false;

        void Awake()
        {
            instance = this;

            welcomeText.gameObject.SetActive(false);
            loadingIndicator.gameObject.SetActive(false);

            Application.targetFrameRate = 300;


            // Static hook that the list controller calls with the challenge count. It lets this
            // screen hide the loading indicator and decide on the welcome text.
            MatchListController.OnWantToFillListWithItems = OnWantToFillListWithItems;


            ResetNotifications();
        }


        public void WipeMatchList()
        {
            matchListController.ClearContent();
        }

        /// <summary>
        /// Both branches install the same done delegate, which hides the overlay and clears the
        /// flag after a one-second delay. The branch only decides whether to start a new GetList or
        /// to wait for the download already running.
        /// </summary>
        public void UpdateMatchListNow(bool wipeIt)
        {

            if (doingManualUpdate)
            {
                return;
            }

            if (wipeIt)
                WipeMatchList();


            // A download already in flight is not restarted. The done delegate is attached to it
            // instead, so the overlay lasts until that download ends.
            if (matchListController.downloadInProgress)
            {
                Debug.LogWarning("Warning we are allreadt downloading the matchlist.. waiting for it to finish");
                doingManualUpdate = true;
                WorkingOverlay.Show("Updating challenges");
                matchListController.onNotifyMatchListDownloadedDoneDeleg = () =>
                {

                    WorkerAction.WaitForSeconds(1f, () =>
                    {
                        WorkingOverlay.Hide();
                        doingManualUpdate = false;
                        // Removing the delegate keeps later automatic polls from hiding an overlay
                        // or resetting the flag.
                        matchListController.onNotifyMatchListDownloadedDoneDeleg = null;
                    });
                };
            }
            else
            {

                doingManualUpdate = true;
                WorkingOverlay.Show("Updating challenges");
                matchListController.onNotifyMatchListDownloadedDoneDeleg = () =>
                {
                    WorkerAction.WaitForSeconds(1f, () =>
                    {
                        WorkingOverlay.Hide();
                        doingManualUpdate = false;
                        matchListController.onNotifyMatchListDownloadedDoneDeleg = null;
                    });
                };
                MatchListController.GetList();
            }
        }

        /// <summary>
        /// This loop never ends on its own; it stops only when the fiber is replaced or set to
        /// null. Each pass waits 15 seconds and requests the list only if a session exists.
        /// </summary>
        IEnumerator CheckForNewResults()
        {
            while (true)
            {
                yield return Fiber.WaitForSeconds(15);

                if (GameServerAPI.IsLoggedIn)
                {
                    MatchListController.GetList();
                }

            }
        }


        public void ResetNotifications()
        {
            PushNotifications.ClearNotifications();

        }


        /// <summary>
        /// pauseStatus is false when the app returns to the foreground. The screen is then re-run
        /// as if newly shown, which starts a fresh poll fiber when logged in.
        /// </summary>
        public void OnApplicationPause(bool pauseStatus)
        {
            //onPause is called when the game is closed.
            //Therefore we want to wait until the game is unpaused and then resume.
            if (pauseStatus == false)
            {
                ResetNotifications();

                ActivateScreenImpl();
            }
        }


        void SetEnabledOnLoggedInButtons(bool enabled)
        {
        }

        public void OnScrollViewDraggedDownForUpdate()
        {
            UpdateMatchListNow(false);
        }

        public override System.Action GetRightButtonDelegate()
        {
            return OnConfigClicked;
        }

        public override void OnActivating(System.Action onDone)
        {
            base.OnActivating(onDone);

            ActivateScreenImpl();
        }

        /// <summary>
        /// Shared by OnActivating and resume-from-pause, so everything here must tolerate running
        /// many times.
        /// </summary>
        void ActivateScreenImpl()
        {
            dragObject.gameObject.SetActive(true);

            viewPanel = GetComponent<UIPanel>();


            SetEnabledOnLoggedInButtons(false);

            if (welcomeText.gameObject.activeInHierarchy)
            {
                welcomeText.gameObject.SetActive(false);
            }

            MatchListController.SetEnabled(true);


            bool wipeListOnFirstTime =  false;

            if (firstTimeWeActivated)
            {

                firstTimeWeActivated = false;
                wipeListOnFirstTime = true;
                loadingIndicator.gameObject.SetActive(true);
            }

            // An empty previous view name means nothing was shown before this screen, so the
            // background animation and blur reset are skipped.
            var hasPreviousView = UIController.instance.previousViewName != string.Empty;

            if (hasPreviousView)
            {
                if (Background.instance != null)
                {
                    Background.instance.DefineAnimationToHomePositionAndPlay(() =>
                    {
                    });
                }

                BlurryBackground.instance.SetBlurryBackgroundDisabled();
            }

            // The logged-out branch reaches the same end state (buttons on, list fetched, polling
            // started) in the success callback of TryCreateUser.
            if (GameServerAPI.IsLoggedIn)
            {
                SetEnabledOnLoggedInButtons(true);

                TryCheckForResults();

                newgameButton.gameObject.SetActive(true);

                createAccountText.gameObject.SetActive(false);

            }
            else
            {
                TryCreateUser(false);
            }



            // Get the player prefs
            string lastlaunch = PlayerPrefs.GetString("LastLaunched", "01/01/2014 00:00:00");
            // The value is written below with DateTime.Today.ToString and parsed back here with
            // Convert.ToDateTime, and both use the current culture.
            DateTime lastlaunchdate = Convert.ToDateTime(lastlaunch);
            // The result is below zero only when the stored day is earlier than today. So the
            // first logged-in activation of a day forces a wiped refresh, and later activations
            // that same day compare equal and skip it.
            int res = DateTime.Compare(lastlaunchdate, DateTime.Today);
            // last launch is before today
            // Without a session the list waits for the new account (TryCreateUser), as the poll does.
            if (res < 0 && GameServerAPI.IsLoggedIn)
            {
                Debug.Log("Time for a update of the questions in the game.");

                UpdateMatchListNow(true);

            }
            // Written on every activation, including logged-out ones, so a day that began with
            // account creation gets no forced refresh later that day.
            PlayerPrefs.SetString("LastLaunched", DateTime.Today.ToString());
        }

        void TryCheckForResults()
        {
            MatchListController.GetList();

            // A new fiber replaces any earlier one, so repeated activations do not stack polls.
            // Its first 15-second wait starts from Update's stepping.
            fiberCheckForNewResults = new Fiber(CheckForNewResults());
        }

        void Update()
        {
            // Stepping once per frame is the only thing that runs the poll coroutine.
            if (fiberCheckForNewResults != null && !fiberCheckForNewResults.finished)
                fiberCheckForNewResults.MoveNext();
        }


        /// <summary>
        /// A retry waits 2.5 seconds before the request, and the first try waits 0.001 seconds.
        /// Each attempt uses a fresh GUID string.
        /// </summary>
        void TryCreateUser(bool secondTryOrRetry)
        {
            if (creatingUser)
            {
                Debug.LogError("Error allready creating user");
                return;
            }

            loadingIndicator.gameObject.SetActive(true);

            createAccountText.gameObject.SetActive(true);

            newgameButton.gameObject.SetActive(false);

            creatingUser = true;
            WorkerAction.WaitForSeconds(secondTryOrRetry ? 2.5f : 0.001f, () =>
            {

                GameServerAPI.DoCreateRandomUser(System.Guid.NewGuid().ToString(),
                    () =>
                    {
                        creatingUser = false;
                        SetEnabledOnLoggedInButtons(true);



                        createAccountText.gameObject.SetActive(false);

                        newgameButton.gameObject.SetActive(true);

                        TryCheckForResults();


                    }, (Error e) =>
                    {

                        UIController.instance.ShowAlertEx(string.Empty, "Error connecting to game\n\n" + e.message, "Retry", () =>
                        {

                            // creatingUser is reset only once Retry is pressed. Until then config
                            // clicks stay ignored, and any other TryCreateUser call logs an error
                            // and returns.
                            creatingUser = false;
                            TryCreateUser(true);




                        });

                        Debug.LogError("Could not log in");
                    });



            });
        }

        void OnGUI()
        {
        }


        public void OnNewGameClicked()
        {
            Debug.Log("HomeScreenController: OnNewGameClicked");

            UIController.instance.GotoNewGame();

      
            Background.instance.DefineAnimationToMenu2PositionAndPlay(null);
        }

        public void OnConfigClicked()
        {
            if (creatingUser)
            {
                Debug.LogWarning("Ignored config click becourse we are waiting for user to be created");
                return;
            }


            UIController.instance.GotoLoginInformationScreen();

        }

        public void OnChallengeClicked( Challenge ch)
        {
            // Whether the player was cheated in the previous challenge decides the first flag
            // passed to the info screen.
            bool cheated = ChallengeSystem.IWasCheatedForResultsInPreviousChallenge(ch);
            UIController.instance.GotoGameInfoScreen(cheated, false, false);

        }

        public override void OnHiding(System.Action onDone)
        {
            base.OnHiding(onDone);

            MatchListController.SetEnabled(false);

            // Setting the fiber to null stops polling, because Update only steps a non-null fiber;
            // the next activation creates a new one.
            fiberCheckForNewResults = null;

            dragObject.gameObject.SetActive(false);
        }


        /// <summary>
        /// Always returns true. With zero challenges, the welcome text is shown both on this screen
        /// and inside the list controller.
        /// </summary>
        public bool OnWantToFillListWithItems(bool firstTimeUpdate, int numChallenges) {
            
            loadingIndicator.gameObject.SetActive(false);
            welcomeText.gameObject.SetActive(numChallenges == 0);
            if (numChallenges == 0)
            {
                matchListController.SetWelcomeTextActive(true);
            }

            return true;
        }
    }
}
