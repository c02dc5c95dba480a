/*
 * Base class for new-game screens. Its static DoStartNewGame builds a random quiz, makes it the
 * active quiz, serializes it, and asks the server to create a challenge against the given
 * username. On success the returned challenge becomes both the active challenge and the info
 * screen's current one. On error the active quiz and challenge are both cleared so no half-started
 * game remains. The left button returns to the main screen.
 */
using System;
using TelleTor.GameServer.Models;
using TelleTor.GameServer;
using System.Collections;

namespace UI.Controllers
{
    public class NewGameBaseController : BaseController
    {
        private IEnumerator LoadingIndicator()
        {
            yield break;
        }

        public static void DoStartNewGame(string username, Action onSuccess, Action<Error> onError)
        {

            UnityEngine.Debug.Log("Starting new challenge");
            Quiz q = QuizSystem.GenerateRandomQuiz();
            // The quiz is made active before the server call, and the error path undoes this.
            ChallengeSystem.Get().SetActiveQuiz(q);
            string JsonQuizString = q.ToString();

            // An empty serialization is only logged, and the request is still sent.
            if (string.IsNullOrEmpty(JsonQuizString))
            {
                UnityEngine.Debug.LogError("Are you crazy! quiz data doesnt work, fuck you miniJSON you ruiened by life");
            }

            UnityEngine.Debug.Log("We are ready to call the server");


            // Both callbacks are null-checked, so callers may pass null for either.
            GameServerAPI.DoNewChallenge(username, 6, JsonQuizString, (Challenge defaultObject) =>
            {
                ChallengeSystem.Get().SetActiveChallengeObject(defaultObject);

                GameInfoScreenController.curChallenge = defaultObject;

                if (onSuccess != null)
                    onSuccess();


            }, (Error e) =>
            {
                ChallengeSystem.Get().SetActiveChallengeObject(null);
                ChallengeSystem.Get().SetActiveQuiz(null);


                if (onError != null)
                    onError(e);

            });
        }

        public void GoBack()
        {

            UIController.instance.BackToMain();

        }
        /// <summary>
        /// Wires the left button of the base screen to GoBack.
        /// </summary>
        public override System.Action GetLeftButtonDelegate()
        {
            return GoBack;
        }

    }
}
