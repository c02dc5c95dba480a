using TelleTor.GameServer.Models;

namespace UI.Controllers
{
	/// <summary>
	/// Shown between the game info screen and the game: the round and its category in the
	/// navigation bar, then on to the game screen after a short pause.
	/// </summary>
	public class ShowCategoryScreenController : BaseController
	{
		public float pause = 1.5f;

		public override void OnWillBeActivated()
		{
			base.OnWillBeActivated();
			Challenge ch = ChallengeSystem.Get().activeChallenge;
			QuizQuestion qq = ChallengeSystem.Get().activeQuiz.GetQuestionByIndex(ch.MyNextTurn * ChallengeSystem.numQuestionsPerTurnPerRound, testMode);
			navigationBarCaptionAltLine1 = Texts.Round + (ch.MyNextTurn + 1);
			// The same category text the game info screen shows for the round.
			navigationBarCaptionAltLine2 = qq.category.Trim().Equals("World Cup") ? qq.category + " " + qq.subcategory : qq.subcategory;
			if (GameSounds.instance != null)
			{
				GameSounds.instance.SetGame();
			}
		}

		public override void OnActivated()
		{
			base.OnActivated();
			WorkerAction.WaitForSeconds(pause, () => UIController.instance.GotoGameScreen(testMode, false));
		}
	}
}
