/*
 * Drives the settings screen through its UI on simulated phones: the sound toggle and whether it
 * survives a restart, personalising an account, changing its password and signing in on another
 * phone, and connecting with a faked Facebook graph. The helpers wrap the click-and-wait
 * sequences, and Until returns the screen as text for the assertions to search. Calling Settings
 * again with the same phone name starts that phone anew with whatever it kept, while a new name
 * starts a separate phone.
 */
using System;
using System.IO;
using Xunit;

public class SettingsTests : GameTest
{
	// Starts the phone and opens the settings on its home screen.
	string Settings(string phone)
	{
		NewPhone(phone);
		return OpenSettings();
	}

	string OpenSettings()
	{
		Until("welcomeText");
		Player.Wait(1);
		Click("settingsButton");
		return Until("btnLoginAsAnotherUser");
	}

	string Alert(string text)
	{
		// Waits for the message, dismisses it with its "button", and returns the screen as it
		// looked while the alert was showing.
		string screen = Until(text);
		Click("button");
		return screen;
	}

	void Personalize(string name, string password)
	{
		Click("btnPersonalize");
		Until("btnSaveNameAndPassword");
		// This form's fields are named with capitals, unlike the lowercase fields of the sign-in
		// form.
		Player.Type("input_Username", name);
		Player.Type("input_Password", password);
		Click("btnSaveNameAndPassword");
	}

	void SignIn(string name, string password)
	{
		Click("btnLoginAsAnotherUser");
		Until("btnSignin");
		Player.Type("input_username", name);
		Player.Type("input_password", password);
		Click("btnSignin");
	}

	[Fact]
	public void SoundsTurnOffAndOnAndStayOffAfterARestart()
	{
		// The label names what the button will do, so "Turn off" means sounds are currently on.
		Assert.Contains("Turn off sounds", Settings("phone1"));
		Click("btnSounds");
		Until("Turn on sounds");
		Assert.Equal(0f, GameSounds.MasterVolume);

		// After the restart, phone1 still has sounds off and its volume still at 0.
		Assert.Contains("Turn on sounds", Settings("phone1"));
		Assert.Equal(0f, GameSounds.MasterVolume);
		Click("btnSounds");
		Until("Turn off sounds");
		Assert.Equal(1f, GameSounds.MasterVolume);
	}

	[Fact]
	public void ChangedPasswordNeedsTwoSameEntriesAndThenSignsIn()
	{
		Settings("phone1");
		Personalize("zlatan", "secret1");
		Alert("You are now known as zlatan");
		OpenSettings();
		Click("btnChangePassword");
		Until("input_PasswordRetry");
		Player.Wait(1);

		// Mismatched entries are refused; afterwards only the retry field is retyped, so the first
		// field keeps "abc".
		Player.Type("input_Password", "abc");
		Player.Type("input_PasswordRetry", "abd");
		Click("btnChangePassword");
		Alert("The passwords are not the same.");
		// Waits for the change button to be back on screen before retyping.
		Until("btnChangePassword [button]");
		Player.Type("input_PasswordRetry", "abc");
		Click("btnChangePassword");
		Alert("Your password has been changed.");

		// On another phone, the old password now fails and the new one works.
		Settings("phone2");
		SignIn("zlatan", "secret1");
		Alert("Could not log in: Wrong user name or password.");
		Player.Type("input_password", "abc");
		Click("btnSignin");
		Alert("You are now logged in as zlatan");
	}

	[Fact]
	public void PersonalizedAccountIsNamedAndSignsInOnAnotherPhone()
	{
		Settings("phone1");
		Personalize("zlatan", "secret1");
		Alert("You are now known as zlatan");
		string named = Settings("phone1");
		// A named account shows its name and the change-password button, but no longer offers
		// personalising.
		Assert.Contains("lblCurrentUserName: zlatan", named);
		Assert.Contains("btnChangePassword", named);
		Assert.DoesNotContain("btnPersonalize", named);

		Settings("phone2");
		// The taken name is refused, but signing in with the owner's password switches phone2 to
		// that account.
		Personalize("zlatan", "other");
		Alert("Cannot change username and password: The user name zlatan is taken.");
		Settings("phone2");
		SignIn("zlatan", "secret1");
		Alert("You are now logged in as zlatan");

		// Connect with Facebook: the account takes the Facebook name; the same Facebook on another phone switches to it.
		string graph = Path.Combine(phones, "graph.json");
		Directory.CreateDirectory(phones);
		// The graph file supplies a fake Facebook user, found through the FACEBOOK_GRAPH
		// environment variable.
		File.WriteAllText(graph, "{\"me\": {\"id\": \"10042\", \"name\": \"Zico Fan\"}, \"friends\": [], \"invitable_friends\": []}");
		Environment.SetEnvironmentVariable("FACEBOOK_GRAPH", graph);
		try {
			Settings("phone3");
			Click("btnPersonalize");
			Until("btnPersonalizeWithFacebook");
			Click("btnPersonalizeWithFacebook");
			Alert("you are now connected with facebook!");
			string screen = Settings("phone3");
			Assert.Contains("lblCurrentUserName: Zico Fan", screen);
			Assert.DoesNotContain("btnPersonalize", screen);

			Settings("phone4");
			Click("btnPersonalize");
			Until("btnPersonalizeWithFacebook");
			Click("btnPersonalizeWithFacebook");
			// phone4 finds the Facebook account already tied to another account, and button2
			// switches the phone to it.
			Until("Facebook account has been used before");
			Click("button2");
			Alert("You are now logged in as Zico Fan");
		} finally {
			// Clears the variable and logs out of Facebook even if the test fails, so later tests
			// do not inherit the fake user.
			Environment.SetEnvironmentVariable("FACEBOOK_GRAPH", null);
			FB.Logout();
		}
	}
}
