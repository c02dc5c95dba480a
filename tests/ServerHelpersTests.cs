/*
 * Tests the game server client's shared helpers against a local echo web app and the game's own
 * server. It covers the answer parser in its direct and coroutine forms, the logout on a token
 * error, the timed-out callback wrapper, per-frame steps and nested fibers. The constructor starts
 * the echo host before each test, and Dispose stops it before the base class tears down. Fetch
 * blocks until a request completes, so answers are ready before the helpers read them, while game
 * frames only advance when the tests step Player.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using SimpleJSON;
using TelleTor.GameServer;
using TelleTor.GameServer.Models;
using UnityEngine;
using Xunit;

/// <summary>The rules the jobs rest on: reading the server's answers, the timed-out callback, nested fibers.</summary>
public class ServerHelpersTests : GameTest
{
	/// <summary>
	/// Empty component whose only use is to give ParseWWW a MonoBehaviour to run its coroutine on.
	/// </summary>
	class Host : MonoBehaviour { }

	// Answers /?status=N&body=TEXT with that status and body.
	readonly WebApplication echo;

	public ServerHelpersTests()
	{
		echo = WebApplication.Create();
		// Port 0 lets the system pick a free port, and the tests read the bound address back
		// through Urls.First().
		echo.Urls.Add("http://127.0.0.1:0");
		// Status and body come from the query string, and the body goes back verbatim under a JSON
		// content type, so "not json" still arrives labelled as JSON.
		echo.MapGet("/", (int status, string body) => Results.Text(body, "application/json", null, status));
		echo.Start();
	}

	public override void Dispose()
	{
		echo.StopAsync().Wait();
		base.Dispose();
	}

	/// <summary>
	/// Sleep-polls until the request is done, with no time limit.
	/// </summary>
	static WWW Fetch(string url)
	{
		WWW web = new WWW(url);
		while (!web.isDone) Thread.Sleep(1);
		return web;
	}

	[Theory]
	[InlineData(200, "{\"Challenges\":[]}", 0)]
	[InlineData(200, "{\"ErrorCode\":0}", 0)]
	[InlineData(200, "{\"ErrorCode\":2,\"ErrorText\":\"Not yours\"}", (int)ErrorCodes.USER_NOTALLOWEDACTION)]
	[InlineData(200, "not json", (int)ErrorCodes.UNITY_WEB_ERROR)]
	[InlineData(500, "{}", (int)ErrorCodes.UNITY_WEB_ERROR)]
	public void AnswersAreSuccessOrAnErrorWithItsCode(int status, string body, int code)
	{
		// EscapeURL keeps the quotes and braces of the body from breaking the query string.
		WWW web = Fetch(echo.Urls.First() + "/?status=" + status + "&body=" + WWW.EscapeURL(body));

		JSONNode node;
		Error error = GameServerHelpers.HasErrorAndParse(web, out node);
		// Compares as strings, with "ok" meaning no error, so a failure shows both codes:
		// ErrorCode 0 counts as success, ErrorCode 2 maps to USER_NOTALLOWEDACTION, and a 500
		// status or an unparseable body maps to UNITY_WEB_ERROR.
		Assert.Equal(code == 0 ? "ok" : code.ToString(), error == null ? "ok" : ((int)error.errorCode).ToString());
		if (code == 0) Assert.NotNull(node);
		if (code == (int)ErrorCodes.USER_NOTALLOWEDACTION) Assert.Equal("Not yours", error.message);

		// The coroutine form sorts the same answers the same way.
		Player.Load(() => new GameObject("host").AddComponent<Host>());
		string got = null;
		// got stays null until one of the two callbacks runs, and RunUntil gives the coroutine a
		// limit of 1 to get there.
		GameServerHelpers.ParseWWW(Object.FindObjectOfType<Host>(), web, json => got = "ok", e => got = ((int)e.errorCode).ToString());
		Assert.True(Player.RunUntil(() => got != null, 1));
		Assert.Equal(code == 0 ? "ok" : code.ToString(), got);
	}

	[Fact]
	public void TokenErrorLogsOutAndReloadsTheScene()
	{
		StartPhone();
		Until("welcomeText");
		// Team data is seeded so the test can see the token error clear it.
		GameServerAPI.myTeamData = "{\"name\": \"Santos\"}";
		GameServerAPI.myTeamId = "7";
		// The current root is kept so the test can check it is destroyed once the scene reloads.
		GameObject before = Engine.Roots()[0];
		JSONNode node;
		Error error = GameServerHelpers.HasErrorAndParse(Fetch(Address + "/api/Challenge/All?session_token=stale"), out node);

		Assert.Equal(ErrorCodes.TOKEN_ERROR, error.errorCode);
		Assert.False(GameServerAPI.IsLoggedIn);
		Assert.Equal("", PlayerPrefs.GetString("CC_GameServer_Session_Token", ""));
		Assert.Equal(new object[] { -1, "", "" }, new object[] { GameServerAPI.myUserId, GameServerAPI.myTeamData, GameServerAPI.myTeamId });
		// The reload only happens on the next step, not inside HasErrorAndParse.
		Player.Step();
		// Unity's overloaded == makes a destroyed object compare equal to null.
		Assert.True(before == null);
		Until("welcomeText");	// the reloaded scene makes a new account
	}

	[Fact]
	public void TimedOutCallbackRunsTheReplyOrTheTimeOutNeverBoth()
	{
		Player.Load(() => { });
		List<string> log = new List<string>();
		// answered gets a reply; silent never does, and its time-out handler answers itself; died
		// is killed at once, so neither of its handlers may log.
		WorkerAction.Action answered = WorkerAction.CreateTimedOutCallback2_RetAction(l => log.Add("reply " + l.Count), cb => log.Add("timeout"));
		// The match list's way: on a time-out it answers itself with an empty list.
		WorkerAction.Action silent = WorkerAction.CreateTimedOutCallback2_RetAction(l => log.Add("late " + l.Count), cb => { log.Add("timeout"); cb(new List<Challenge>()); });
		WorkerAction.Action died = WorkerAction.CreateTimedOutCallback2_RetAction(l => log.Add("died"), cb => log.Add("died"));
		died.Die();

		answered.intermediateCallback(new List<Challenge> { new Challenge() });
		// Only the first reply counts, so this second one is dropped.
		answered.intermediateCallback(new List<Challenge>());
		// Nothing has timed out at 29.5 seconds, but silent has by 30.5; its "late 0" shows that
		// the time-out's own empty answer reaches the reply handler after "timeout" is logged.
		Player.Wait(29.5f);
		Assert.Equal(new[] { "reply 1" }, log);
		Player.Wait(1);
		Assert.Equal(new[] { "reply 1", "timeout", "late 0" }, log);
		// A wrapper that got a reply has state 1, and one that timed out has state -1.
		Assert.Equal(new[] { 1, -1 }, new[] { answered.state, silent.state });

		// Once a wrapper has settled, later replies are dropped, so the log stays at 3 entries.
		silent.intermediateCallback(new List<Challenge>());
		answered.intermediateCallback(new List<Challenge>());
		Assert.Equal(3, log.Count);

		System.Action plain = () => log.Add("plain");
		// A plain Action is returned as the same instance, not wrapped.
		Assert.Same(plain, WorkerAction.TimedOutCallback(plain));
	}

	[Fact]
	public void StepRunsEachFrameUntilKilled()
	{
		Player.Load(() => { });
		int calls = 0;
		// Killing the step from inside its third call stops it, so the two remaining frames add no
		// calls.
		WorkerAction.Step(() => { if (++calls == 3) WorkerAction.KillCurrentStep(); });
		Player.Step(5);
		Assert.Equal(3, calls);
	}

	[Fact]
	public void ConfigThatFailsToLoadIsNotReportedLoaded()
	{
		NewPhone();
		bool loaded = false;
		// The echo answers 500 with a body that parses, so the test checks that the status alone
		// makes the config load count as failed.
		Object.FindObjectOfType<GameServerAPI>().serverAddress = echo.Urls.First() + "/?status=500&body=" + WWW.EscapeURL("{\"microRewards\": []}") + "&file=";
		GameServerAPI.config.DoGetConfigFile(() => loaded = true, null);
		Player.Wait(2);
		Assert.False(loaded);
	}

	[Fact]
	public void FiberRunsANestedRoutineToItsEndBeforeItsParentGoesOn()
	{
		List<string> log = new List<string>();
		IEnumerator Inner()
		{
			log.Add("in");
			yield return 1;
			yield return Fiber.WaitForSeconds(1);
			log.Add("waited");
		}
		IEnumerator Outer()
		{
			log.Add("out");
			yield return Inner();
			log.Add("back");
			yield return 2;
		}

		Player.Load(() => { });
		Fiber fiber = new Fiber(Outer());
		// The first MoveNext runs Outer into Inner and surfaces Inner's first yield, 1.
		Assert.True(fiber.MoveNext());
		Assert.Equal(1, fiber.Current);
		Assert.Equal(new[] { "out", "in" }, log);

		int frames = 0;
		// Steps until Outer yields 2; the one-second wait must take 59 to 61 steps, which is one
		// second at 60 steps per second with one frame of slack either way.
		while (fiber.MoveNext() && !Equals(fiber.Current, 2)) { Player.Step(); frames++; }
		Assert.InRange(frames, 59, 61);
		Assert.Equal(new[] { "out", "in", "waited", "back" }, log);
		// After its last yield Outer ends, so MoveNext returns false and finished is set.
		Assert.False(fiber.MoveNext());
		Assert.True(fiber.finished);
	}
}
