using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using SimpleJSON;
using TelleTor.GameServer;
using TelleTor.GameServer.Models;
using Xunit;

public class ModelTests
{
	/// <summary>
	/// Player ids used by every fixture challenge. Player 1 has no Facebook id, and player 2 has
	/// "10001".
	/// </summary>
	const int P1 = 7, P2 = 9;

	// The game server stand-in's way of writing its answers.
	static readonly JsonSerializerOptions ServerJson = new JsonSerializerOptions {
		Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull };

	// Even: a year question; odd: four options. The text holds what URL escaping must carry through.
	static QuizQuestion Question(int i)
	{
		return i % 2 == 0
			? new QuizQuestion { hint = "In which year did \"Die Mannschaft\" win #" + i + "?", rightAnswer = "1990", yearBegin = 1954, yearEnd = 2014, category = "FIFA World Cup", subcategory = "Germany" }
			: new QuizQuestion { hint = "Who scored 100% & more + " + i + "?", rightAnswer = "Pelé", options = new[] { "Pelé", "Zico", "São Paulo FC", "A+B" }, category = "Players", subcategory = "Brazil" };
	}

	// A challenge as the server stand-in answers it (Challenge/All, New, SendTurn); no Facebook id is "0".
	static Dictionary<string, object> ServerChallenge(int id, int you, string state, params (int user, int number, string data)[] turns)
	{
		// MaxRounds is 6 and ChallengeData is a fixed seed text. Turn ids start at 100 in the
		// order the turns are listed.
		return new Dictionary<string, object> {
			["ChallengeId"] = id, ["Player1Id"] = P1, ["Player1UserName"] = "anna", ["Player1DisplayName"] = "Anna", ["Player1FacebookId"] = "0",
			["Player2Id"] = P2, ["Player2UserName"] = "bo", ["Player2DisplayName"] = "Bo", ["Player2FacebookId"] = "10001",
			["YourPlayerNumber"] = you, ["MaxRounds"] = 6, ["State"] = state, ["ChallengeData"] = "{\"seed\":1}",
			["Turns"] = turns.Select((t, i) => new { Id = 100 + i, UserId = t.user, TurnNumber = t.number, TurnData = t.data }).ToList(),
		};
	}

	static Challenge Parse(Dictionary<string, object> json)
	{
		return Challenge.ParseJson(JSON.Parse(JsonSerializer.Serialize(json, ServerJson)));
	}

	/// <summary>
	/// Each answer has round index 0, and only the first `right` of them are right. With right = 2,
	/// the first two are right and the rest are wrong.
	/// </summary>
	static string Answers(int right)
	{
		GameTurnAnswerCollection answers = new GameTurnAnswerCollection();
		for (int i = 0; i < ChallengeSystem.numQuestionsPerTurnPerRound; i++)
			answers.Add(new GameTurnAnswers { roundIndex = 0, answer = "x", rightAnswer = i < right });
		return answers.ToJSONString();
	}

	[Fact]
	public void QuizSurvivesMiniJsonText()
	{
		Quiz quiz = new Quiz { seed = 123456 };
		// The quiz is filled to its full count, alternating year questions and option questions,
		// so both shapes and the escaped characters make the round trip.
		for (int i = 0; i < Quiz.numQuestionsTotal; i++)
			quiz.AddQuestion(Question(i));

		Quiz back = Quiz.FromString(quiz.ToString());

		Assert.Equal(123456, back.seed);
		Assert.Equal(Quiz.numQuestionsTotal, back.GetNumQuestions());
		for (int i = 0; i < Quiz.numQuestionsTotal; i++) {
			QuizQuestion a = quiz.questions[i], b = back.questions[i];
			Assert.Equal(new object[] { a.hint, a.rightAnswer, a.yearBegin, a.yearEnd, a.category, a.subcategory },
				new object[] { b.hint, b.rightAnswer, b.yearBegin, b.yearEnd, b.category, b.subcategory });
			Assert.Equal(a.options, b.options);
		}
	}

	[Theory]
	[InlineData("yearBegin")]
	[InlineData("yearEnd")]
	[InlineData("hint")]
	[InlineData("rightAnswer")]
	[InlineData("category")]
	[InlineData("subcategory")]
	public void QuestionMapLackingAKeyIsRefused(string key)
	{
		// Dropping any one of these six keys makes FromMap return null. The options key is not
		// among the keys tested.
		Hashtable map = Question(1).ToMap();
		map.Remove(key);
		Assert.Null(QuizQuestion.FromMap(map));
	}

	[Theory]
	[InlineData(1, 0, 0, true, 0)]
	[InlineData(1, 1, 0, false, 1)]
	[InlineData(1, 1, 2, true, 1)]
	[InlineData(2, 2, 1, true, 1)]
	[InlineData(2, 1, 2, false, 2)]
	public void TurnIsMineUnlessIAmAhead(int you, int p1Turns, int p2Turns, bool myTurn, int myNextTurn)
	{
		var turns = Enumerable.Range(1, p1Turns).Select(n => (P1, n, Answers(1)))
			.Concat(Enumerable.Range(1, p2Turns).Select(n => (P2, n, Answers(1)))).ToArray();
		Challenge c = Parse(ServerChallenge(1, you, "Active", turns));
		Assert.Equal(myTurn, c.MyTurn);
		Assert.Equal(myNextTurn, c.MyNextTurn);
	}

	[Fact]
	public void ParseReadsFacebookZeroAsNoneAndThePreviousChallenge()
	{
		Dictionary<string, object> json = ServerChallenge(2, 1, "Active");
		json["PreviousChallenge"] = ServerChallenge(1, 1, "Inactive", (P1, 1, Answers(3)));
		Challenge c = Parse(json);

		Assert.Equal(ChallengeState.Active, c.State);
		// The "0" Facebook id sent for player 1 is read as an empty string.
		Assert.Equal("", c.Player1FacebookId);
		Assert.Equal("10001", c.Player2FacebookId);
		Assert.Equal("{\"seed\":1}", c.ChallengeData);
		Assert.Equal(1, c.PreviousChallenge.ChallengeId);
		Assert.Equal(ChallengeState.Inactive, c.PreviousChallenge.State);
		Assert.Equal(Answers(3), Assert.Single(c.PreviousChallenge.Turns).TurnData);
		// The nested previous challenge is parsed one level deep. Its own PreviousChallenge stays
		// null because the fixture has none.
		Assert.Null(c.PreviousChallenge.PreviousChallenge);
	}

	[Fact]
	public void FacebookFriendsChallengeIsTheFirstFetchedWithTheirId()
	{
		Challenge first = Parse(ServerChallenge(2, 1, "Completed")), second = Parse(ServerChallenge(3, 1, "Active"));
		Challenge.currentFetchedChallenges = new List<Challenge> { new Challenge { ChallengeId = 1 }, first, second };	// no Facebook ids at all
		try {
			// Both parsed challenges have player 2's id "10001", so the first one in list order is
			// returned.
			Assert.Same(first, Challenge.GetChallengeVsFBPlayer("10001"));
			Assert.Null(Challenge.GetChallengeVsFBPlayer("10002"));
		} finally {
			// The fetched list is static, so it is reset so that other tests do not see these
			// challenges.
			Challenge.currentFetchedChallenges = null;
		}
	}

	[Fact]
	public void ActionCacheKeepsIntStringAndBoolParamsInOrder()
	{
		string turnData = Answers(2);
		// The float 1.5f is missing from the read-back parameters. The int, the string and the
		// bool come back in their original order.
		string json = new ActionCacheObject(WebFunction.DoSendTurnData, 42, 1.5f, turnData, true).ToJson();
		ActionCacheObject back = ActionCacheObject.FromJson(json);
		Assert.Equal(WebFunction.DoSendTurnData, back.funcType);
		Assert.Equal(new object[] { 42, turnData, true }, back.funcParams);
	}

	[Fact]
	public void TurnAnswersSurviveJson()
	{
		GameTurnAnswerCollection answers = new GameTurnAnswerCollection();
		answers.Add(new GameTurnAnswers { roundIndex = 4, answer = "Pelé \"O Rei\"", rightAnswer = true });
		answers.Add(new GameTurnAnswers { roundIndex = 4, answer = "1966" });
		answers.Add(new GameTurnAnswers { roundIndex = 4, answer = null, timedOut = true });

		var back = GameTurnAnswerCollection.FromJSONString(answers.ToJSONString()).Select(a => (a.roundIndex, a.answer, a.rightAnswer, a.timedOut));

		// A null answer comes back as an empty string. Quotes and accents inside an answer survive
		// the round trip.
		Assert.Equal(new[] { (4, "Pelé \"O Rei\"", true, false), (4, "1966", false, false), (4, "", false, true) }, back);
	}

	[Theory]
	[InlineData(new[] { 3, 0 }, new[] { 1, 1 }, 1)]
	[InlineData(new[] { 1 }, new[] { 2 }, 2)]
	[InlineData(new[] { 2, 1 }, new[] { 3 }, 0)]
	public void WinnerHasMoreRightAnswersOverAllTurns(int[] p1Right, int[] p2Right, int winner)
	{
		// Totals decide: 3 + 0 against 1 + 1 gives player 1, 1 against 2 gives player 2, and 2 + 1
		// against 3 is a tie, reported as 0.
		var turns = p1Right.Select((r, i) => (P1, i + 1, Answers(r)))
			.Concat(p2Right.Select((r, i) => (P2, i + 1, Answers(r)))).ToArray();
		Assert.Equal(winner, ChallengeSystem.GetWinnerPlayerNumber(Parse(ServerChallenge(1, 1, "Completed", turns))));
	}
}
