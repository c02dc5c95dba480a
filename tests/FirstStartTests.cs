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

		// The Retry click reads the API object's field, so the new address has to be set on that
		// object, not just on the local.
		address = Address + "/api/";
		UnityEngine.Object.FindObjectOfType<GameServerAPI>().serverAddress = address;
		// One alert: the list waits for the account.
		Click("button");
		Assert.DoesNotContain("Error connecting to game", Until("welcomeText"));
	}
}
