using System;
using System.Collections.Generic;
using TelleTor.GameServer;
using TelleTor.GameServer.Models;
using UI.ElementControllers;
using UnityEngine;
using System.Linq;

namespace UI.Controllers {
    /// <summary>
    /// The gameinfo screen controller.
    /// This is used to set up the GameInfoScreen
    /// Its also used for displaying a completed challenge
    /// 
    /// The GameInfoScreenController class takes care of initializing, setting up and closing down parts of the GameInfoScreen UI (the screen reached after clicking a Challenge in the Challenge List)
    /// </summary>
    public class GameInfoScreenController : BaseController {

        // used as a parameter from outside when goign to this screen
        public static Challenge curChallenge;

        // the challenge we are displaying
        Challenge challengeDisplayed;

        // the labels showing the names of the players
        public UILabel player1Name, player2Name;

        // the texutres showing the picture of the players
        public UITexture player1Picture, player2Picture;

        // the score of the players
        public int player1Score , player2Score;

        // the fallback texture (no picture)
        public Texture2D noPicturePicture;

        // the label showing the score (total)
        public UILabel lblScore;

        // a template for the round info items
        public GameObject roundInfoPrefab;

        // the round info items are children of this
        public Transform roundInfoStartPosition;

        // the single main button on this screen
        public UIButton btnPlayGame;

        // the round infos
        List<GameInfoRoundElement> listRounds;

        // the action run by the main button
        Action delegButton;

        // the quiz playedin this challenge
        Quiz curQuiz;

        bool working;

        bool curChallengeIsComplete = false;

        /// toggled off and on to refresh the score area
        public GameObject areaWithScore;

        /// when this is true you show the previous challeng
        public bool showPreviousChallenge;

        GameObject[] prefabPool;

        /// <summary>
        /// The left button delegate.
        /// </summary>
        /// <returns>
        /// The left button delegate.
        /// </returns>
        public override Action GetLeftButtonDelegate() {
            return BackToMain;
        }

        /// <summary>
        /// Raises the activating event.
        /// This is called whenever this screen is going to be shown full screen.
        /// This is used more than OnActivated since its called once before fading in begins.
        /// This event is before OnActivated.
        /// </summary>
        /// <param name="onDone">On done.</param>
        public override void OnActivating(Action onDone) {
            base.OnActivating(onDone);

            // The static curChallenge is copied so a later assignment, such as the one made after
            // a turn is submitted, does not change what this activation draws.
            challengeDisplayed = curChallenge;

            // This flag is cleared again in OnHiding, so it applies to one showing only.
            if(showPreviousChallenge) {
                challengeDisplayed = curChallenge.PreviousChallenge;
            }

            // If there is no challenge (for example, there is no previous challenge), the screen
            // falls back to the active challenge instead of failing further down.
            if(challengeDisplayed == null) {
                Debug.LogError("Error the given challenge is ");

                challengeDisplayed = ChallengeSystem.Get().activeChallenge;
            }

            // Menu sounds are switched back only when arriving straight from a played turn.
            if(UIController.instance.previousViewName == UIController.instance.gameScreen.name && GameSounds.instance != null) {
                GameSounds.instance.SetMenu();
            }

            if(UIController.instance.previousViewName == UIController.instance.mainScreen.name) {
                Background.instance.DefineAnimationToMenu2PositionAndPlay(() => {
                });
            }

            working = false;
            curQuiz = Quiz.FromString(challengeDisplayed.ChallengeData);

            // This is the last round both players have reached. Rounds with a higher index are
            // drawn dimmed (alpha 0.333), e.g. max turns 3 and 1 leave rounds 0 and 1 bright.
            int lastAvailableRoundIndex = Mathf.Min(challengeDisplayed.Player1MaxTurn, challengeDisplayed.Player2MaxTurn);

            int roundIndex = challengeDisplayed.GetChallengeRoundIndex();

            // This check must come before any round is built, because every round reads its
            // category from curQuiz.
            if(curQuiz == null) {
                Debug.LogError("Error quiz data is not valid.");
                UIController.instance.ShowAlert("Error", "Invalid quiz", () => {
                    BackToMain();
                });
                return;
            }

            // Scores are recounted from the turn data on every activation, so they must start at
            // zero.
            player1Score = 0;
            player2Score = 0;
            // Only direct children of the start position are collected; they are the round rows
            // from the previous activation. Without this they would pile up under the new ones.
            List<Transform> itemsToDelete = ((from x in roundInfoStartPosition.transform.GetComponentsInChildren<Transform>()
                                              where x.transform.parent == roundInfoStartPosition
                                              select x)).ToList();

            foreach(var item in itemsToDelete) {
                Destroy(item.gameObject);
            }

            // The fallback picture is set first so that a player without a Facebook id, or a fetch
            // still in flight, never shows the other challenge's face.
            player1Picture.mainTexture = noPicturePicture;
            player2Picture.mainTexture = noPicturePicture;

            if(!string.IsNullOrEmpty(challengeDisplayed.Player1FacebookId)) {
                StartCoroutine(FacebookWrapper.instance.FetchFacebookPicture(player1Picture, challengeDisplayed.Player1FacebookId, 100, 100));
            }

            if(!string.IsNullOrEmpty(challengeDisplayed.Player2FacebookId)) {
                StartCoroutine(FacebookWrapper.instance.FetchFacebookPicture(player2Picture, challengeDisplayed.Player2FacebookId, 100, 100));
            }

            listRounds = new List<GameInfoRoundElement>();
            // A challenge always has six rounds, drawn whether or not they have been played.
            for(int i = 0 ;i < 6; i++) {
                bool takenFromPool = false;
                GameObject roundItem = CreateRoundInfoItem(i,out takenFromPool);

                if(!takenFromPool) {
                    roundItem.transform.parent = roundInfoStartPosition;

                }

                // Rows stack downward 92 units apart, so row 5 sits at y = -460.
                roundItem.transform.localPosition = Vector3.zero + new Vector3(0,-92 * i,0);
                roundItem.transform.localScale = Vector3.one;
                roundItem.SetActive(true);
                GameInfoRoundElement el = roundItem.GetComponent<GameInfoRoundElement>();
                listRounds.Add(el);

                // Every answer slot starts as unknown. The turn loop below only overwrites slots
                // that have an answer.
                for(int x = 0; x < 3; x++) {
                    el.player1Rounds[x].spriteName = "ScoreScreenUnknownSprite";
                    el.player2Rounds[x].spriteName = "ScoreScreenUnknownSprite";
                }

                el.lblRoundInfo.text = Texts.Round + (i + 1);

                // Each round has three questions, so its first question is at index i * 3, e.g.
                // round 4 (i = 3) reads question 9.
                QuizQuestion qq = curQuiz.GetQuestionByIndex(i * ChallengeSystem.numQuestionsPerTurnPerRound);
                // World Cup questions show "World Cup" followed by the subcategory; all other
                // categories show only the subcategory.
                string cat = qq.category.Trim().Equals("World Cup") ? qq.category + " " + qq.subcategory : qq.subcategory;

                el.lblCat.text = cat;

                if(i <= lastAvailableRoundIndex) {
                    el.SetAlpha(1f);
                } else {
                    el.SetAlpha(0.333f);
                }
            }

            foreach(var turn in challengeDisplayed.Turns) {

                GameTurnAnswerCollection answers = GameTurnAnswerCollection.FromJSONString(turn.TurnData);

                // A TurnNumber of 0 or above 6 would fall outside listRounds.
                GameInfoRoundElement roundElement = listRounds[turn.TurnNumber - 1]; // TurnNumber is 1-based

                int answerIndex = 0;
                foreach(var answer in answers) {
                    // Any turn not made by Player1Id is treated as player 2's turn.
                    if(challengeDisplayed.Player1Id == turn.UserId) {

                        if(answer.rightAnswer) {
                            roundElement.player1Rounds[answerIndex].gameObject.GetComponent<UISprite>().spriteName = "ScoreScreenRightSprite";
                            player1Score++;
                        } else {
                            roundElement.player1Rounds[answerIndex].gameObject.GetComponent<UISprite>().spriteName = "ScoreScreenWrongSprite";
                        }

                    } else {

                        if(answer.rightAnswer) {
                            roundElement.player2Rounds[answerIndex].gameObject.GetComponent<UISprite>().spriteName = "ScoreScreenRightSprite";
                            player2Score++;
                        } else {
                            roundElement.player2Rounds[answerIndex].gameObject.GetComponent<UISprite>().spriteName = "ScoreScreenWrongSprite";
                        }

                    }
                    // answerIndex addresses the three answer sprites of a row in the order the
                    // answers were stored.
                    answerIndex++;
                }

                roundElement.lblRoundInfo.text = Texts.Round + turn.TurnNumber;
            }

            player1Name.text = challengeDisplayed.Player1DisplayName;
            player2Name.text = challengeDisplayed.Player2DisplayName;

            lblScore.text = player1Score + " - " + player2Score;

            // Toggling the label off and on forces it to redraw with the new text.
            lblScore.gameObject.SetActive(false);
            lblScore.gameObject.SetActive(true);

            player1Name.alpha = 1f;
            player2Name.alpha = 1f;

            //hack to make it refresh
            areaWithScore.SetActive(false);
            areaWithScore.SetActive(true);

            UILabel buttonLabel = btnPlayGame.buttonLabel;

            curChallengeIsComplete = false;
            // The main button's action depends on the challenge state. Active means play or go
            // back, Completed means rematch, and any other state means go on to the next game.
            if(challengeDisplayed.State == ChallengeState.Active) {
                if(challengeDisplayed.MyTurn) {
                    btnPlayGame.normalSprite = "MenuButton2";
                    delegButton = StartGameImpl;

                    // Coming straight from a turn, the button offers the next round instead of a
                    // plain play.
                    if(UIController.instance.previousViewName == UIController.instance.gameScreen.name) {
                        buttonLabel.text = Texts.ButtonPlay_NextRound;
                    } else {
                        buttonLabel.text = Texts.ButtonPlay_Play;

                    }
                } else {
                    btnPlayGame.normalSprite = "MenuButton";
                    buttonLabel.text = Texts.ButtonPlay_Back;

                    delegButton = BackToMain;

                }
            } else if(challengeDisplayed.State == ChallengeState.Completed) {
                curChallengeIsComplete = true;
                btnPlayGame.normalSprite = "MenuButton2";

                buttonLabel.text = Texts.ButtonPlay_Rematch;
                delegButton = DoRematch;

                // The button label is hidden while the final-score view is up and shown again when
                // that view is done.
                UIController.instance.ShowFinalScoreWithDataCheck(() => {
                    
                    buttonLabel.gameObject.SetActive(false);
                }, () => {
                    buttonLabel.gameObject.SetActive(true);
                }, challengeDisplayed);

            } else {
                // For a state other than Active or Completed, the result counts as seen as soon as
                // it is displayed.
                ChallengeSystem.SetIJustSawTheLastResultsOfAChallenge(challengeDisplayed);

                btnPlayGame.normalSprite = "MenuButton2";
                buttonLabel.text = Texts.ButtonPlay_InactiveChallengeBack;
                delegButton = NextGame;

            }
        }

        public override void OnHiding(Action onDone) {
            base.OnHiding(onDone);
            // This resets showPreviousChallenge so the next showing displays the current
            // challenge.
            showPreviousChallenge = false;
        }

        void DoRematch() {
            // A completed challenge is marked as seen only when a rematch is asked for, not when
            // it is just viewed.
            if(curChallengeIsComplete) {
                ChallengeSystem.SetIJustSawTheLastResultsOfAChallenge(challengeDisplayed);
            }

            var opponentUserName = string.Empty;
            // The opponent is whichever player we are not, and is passed to the rematch by user
            // name.
            if(challengeDisplayed.YourPlayerNumber == 1) {
                opponentUserName = challengeDisplayed.Player2UserName;
            } else {
                opponentUserName = challengeDisplayed.Player1UserName;

            }
            Rematch(opponentUserName);
        }

        void Rematch(string userName) {
            // The working flag blocks a second rematch request until the first one calls back.
            // Both callbacks clear it.
            if(working) {
                Debug.LogError("Allready doing rematch or other work aginst a user await until request is done");
                return;
            }
            working = true;

            NewGameBaseController.DoStartNewGame(userName,() => {
                working = false;

                // The screen goes blank first, so this same screen can be reopened and rebuilt for
                // the new challenge.
                UIController.instance.GotoBlankScreen(testMode: false, now: false, didShow: () => {
                    UIController.instance.GotoGameInfoScreen(showPreviousChallenge: false, testMode: false, now: false);

                });

            },(Error e) => {
                working = false;
                Debug.LogError("Could not start the game vs that opponent: " + e.message);
                GenericAlert.Show("Could not start game", () => {
                    UIController.instance.BackToMain();

                });

            });

        }

        void NextGame() {
            UIController.instance.GotoBlankScreen(testMode: false, now: false, didShow: () => {
                UIController.instance.GotoGameInfoScreen(showPreviousChallenge: false, testMode: false, now: false);
            });
        }

        /// <summary>
        /// A fresh instance is always created and takenFromPool always comes back false. The pool
        /// only records the first six, and an index above 5 is logged instead of stored.
        /// </summary>
        GameObject CreateRoundInfoItem(int index,out bool takenFromPool) {
            if(prefabPool == null) {
                prefabPool = new GameObject[6];
            }

            GameObject go = Instantiate(roundInfoPrefab) as GameObject;
            if(prefabPool.Length - 1 < index) {
                Debug.LogWarning("There is only room for 6 itesm in the pool");
            } else {
                prefabPool[index] = go;
            }

            takenFromPool = false;
            return go;
        }

        void StartGameClicked() {
            // With no action set, the button starts a game.
            if(delegButton != null) {
                delegButton.Invoke();
            } else {
                StartGameImpl();
            }
        }

        public void DeleteGameClicked() {
            GenericAlert.ShowWithOkCancel("Are you sure you want to delete the challenge?", "Yes", "Cancel", () => {
                // The delete uses the id of the challenge shown, which may be the previous one.
                // Success and failure both return to the main screen.
                GameServerAPI.DoChallengeDelete(challengeDisplayed.ChallengeId, () => {
                    UIController.instance.GotoMain(wipeMatchListAndForceUpdate: true);
                }, (Error e) => {
                    UIController.instance.GotoMain(wipeMatchListAndForceUpdate: true);
                });
            }, () => {
            });
        }

        void StartGameImpl() {
            UIController.instance.GotoShowCategoryScreen(false);
        }

    }
}
