using System;
using System.IO;
using TelleTor.GameServer;
using Xunit;

public class FirstStartTests : GameTest
{
	[Fact]
	public void FirstStartMakesAnAccountAndShowsTheWelcome()
	{
		StartPhone();
		Until("welcomeText");
	}

	[Fact]
	public void ServerDownShowsRetryWhichWorksOnceTheServerIsUp()
	{
		string address = "http://127.0.0.1:1/api/";	// nothing listens there
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(phones, "phone1"));
		Player.Load(() => {
			SceneBuilder.Build();
			UnityEngine.Object.FindObjectOfType<GameServerAPI>().serverAddress = address;
		});
		Assert.Contains("buttonLabel: Retry", Until("Error connecting to game"));

		address = Address + "/api/";
		UnityEngine.Object.FindObjectOfType<GameServerAPI>().serverAddress = address;
		// Two alerts (the account and the list), each with its Retry.
		Click("button");
		Player.Wait(1);
		Click("button");
		Until("welcomeText");
	}
}
