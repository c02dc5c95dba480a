/*
 * Runs one turn of a quiz: three questions, each shown on four answer buttons with a ten-second
 * timer, graded on a click or on timeout, and after the last one the collected answers are sent to
 * the server as JSON. OnActivating resets the answer collection and the shared localQuestionIndex
 * and seeds Unity's random generator from the quiz seed, while OnActivated hands BeginQuestion to
 * Brazuka as a callback. BeginQuestion fills the texts through SetupQuestion and enables the
 * buttons and timer only after the spin animation ends. OnAnswerButtonClicked grades and stores an
 * answer and then calls OnQuestionAnswered. That method either advances localQuestionIndex and
 * loops back to BeginQuestion, or plays the closing animations and calls SendAnswerDataToServer,
 * which stores the returned challenge in ChallengeSystem and in
 * GameInfoScreenController.curChallenge before going to the game info screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TelleTor.GameServer;
using TelleTor.GameServer.Models;
using Helpers;
using UnityEngine;
using UI.ElementControllers;

namespace UI.Controllers {
    /// <summary>
    /// Game screen controller.
    /// This is where the user can play a round of a challenge (the quiz itself)
    /// </summary>
    public class GameScreenController : BaseController {

        // the answer texts
        public UILabel answer1Label, answer2Label, answer3Label, answer4Label;

        // the hint text
        public UILabel hintLabel;

        // this is no longer used
        public UILabel feedbackLabel;

        // the 4 answer buttons
        public UIButton button1, button2, button3, button4;

        // the question timer progress bar
        public UIProgressBar questionTimerBar;

        // hidden when the screen activates
        public UIPanel feedbackPanel;

        // stores the answers to the 3 questions you answer in this round (in 1 turn)
        public GameTurnAnswerCollection answers = new GameTurnAnswerCollection();

        // the timer
        Fiber fiberQuestionTimer;

        // for world cup. When doing a multple choice quiz you can provide 0-3 options with texts. For world cup you provide the today year - and then we do 4 years - and produce 4 buttons with years
        public int[] buttonNumbers;

        // access to the 4 buttons
        AnswerButton[] buttons;

        // are the buttons clickable ?
        public bool answerEnabled;

        /// <summary>
        /// Button components are collected in the order button1 to button4, so index i here matches
        /// the index that OnButton(i+1)Clicked passes to OnAnswerButtonClicked and the index used
        /// for buttonNumbers and question.options.
        /// </summary>
        protected override void Awake() {
            base.Awake();
            buttons = new AnswerButton[] { button1.GetComponent<AnswerButton>() , button2.GetComponent<AnswerButton>() , button3.GetComponent<AnswerButton>() , button4.GetComponent<AnswerButton>() };

            // A missing AnswerButton component is only logged; the array still holds the null in
            // that slot.
            for(int i = 0 ; i < 4; i++) {
                if(buttons[i] == null) {
                    Debug.LogError("Error an answer button was NULL");
                }
            }
        }

        //used on UI
        #region answer 1-4
        public void OnButton1Clicked() {
            OnAnswerButtonClicked(0);
        }

        public void OnButton2Clicked() {
            OnAnswerButtonClicked(1);
        }

        public void OnButton3Clicked() {
            OnAnswerButtonClicked(2);
        }

        public void OnButton4Clicked() {
            OnAnswerButtonClicked(3);
        }

        #endregion

        /// <summary>
        /// Set true while DoSendTurnData is pending and reset to false in both its success and
        /// error callbacks.
        /// </summary>
        bool waitingForServer;

        /// <summary>
        /// Raises the answer button clicked event.
        /// </summary>
        /// <param name="index">Index of the button clicked, 0 = a, 1,2,3 , use -1 for timeout</param>
        void OnAnswerButtonClicked(int index) {
            // answerEnabled is false from the moment of a click until the next spin animation
            // finishes, so extra clicks between questions are ignored here.
            if(!answerEnabled) {
                Debug.Log("Answering disabled at this moment");
                return;
            }
            if(answers.Count >= ChallengeSystem.numQuestionsPerTurnPerRound) {
                Debug.LogError("Error you cannot click answer anymore : you answered allready 3 times.");
                return;
            }

            int myTurnNextIndex = ChallengeSystem.Get().activeChallenge.MyNextTurn;
            int localQuestionIndex = ChallengeSystem.Get().localQuestionIndex;

            // Only local indices 0, 1 and 2 are accepted; these are the three questions of one
            // turn.
            if(localQuestionIndex < 0 || localQuestionIndex > 2) {
                Debug.LogError("Error its not youir turn");
                return;
            }

            // Example with 3 questions per round: MyNextTurn 2 and localQuestionIndex 1 give 2 * 3
            // + 1 = 7, the same index SetupQuestion used to show this question.
            int totalQuestionIndex = myTurnNextIndex * ChallengeSystem.numQuestionsPerTurnPerRound + localQuestionIndex;

            QuizQuestion question = ChallengeSystem.Get().activeQuiz.GetQuestionByIndex(totalQuestionIndex,testMode);

            GameTurnAnswers answer = new GameTurnAnswers();
            answer.roundIndex = myTurnNextIndex;

            // rightIndex ends at the position of the correct answer and is used only to highlight
            // buttons below; if no entry matches, it ends at the entry count (4), so no button is
            // shown as right.
            int rightIndex = 0;

            bool found = false;
            string debugString = string.Empty;
            // Year questions are recognised by non-zero yearBegin and yearEnd, and their answers
            // are compared against the years SetupQuestion placed in buttonNumbers rather than
            // against question.options.
            if(buttonNumbers != null && buttonNumbers.Length > 0 && question.yearBegin != 0 && question.yearEnd != 0) {
                foreach(int v in buttonNumbers) {
                    var yearString = buttonNumbers[rightIndex].ToString();
                    if(yearString.Equals(question.rightAnswer)) {
                        found = true;
                        break;
                    } else {
                        debugString += " , " + yearString + " vs " + question.rightAnswer;
                    }
                    rightIndex++;
                }
            } else {
                foreach(var option in question.options) {
                    if(option.Equals(question.rightAnswer)) {
                        found = true;
                        break;
                    } else {
                        debugString += " , " + option + " vs " + question.rightAnswer;
                    }
                    rightIndex++;
                }
            }

            if(!found) {
                Debug.LogError("Error could not find right answer button : checking on=" + debugString);
            }

            // Index -1 comes from QuestionTimer when time runs out: the answer is recorded as
            // empty, wrong and timed out.
            if(index == -1) {
                answer.answer = string.Empty;
                answer.rightAnswer = false;
                answer.timedOut = true;
            } else {

                // For year questions the chosen year is turned into a string and compared with
                // rightAnswer, so rightAnswer must hold the year written exactly as int.ToString
                // gives it.
                if(question.yearBegin != 0 && question.yearEnd != 0) {
                    answer.answer = buttonNumbers[index].ToString();
                    if(buttonNumbers[index].ToString().Equals(question.rightAnswer)) {
                        answer.rightAnswer = true;
                    } else {
                        answer.rightAnswer = false;
                    }

                } else {
                    answer.answer = question.options[index];
                    if(question.options[index].Equals(question.rightAnswer)) {
                        answer.rightAnswer = true;
                    } else {
                        answer.rightAnswer = false;

                    }
                }
            }


            if(answer.rightAnswer) {
                if(GameSounds.instance != null) {
                    GameSounds.instance.PlayAnswerRight();
                }
            } else {
                if(GameSounds.instance != null) {
                    GameSounds.instance.PlayAnswerWrong();
                }
            }

            // The answer is added before OnQuestionAnswered runs, so EncodeAnswers includes it
            // when the last question triggers the send.
            answers.Add(answer);

            for(int i = 0 ; i < 4; i++) {
                // Each button is told whether it was clicked and whether it holds the right
                // answer; on a timeout (-1) no button counts as clicked.
                buttons[i].SetFocusState((index == i) , rightIndex == i);
            }

            Debug.Log("Answering disabled");
            answerEnabled = false;
            SetEnabledStateOnButtons(false);

            // Local indices 0 and 1 continue to another question; index 2 is the last of the turn.
            if(ChallengeSystem.Get().localQuestionIndex < 2) {

                OnQuestionAnswered(answer , false);


            } else {
                OnQuestionAnswered(answer,true);
            }


        }

        /// <summary>
        /// Sets the answer buttons enabled.
        /// </summary>
        void SetAnswerButtonsEnabled() {
            // Buttons are reset to their ready look first, then their colliders are switched on.
            for(int i = 0 ; i < 4; i++) {
                buttons[i].SetReadyForAnswerNow();
            }
            SetEnabledStateOnButtons(true);
        }

        /// <summary>
        /// Sets the enabled state on the 4 buttons.
        /// </summary>
        /// <param name="enabled">If set to <c>true</c> enabled.</param>
        void SetEnabledStateOnButtons(bool enabled) {
            // Only the colliders are toggled, so the buttons stop taking input without a change to
            // their look.
            button1.collider.enabled = enabled;
            button2.collider.enabled = enabled;
            button3.collider.enabled = enabled;
            button4.collider.enabled = enabled;
        }


        void OnQuestionAnswered(GameTurnAnswers currentAnswer,bool lastQuestion) {
            // Clearing the fiber stops Update from stepping QuestionTimer, so a timeout cannot
            // fire for a question that was already answered.
            fiberQuestionTimer = null;
            // if not final show the info screen and move on..

            if(!lastQuestion) {
                if(currentAnswer.timedOut == true) {//timedout
                    Debug.Log("Timed out answering");

                    foreach(var b in buttons) {
                        b.SetTimedOut();
                    }
                }
                // localQuestionIndex is increased only inside the overlay callback, so
                // BeginQuestion reads the next question's index.
                AnswerOverlay.instance.ShowRightOrWrong(currentAnswer.rightAnswer, currentAnswer.timedOut, () => {

                    ChallengeSystem.Get().localQuestionIndex++;
                    BeginQuestion();
                });


            } else {

                // On the last question the sequence is: overlay shown, overlay hidden, Brazuka
                // hide animation, then the send to the server.
                SetEnabledStateOnButtons(false);

                AnswerOverlay.instance.ShowRightOrWrong(currentAnswer.rightAnswer, currentAnswer.timedOut, () => {

                    AnswerOverlay.instance.HideOverlayForFinalQuestion(() => {
                        Debug.Log("Continuye... now...");

                        Brazuka.instance.PlayHideAnimation(() => {
                            SendAnswerDataToServer();
                        });

                    });


                });

            }
        }

        void SendAnswerDataToServer() {
            Debug.Log("challenge turn is done on my side!");

            waitingForServer = true;
            // On success the returned challenge replaces the active one and the static that
            // GameInfoScreenController reads when it activates, so the info screen shows this
            // turn. On failure ErrorHandler.Panic is called and nothing is retried here; an
            // interstitial is requested in both cases.
            GameServerAPI.DoSendTurnData(ChallengeSystem.Get().activeChallenge.ChallengeId, EncodeAnswers(), (Challenge cha) => {

                ChallengeSystem.Get().SetActiveChallengeObject(cha);
                GameInfoScreenController.curChallenge = cha;

                waitingForServer = false;
                MatchListController.UpdateChallengeInList(cha);

                ChartboostPlayer.instance.ShowInterstitial(() => {
                });

                RoundDoneOnMySide();

            }, (Error e) => {

                Debug.LogError("failed to set the challenge STATE");

                waitingForServer = false;

                ErrorHandler.Panic(e.message);

                ChartboostPlayer.instance.ShowInterstitial(() => {
                });

            });
        }

        /// <summary>
        /// Questions the timer.
        /// </summary>
        /// <returns>The timer.</returns>
        /// <param name="seconds">Seconds.</param>
        IEnumerator QuestionTimer(float seconds) {
            //start the timer!
            float startTime = Time.time;
            float end = Time.time + seconds;
            while(Time.time < end) {
                // The bar runs from 1 down to 0; with seconds 10 and 4 seconds elapsed it shows 1
                // - 4/10 = 0.6.
                questionTimerBar.value = 1 - ((Time.time - startTime) / seconds);
                yield return 0;
            }

            Debug.Log("Time is up!");

            // Runs once the time has elapsed; it is ignored if answering was already disabled.
            OnAnswerButtonClicked(-1);

        }

        void Update(){
            // The timer coroutine is stepped here through the Fiber instead of through
            // StartCoroutine, so setting fiberQuestionTimer to null is enough to stop it.
            if(fiberQuestionTimer != null && !fiberQuestionTimer.finished) {
                fiberQuestionTimer.MoveNext();
            }
        }

        void StartTimer() {
            Debug.Log("Next Or first question");

            // A new Fiber replaces any previous timer, so only one question timer is stepped at a
            // time.
            fiberQuestionTimer = new Fiber(QuestionTimer(10));
        }

        /// <summary>
        /// Fills the four button texts and returns the hint; it returns an empty string and blank
        /// texts when a year range cannot produce four distinct years.
        /// </summary>
        string SetupQuestion(ref string[] buttonTexts) {

            int myTurnNextIndex = ChallengeSystem.Get().activeChallenge.MyNextTurn;
            int localQuestionIndex = ChallengeSystem.Get().localQuestionIndex;

            int totalQuestionIndex = myTurnNextIndex * ChallengeSystem.numQuestionsPerTurnPerRound + localQuestionIndex;

            QuizQuestion question = ChallengeSystem.Get().activeQuiz.GetQuestionByIndex(totalQuestionIndex, testMode);

            if(question == null) {
                Debug.LogError("FUUUUUUUU!");
            }

            hintLabel.text = "" + question.hint;

            // Questions without years take their four texts directly from options, so they need at
            // least four options.
            if(question.yearEnd == 0 && question.yearBegin == 0) {
                //standard things
                buttonTexts[0] = "" + question.options[0];
                buttonTexts[1] = "" + question.options[1];
                buttonTexts[2] = "" + question.options[2];
                buttonTexts[3] = "" + question.options[3];
            } else {

                // Reversed bounds are swapped in place on the question object itself.
                if(question.yearEnd < question.yearBegin) {
                    Debug.LogError("Erorr the years are switched around");
                    int oldBegin = question.yearBegin;
                    question.yearBegin = question.yearEnd;
                    question.yearEnd = oldBegin;
                }

                int range = question.yearEnd - question.yearBegin;

                // Three distinct wrong years are needed, and for non-World-Cup questions
                // Random.Range(int, int) never returns yearEnd; for example 1990 to 1993 gives a
                // range of 3 and is rejected.
                if(range < 5) {
                    Debug.LogError("FUUUUUUU TO LITTLE RANGE range = " + range);

                    buttonTexts[0] = string.Empty;
                    buttonTexts[1] = string.Empty;
                    buttonTexts[2] = string.Empty;
                    buttonTexts[3] = string.Empty;

                    return string.Empty;
                }

                //normal seed
                var storedSeed = UnityEngine.Random.seed;

                //a seed for a totale of question with 3 questions per round ... 
                var activeSeed = storedSeed + totalQuestionIndex;

                // The seed is the current generator seed plus totalQuestionIndex, so each question
                // of a quiz draws from its own seeded sequence.
                UnityEngine.Random.seed = activeSeed;//so that the random years are deterministic for all players

                List<int> years = new List<int>();

                // The safety counter ends the draw after 10000 attempts and leaves the buttons
                // blank instead of looping forever.
                int safety = 0;
                while(years.Count < 3) {
                    if(safety > 10000) {
                        Debug.LogError("Eh we goofed");

                        buttonTexts[0] = string.Empty;
                        buttonTexts[1] = string.Empty;
                        buttonTexts[2] = string.Empty;
                        buttonTexts[3] = string.Empty;

                        return string.Empty;
                    }
                    safety++;

                    int year;

                    if(question.IsWorldCup()) {
                        // World Cup questions draw only from the known tournament years inside the
                        // range, with both bounds included.
                        var validYears = TimeSoccerQuizData.availableWorldCupYears.Where(x => x >= question.yearBegin && x <= question.yearEnd).ToArray();

                        year = validYears[UnityEngine.Random.Range(0, validYears.Length)];

                    } else {
                        year = UnityEngine.Random.Range(question.yearBegin, question.yearEnd);

                    }

                    //ensure no duplicates
                    var valid = true;

                    // A candidate is dropped if it equals the right answer or was drawn already,
                    // so the four buttons never repeat a year.
                    if(year.ToString().Equals(question.rightAnswer)) {
                        valid = false;
                    } else {
                        foreach(var y in years) {
                            if(y == year) {
                                valid = false;
                                break;
                            }
                        }
                    }

                    if(valid) {
                        years.Add(year);
                    }
                }
                // The right answer is added last and must parse as an integer; the shuffle below
                // moves it to a random slot.
                years.Add(int.Parse(question.rightAnswer));

                // The shuffle runs under a seed offset by totalQuestionIndex, and the seed read
                // before it is restored afterwards.
                var oldSeed = UnityEngine.Random.seed;

                var tempSeed = oldSeed + totalQuestionIndex;

                UnityEngine.Random.seed = tempSeed;
                buttonNumbers = years.ToArray();


                buttonNumbers.Shuffle();

                UnityEngine.Random.seed = oldSeed;

                // buttonNumbers keeps the shuffled order, so OnAnswerButtonClicked can map a
                // button index back to its year.
                buttonTexts[0] = string.Empty + buttonNumbers[0];
                buttonTexts[1] = string.Empty + buttonNumbers[1];

                buttonTexts[2] = string.Empty + buttonNumbers[2];
                buttonTexts[3] = string.Empty + buttonNumbers[3];

            }
            return "" + question.hint;
        }

        void RoundDoneOnMySide() {
            Debug.Log("RoundDoneOnMySide");

            UIController.instance.GotoGameInfoScreen(showPreviousChallenge: false, testMode: false, now: false);


        }

        /// <summary>
        /// Encodes the answers to a single JSON string.
        /// </summary>
        /// <returns>The answers.</returns>
        public string EncodeAnswers() {
            return answers.ToJSONString();
        }

        public override void OnActivating(Action onDone) {
            base.OnActivating(onDone);

            // Each activation starts a fresh answer collection and sets the shared
            // localQuestionIndex to 0, so the first question is question 0 of this turn.
            answers = new GameTurnAnswerCollection();

            ChallengeSystem.Get().localQuestionIndex = 0;

            feedbackPanel.alpha = 0;

            button1.collider.enabled = true;
            button2.collider.enabled = true;
            button3.collider.enabled = true;
            button4.collider.enabled = true;

            button1.SetState(UIButtonColor.State.Normal, true);
            button2.SetState(UIButtonColor.State.Normal, true);
            button3.SetState(UIButtonColor.State.Normal, true);
            button4.SetState(UIButtonColor.State.Normal, true);

            Brazuka.instance.brazukaArrivesAnimation.PrepareToPlay();
            AnswerOverlay.instance.showAnimation.PrepareToPlay();

            if(!testMode) {
                // Outside test mode the generator is seeded from the quiz, so SetupQuestion draws
                // the year options from the same starting seed for the same quiz.
                UnityEngine.Random.seed = ChallengeSystem.Get().activeQuiz.seed;
            }



            buttons[0].OnGameScreenActivating();
            buttons[1].OnGameScreenActivating();
            buttons[2].OnGameScreenActivating();
            buttons[3].OnGameScreenActivating();
            PanelWithAnswers.instance.PrepareToShow();

            // Answering stays off until the spin animation in BeginQuestion finishes.
            answerEnabled = false;

        }

        /// <summary>
        /// The texts are prepared before any animation plays; the timer and the buttons start only
        /// in the spin animation's callback.
        /// </summary>
        void BeginQuestion() {
            answerEnabled = false;
            int localQuestionIndex = ChallengeSystem.Get().localQuestionIndex;

            string[] texts = new string[4];
            var hint = SetupQuestion(ref texts);



            AnswerOverlay.instance.ShowQuestion(hint);

            Brazuka.instance.PlaySpinAnimation(() => {

                StartTimer();
                SetAnswerButtonsEnabled();
                answerEnabled = true;

            });

            // Only the first question of a turn plays the whistle and the full panel animation;
            // later questions only crossfade the texts.
            if(localQuestionIndex == 0) {
                GameSounds.instance.PlayWhistle();
            }


            //start animation

            if(localQuestionIndex == 0) {
                PanelWithAnswers.instance.ShowWithAnimation(buttons, texts, () => {
                    //you cant click yet - once we callback its time!
                });
            } else {
                PanelWithAnswers.instance.CrossfadeTexts(buttons, texts, () => {
                    //you cant click yet - once we callback its time!
                });
            }


        }

        public override void OnActivated() {
            base.OnActivated();
            // The answer collection is reset again here, after the reset in OnActivating.
            answers = new GameTurnAnswerCollection();

            AnswerOverlay.instance.OnGameScreenActivated();

            // BeginQuestion is passed to Brazuka as the callback for starting the first question.
            Brazuka.instance.SetGameScreenActive(BeginQuestion);

        }

        public override void OnHiding(Action onDone) {
            base.OnHiding(onDone);
        }

        public override void OnHided() {
            base.OnHided();
        }
    }
}
