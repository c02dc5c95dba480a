using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using GameServerStandIn;
using Microsoft.AspNetCore.Builder;
using TelleTor.GameServer;
using UI.ElementControllers;
using UnityEngine;
using Xunit;

// The engine stand-in is one scene per process: the job tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A job test's world: a game server stand-in of its own on a free loopback port, and phones, each
/// a folder of its own for PlayerPrefs, on which the start's scene is loaded and pointed at it.
/// </summary>
public abstract class GameTest : IDisposable
{
	static readonly HttpClient http = new HttpClient();

	protected readonly WebApplication server = GameServerHost.Start("http://127.0.0.1:0");
	protected readonly string phones = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	protected string Address { get { return server.Urls.First(); } }

	/// <summary>Switches to the named phone (its PlayerPrefs) and starts the game on it.</summary>
	protected void StartPhone(string phone = "phone1")
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(phones, phone));
		Player.Load(() => {
			SceneBuilder.Build();
			GameServerAPI api = UnityEngine.Object.FindObjectOfType<GameServerAPI>();
			api.serverAddress = Address + "/api/";
			api.ImageProfilePicturesRoot = Address + "/pictures/shizzle/profile/{0}.png";
		});
	}

	/// <summary>
	/// Starts a new phone and waits until its first start has settled: the account made, no request in
	/// flight, no transition, the welcome shown.
	/// </summary>
	protected void NewPhone(string phone = "phone1")
	{
		MatchListController.isDirty = false;	// a new phone is a new process: no list left from the last scene
		StartPhone(phone);
		Func<bool> settled = () => GameServerAPI.IsLoggedIn && !Engine.Busy && !UI.Controllers.UIController.instance.isInTransition
			&& Player.Screen().Contains("welcomeText");
		Assert.True(Player.RunUntil(settled, 30f), "the first start never settled:\n" + Player.Screen());
		Player.Step(10);
	}

	/// <summary>Steps the game until the screen shows text, and fails with the screen when it does not.</summary>
	protected string Until(string text, float seconds = 30f)
	{
		Assert.True(Player.RunUntil(() => Player.Screen().Contains(text), seconds), "never showed '" + text + "':\n" + Player.Screen());
		return Player.Screen();
	}

	/// <summary>Someone playing on the server straight: a form posted to a route, and its answer.</summary>
	protected JsonElement Call(string route, params string[] fields)
	{
		Dictionary<string, string> form = new Dictionary<string, string>();
		for (int i = 0; i < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
		HttpResponseMessage answer = http.PostAsync(Address + "/api/" + route, new FormUrlEncodedContent(form)).Result;
		return JsonDocument.Parse(answer.Content.ReadAsStringAsync().Result).RootElement;
	}

	protected void Click(string name)
	{
		Assert.Equal("", Player.Click(name));
	}

	public virtual void Dispose()
	{
		server.StopAsync().Wait();
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
		if (Directory.Exists(phones)) Directory.Delete(phones, true);
	}
}
