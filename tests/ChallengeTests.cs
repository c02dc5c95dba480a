using System;
using System.Collections.Generic;
using System.Linq;
using TelleTor.GameServer;
using TelleTor.GameServer.Models;
using UI.Controllers;
using UI.ElementControllers;
using UnityEngine;
using Xunit;

/// <summary>Two phones, each its own folder, playing a challenge in turn.</summary>
public class ChallengeTests : GameTest
{
	/// <summary>A new phone up to its settled home screen; returns its user name ("playerN" for "Player N").</summary>
	new string NewPhone(string phone)
	{
		base.NewPhone(phone);
		return "player" + GameServerAPI.myUserDisplayName.Substring("Player ".Length);
	}

	/// <summary>Steps until the screen shows text and no screen change is under way.</summary>
	void Shown(string text)
	{
		Until(text);
		Assert.True(Player.RunUntil(() => !UIController.instance.isInTransition && Player.Screen().Contains(text), 10f), Player.Screen());
	}

	/// <summary>From the home screen: a new game against that user name, up to its game info.</summary>
	void Challenge(string userName)
	{
		Click("newgameButton");
		Shown("btnFindOpponent [button]");
		Click("btnFindOpponent");
		Shown("buttonFind [button]");
		Player.Type("labelForInput", userName);
		Click("buttonFind");
		Shown("btnStartGame [button]");
		Click("btnStartGame");
		Shown("btnPlayGameLabel: Play");
	}

	/// <summary>Restarts that phone and opens the list's row of that name.</summary>
	void Open(string phone, string row)
	{
		StartPhone(phone);
		Shown(row + " [button]");
		Click(row);
		Shown("btnPlayGameLabel");
	}

	/// <summary>Plays a round from the game info: the category screen, then per question R (right), W (wrong)
	/// or T (timed out). Returns each question as shown: the hint and its four answers.</summary>
	List<string> PlayRound(string marks)
	{
		ChallengeSystem cs = ChallengeSystem.Get();
		int round = cs.activeChallenge.MyNextTurn;
		QuizQuestion first = cs.activeQuiz.GetQuestionByIndex(round * 3);
		Click("btnPlayGame");
		Until("altCaptionLine2: " + first.subcategory);
		Assert.Contains("altCaptionLine1: Round " + (round + 1), Player.Screen());
		GameScreenController game = (GameScreenController)UIController.instance.gameScreen;
		Assert.True(Player.RunUntil(() => game.gameObject.activeSelf, 5f));
		Assert.True(game.GetComponent<UIPanel>().alpha < 1f, "the game screen fades in");
		List<string> shown = new List<string>();
		foreach (char mark in marks)
		{
			Assert.True(Player.RunUntil(() => game.answerEnabled, 10f), Player.Screen());
			string[] lines = Player.Screen().Split('\n');
			string[] answers = Enumerable.Range(1, 4).Select(i => lines.Single(l => l.StartsWith("button" + i + "Label: ")).Substring(14)).ToArray();
			shown.Add(lines.Single(l => l.StartsWith("hintLabel: ")) + " | " + string.Join(", ", answers));
			int right = Array.IndexOf(answers, cs.activeQuiz.GetQuestionByIndex(round * 3 + cs.localQuestionIndex).rightAnswer);
			Assert.True(right >= 0 && answers.Distinct().Count() == 4, shown.Last());
			if (mark != 'T') Click("button" + ((mark == 'R' ? right : right + 1) % 4 + 1));
			Until(mark == 'R' ? "label_right" : mark == 'W' ? "label_wrong" : "label_timeout", 12f);
		}
		Shown("btnPlayGame [button]");
		return shown;
	}

	/// <summary>The current phone's challenges as the server holds them.</summary>
	List<Challenge> OnServer()
	{
		List<Challenge> all = null;
		GameServerAPI.DoGetAllChallenges(list => all = list, e => Assert.Fail(e.message));
		Assert.True(Player.RunUntil(() => all != null, 10f));
		return all;
	}

	[Fact]
	public void GameInfoShowsPlayersSixRoundsAndScoreAndDeletes()
	{
		string anna = NewPhone("phone1");
		string annaName = GameServerAPI.myUserDisplayName;
		NewPhone("phone2");
		Challenge(anna);
		string screen = Player.Screen();
		Assert.Contains("player1Name: " + GameServerAPI.myUserDisplayName + "\nplayer2Name: " + annaName, screen);
		Quiz quiz = ChallengeSystem.Get().activeQuiz;
		for (int i = 0; i < 6; i++)
			Assert.Contains("lblRoundInfo: Round " + (i + 1) + "\nlblCat: " + quiz.GetQuestionByIndex(i * 3).subcategory, screen);
		Assert.Equal(36, screen.Split('\n').Count(l => l.EndsWith("[ScoreScreenUnknownSprite]")));
		Assert.Contains("lblScore: 0 - 0", screen);

		Click("btnDeleteGame");
		Until("Are you sure you want to delete the challenge?");
		Click("button");
		Until("welcomeText");
		Assert.Empty(OnServer());
	}

	[Fact]
	public void DeleteOnThePreviousChallengeShownDeletesThatOne()
	{
		string anna = NewPhone("phone1");
		string bo = Call("Auth/BasicCreateUser", "Username", "bo", "Password", "pw").GetProperty("SessionToken").GetString();
		string quiz = QuizSystem.GenerateRandomQuiz().ToString(), turn = new GameTurnAnswerCollection().ToJSONString();
		int old = Call("Challenge/New", "session_token", bo, "ChallengeUserName", anna, "ChallengeData", quiz, "MaxRounds", "1")
			.GetProperty("ChallengeInfo").GetProperty("ChallengeId").GetInt32();
		foreach (string player in new[] { bo, PlayerPrefs.GetString("CC_GameServer_Session_Token") })
			Call("Challenge/SendTurn", "session_token", player, "ChallengeId", old.ToString(), "TurnData", turn);
		Call("Challenge/New", "session_token", bo, "ChallengeUserName", anna, "ChallengeData", quiz);	// a rematch
		Player.Drag("dragObject");
		Shown("ActiveMatch(Clone) [button]");
		Click("ActiveMatch(Clone)");
		Shown("btnPlayGameLabel: Next game");	// the finished challenge, not yet seen
		Click("btnDeleteGame");
		Until("Are you sure you want to delete the challenge?");
		Click("button");
		Until("lblOpponent: bo");
		Assert.Equal(ChallengeState.Active, OnServer().Single().State);	// the rematch is kept
	}

	[Fact]
	public void PlayingARoundMarksRightWrongAndTimedOutAndSendsTheTurn()
	{
		string anna = NewPhone("phone1");
		NewPhone("phone2");
		Challenge(anna);
		PlayRound("RWT");
		string screen = Player.Screen();
		Assert.Contains("player1Rounds0 [ScoreScreenRightSprite]\nplayer1Rounds1 [ScoreScreenWrongSprite]\nplayer1Rounds2 [ScoreScreenWrongSprite]", screen);
		Assert.Contains("lblScore: 1 - 0", screen);
		Assert.Contains("btnPlayGameLabel: Back", screen);
		ChallengeTurn turn = OnServer().Single().Turns.Single();
		Assert.Equal(1, turn.TurnNumber);
		Assert.Equal(new[] { "True False", "False False", "False True" },
			GameTurnAnswerCollection.FromJSONString(turn.TurnData).Select(a => a.rightAnswer + " " + a.timedOut));
	}

	// Both phones play all six rounds in turn, see the same questions and years, and the
	// challenge ends Completed.
	[Fact]
	public void TwoPlayersFinishAChallengeThenTheWinnerSeesTheScoreOnceAndARematchFollows()
	{
		string anna = NewPhone("phone1");
		NewPhone("phone2");
		Challenge(anna);
		List<string>[] saw = { PlayRound("RRR"), new List<string>() };	// phone2 answers right, phone1 wrong
		for (int turn = 1; turn < 7; turn++)
		{
			Open("phone" + (2 - turn % 2), "ActiveMatch(Clone)");
			for (int round = turn; round < Math.Min(turn + 2, 7); round++) saw[turn % 2].AddRange(PlayRound(turn % 2 == 0 ? "RRR" : "WWW"));
		}
		Assert.Equal(18, saw[0].Distinct().Count());
		Assert.Equal(saw[0], saw[1]);

		// The winner's final score, once.
		Until("lblWinner: You won!");
		Assert.Contains("lblScore: 18 - 0\nbtnContinue", Player.Screen());
		Click("btnContinue");
		Until("btnPlayGameLabel: Rematch");
		Assert.Equal(ChallengeState.Completed, OnServer().Single().State);
		Open("phone2", "CompletedMatch(Clone)");
		Player.Wait(1f);
		Assert.DoesNotContain("lblWinner", Player.Screen());

		// The loser asks for a rematch; the winner sees the old challenge once, with its way on.
		Open("phone1", "CompletedMatch(Clone)");
		Assert.DoesNotContain("lblWinner", Player.Screen());
		Click("btnPlayGame");
		Until("btnPlayGameLabel: Play");
		Open("phone2", "ActiveMatch(Clone)");
		Assert.Contains("btnPlayGameLabel: Next game", Player.Screen());
		Assert.Contains("lblScore: 18 - 0", Player.Screen());
		Click("btnPlayGame");
		Until("btnPlayGameLabel: Play");
		Assert.Contains("lblScore: 0 - 0", Player.Screen());
		Open("phone2", "ActiveMatch(Clone)");
		Assert.Contains("btnPlayGameLabel: Play", Player.Screen());
	}

	[Fact]
	public void APushNotificationOpensItsChallengeAndTheTokenReachesTheServer()
	{
		string anna = NewPhone("phone1");
		NewPhone("phone2");
		string bo = GameServerAPI.myUserDisplayName;
		Challenge(anna);
		int id = ChallengeSystem.Get().activeChallenge.ChallengeId;
		StartPhone("phone1");
		Shown("ActiveMatch(Clone)");
		Assert.True(GameServerAPI.PushTokenSent && !PushNotifications.IsPushTokenEmpty);
		Player.Execute("notify {\"challengeId\": " + id + "}");
		Until("btnPlayGameLabel: Play");
		Assert.Contains("player1Name: " + bo, Player.Screen());
	}
}
