using UnityEngine;
using TelleTor.GameServer;
using TelleTor.GameServer.Models;

/// <summary>
/// Holds the challenge and quiz being shown or played, and what this player has seen of each
/// challenge (kept per user and challenge id in PlayerPrefs).
/// </summary>
public class ChallengeSystem : MonoBehaviour {

	public const int numQuestionsPerTurnPerRound = 3;

	static ChallengeSystem inst;

	public Challenge activeChallenge;
	public Quiz activeQuiz;
	// the question of the current turn being played, 0 to 2
	public int localQuestionIndex;

	public static ChallengeSystem Get() {
		return inst;
	}

	void Awake() {
		inst = this;
	}

	public void SetActiveChallengeObject(Challenge challenge) {
		activeChallenge = challenge;
	}

	public void SetActiveQuiz(Quiz quiz) {
		activeQuiz = quiz;
	}

	/// <summary>
	/// 1 or 2 for the player with more right answers in the turns so far, 0 for a draw.
	/// </summary>
	public static int GetWinnerPlayerNumber(Challenge ch) {
		int player1Right, player2Right;
		CountRightAnswers(ch, out player1Right, out player2Right);
		if (player1Right == player2Right) {
			return 0;
		}
		return player1Right > player2Right ? 1 : 2;
	}

	/// <summary>
	/// Each player's right answers in the turns so far.
	/// </summary>
	public static void CountRightAnswers(Challenge ch, out int player1Right, out int player2Right) {
		player1Right = 0;
		player2Right = 0;
		foreach (ChallengeTurn turn in ch.Turns) {
			foreach (GameTurnAnswers answer in GameTurnAnswerCollection.FromJSONString(turn.TurnData)) {
				if (!answer.rightAnswer) {
					continue;
				}
				if (turn.UserId == ch.Player1Id) {
					player1Right++;
				} else {
					player2Right++;
				}
			}
		}
	}

	static string Key(string what, Challenge ch) {
		return "ChallengeSystem_" + what + "_" + GameServerAPI.myUserId + "_" + ch.ChallengeId;
	}

	public static bool HasShownWinDialog(Challenge ch) {
		return PlayerPrefs.GetInt(Key("ShownWinDialog", ch), 0) == 1;
	}

	public static void SetShownWinDialog(Challenge ch) {
		PlayerPrefs.SetInt(Key("ShownWinDialog", ch), 1);
	}

	/// <summary>
	/// True when ch replaced a previous challenge (a rematch) whose last results this player has
	/// not seen yet.
	/// </summary>
	public static bool IWasCheatedForResultsInPreviousChallenge(Challenge ch) {
		return ch.PreviousChallenge != null && PlayerPrefs.GetInt(Key("SawLastResults", ch.PreviousChallenge), 0) == 0;
	}

	public static void SetIJustSawTheLastResultsOfAChallenge(Challenge ch) {
		PlayerPrefs.SetInt(Key("SawLastResults", ch), 1);
	}
}
