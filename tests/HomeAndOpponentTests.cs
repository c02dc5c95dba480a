using System;
using TelleTor.GameServer;
using UnityEngine;
using Xunit;

/// <summary>Refreshing the home list, a new game with a random opponent, a new game by user name.</summary>
public class HomeAndOpponentTests : GameTest
{
	string Rival()
	{
		return Call("Auth/BasicCreateUser", "Username", "rival", "Password", "pw").GetProperty("SessionToken").GetString();
	}

	/// <summary>The rival challenges this phone's account on the server; returns the challenge's id.</summary>
	int RivalChallengesMe(string rival)
	{
		// The stand-in names a random account "playerNNNNN" and shows it as "Player NNNNN".
		string me = "player" + GameServerAPI.myUserDisplayName.Substring("Player ".Length);
		return Call("Challenge/New", "session_token", rival, "ChallengeUserName", me, "ChallengeData", QuizSystem.GenerateRandomQuiz().ToString())
			.GetProperty("ChallengeInfo").GetProperty("ChallengeId").GetInt32();
	}

	// Clicks, waits for the text, then lets the screen's slide end (clicks during a transition are dropped).
	string Go(string click, string text)
	{
		Click(click);
		string screen = Until(text);
		Player.Wait(1);
		return screen;
	}

	void Home()
	{
		NewPhone();
		Player.Wait(1);
	}

	[Fact]
	public void PullDownPollAndFirstStartOfADayRefreshTheList()
	{
		Home();
		string rival = Rival();
		int id = RivalChallengesMe(rival);

		Assert.Equal("", Player.Drag("dragObject"));
		string screen = Until("lblOpponent: rival");
		Assert.Contains("state: Your turn", screen);
		Assert.DoesNotContain("welcomeText", screen);

		Call("Challenge/Delete", "session_token", rival, "ChallengeId", id.ToString());
		Assert.DoesNotContain("rival", Until("welcomeText", 16));	// the 15 s poll

		PlayerPrefs.SetString("LastLaunched", DateTime.Today.AddDays(-1).ToString());
		Player.Execute("pause");
		Player.Execute("resume");
		Until("Updating challenges");
		Assert.Equal(DateTime.Today.ToString(), PlayerPrefs.GetString("LastLaunched"));
	}

	[Fact]
	public void AListThatArrivesWhileHomeIsHiddenShowsWhenHomeReturns()
	{
		Home();
		RivalChallengesMe(Rival());
		Assert.Equal("", Player.Drag("dragObject"));
		Go("newgameButton", "btnRandomOpponent");	// home hides before the list arrives
		Go("homeButton", "lblOpponent: rival");
	}

	[Fact]
	public void RandomOpponentRetriesUntilThereIsOneAndStartsAGame()
	{
		// A new phone's first start makes one account, so no other player exists yet.
		Home();
		Go("newgameButton", "btnRandomOpponent");
		Assert.Contains("btnStartGameLabel: Retry", Go("btnRandomOpponent", "No opponent found"));

		string rival = Rival();
		Go("btnStartGame", "rival will be your opponent");
		// A start the server refuses (the rival has just challenged me) offers the button again.
		int id = RivalChallengesMe(rival);
		Go("btnStartGame", Texts.FindRandom_UnknownError);
		Call("Challenge/Delete", "session_token", rival, "ChallengeId", id.ToString());
		Go("btnStartGame", "player2Name: rival");
		Assert.Equal(1, Call("Challenge/All", "session_token", rival).GetProperty("Challenges").GetArrayLength());
		Go("homeButton", "lblOpponent: rival");
	}

	[Fact]
	public void FindByUserNameIgnoresEmptyInputReportsUnknownNamesAndARunningGame()
	{
		Rival();
		Home();
		Go("newgameButton", "btnFindOpponent");
		Go("btnFindOpponent", "buttonFind");
		Click("buttonFind");
		Player.Wait(1);
		Assert.DoesNotContain("labelStatus", Player.Screen());

		Player.Type("labelForInput", "nobody");
		Assert.Contains("labelStatus: Player not found", Go("buttonFind", "There is no player named nobody"));
		Go("buttonRetry", "buttonFind");
		Player.Type("labelForInput", "rival");
		Go("buttonFind", "Player found");
		Go("btnStartGame", "player2Name: rival");
		Go("homeButton", "lblOpponent: rival");

		Go("newgameButton", "btnFindOpponent");
		Go("btnFindOpponent", "buttonFind");
		Player.Type("labelForInput", "rival");
		Go("buttonFind", "Player found");
		Go("btnStartGame", "You already have a game going with this player.");
	}
}
