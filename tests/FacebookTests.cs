/*
 * Runs the game through its Facebook flows, with the phone's Facebook account read from a
 * graph.json that Graph writes and points the FACEBOOK_GRAPH environment variable at. The cases
 * then check the screen text, the error log and the server's answers. FacebookTests begins each
 * case with Home, a new phone, and moves on with Next, which clicks, waits for a text and then
 * plays one more second. Both classes clear the variable and log out of FB in Dispose, because the
 * variable is process-wide and FB is static, so no account set here reaches the next case.
 * FacebookWrapperTests starts the wrapper on its own and uses Delete to learn which app requests a
 * deep link removed.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TelleTor.GameServer;
using UnityEngine;
using Xunit;

/// <summary>The Facebook parts, with this phone's Facebook account in a graph file.</summary>
public class FacebookTests : GameTest
{
	const string Alice = "{\"id\": \"1001\", \"name\": \"Alice Anders\"}";
	const string Bob = "{\"id\": \"1002\", \"name\": \"Bob Berg\"}";

	/// <summary>Gives the phones this Facebook account: {"me": me, rest}.</summary>
	internal static void Graph(string directory, string me, string rest = "\"friends\": []")
	{
		// Graph is also called with a new temp folder that does not exist yet, so the folder is
		// made first.
		Directory.CreateDirectory(directory);
		string path = Path.Combine(directory, "graph.json");
		// rest is pasted in as more members of the same JSON object, so it must be a member list
		// without outer braces, like the default.
		File.WriteAllText(path, "{\"me\": " + me + ", " + rest + "}");
		Environment.SetEnvironmentVariable("FACEBOOK_GRAPH", path);
	}

	void Home()
	{
		NewPhone();
		Player.Wait(1);
	}

	void Next(string button, string shows)
	{
		Click(button);
		Until(shows);
		Player.Wait(1);
	}

	public override void Dispose()
	{
		Environment.SetEnvironmentVariable("FACEBOOK_GRAPH", null);
		FB.Logout();
		base.Dispose();
	}

	[Fact]
	public void FacebookFriendWhoPlaysIsChallengedThenTheChallengeReopens()
	{
		// Bob gets a server account through a Facebook login with the token "standin|1002|Bob
		// Berg", so the friend listed below with id 1002 is a player on the server.
		string bob = Call("Auth/FacebookLogin", "Facebook_AccessToken", "standin|1002|Bob Berg").GetProperty("SessionToken").GetString();
		// The friend's picture URL names none.png at Address, and the cache check further down
		// expects no picture for id 1002 after the list has loaded.
		Graph(phones, Alice, "\"friends\": [{\"id\": \"1002\", \"name\": \"Bob Berg\", \"picture\": {\"data\": {\"url\": \"" + Address + "/none.png\"}}}]");
		Home();
		Next("newgameButton", "btnFacebookOpponent");
		Click("btnFacebookOpponent");
		Until("lblConnect");
		string list = Until("Friends who are playing");
		Assert.Contains("name: Bob Berg", list);
		Assert.Contains("lblInvite", list);
		Player.Wait(1);
		Assert.Null(FacebookWrapper.instance.GetFBPictureFromCache("1002", 100, 100));	// its picture could not be had
		// A click on Bob's row starts a challenge with him.
		Next("FacebookFriend(Clone)", "player2Name: Bob Berg");

		// Going home and choosing Bob a second time must open the same challenge, so Bob's session
		// is expected to hold exactly one.
		Next("homeButton", "newgameButton");
		Next("newgameButton", "btnFacebookOpponent");
		Next("btnFacebookOpponent", "name: Bob Berg");
		Click("FacebookFriend(Clone)");
		Until("player2Name: Bob Berg");
		Assert.DoesNotContain("Could not start game", Player.Screen());
		Assert.Equal(1, Call("Challenge/All", "session_token", bob).GetProperty("Challenges").GetArrayLength());
	}

	[Fact]
	public void TypingFiltersInvitableFriendsAndAClickInvitesOne()
	{
		string[] names = { "Aaron", "Anna One", "Anna Two", "Annabel", "Annika", "Bea", "Hanna", "Joanna", "Marianne", "Zed" };
		// The ten names get ids t0 to t9 by their place in the array, so Zed is t9.
		Graph(phones, Alice, "\"friends\": [], \"invitable_friends\": [" + string.Join(", ", names.Select((n, i) => "{\"id\": \"t" + i + "\", \"name\": \"" + n + "\"}")) + "]");
		Home();
		Next("newgameButton", "btnFacebookOpponent");
		Next("btnFacebookOpponent", "lblInvite");
		Next("FriendSearch(Clone)", "searchInput");

		// The search is typed in capitals, yet Joanna is expected among the rows, so matching does
		// not depend on case.
		Player.Type("searchInput", "ANN");
		Player.Step();	// the rows it replaces go at the end of the frame
		string screen = Until("Joanna");
		Assert.Equal(6, Regex.Matches(screen, "name: ").Count);
		Assert.DoesNotContain("Aaron", screen);
		Assert.DoesNotContain("Marianne", screen);

		Player.Type("searchInput", "zed");
		Assert.True(Player.RunUntil(() => Regex.Matches(Player.Screen(), "name: ").Count == 1), Player.Screen());
		// The invite shows only as a log line, and Debug writes to Console.Error, so standard
		// error is swapped for a StringWriter. The finally block puts it back even if the click
		// throws.
		TextWriter console = Console.Error;
		StringWriter log = new StringWriter();
		Console.SetError(log);
		try {
			Click("FacebookFriend(Clone)");
			Player.Step();
		} finally {
			Console.SetError(console);
		}
		// The logged request must carry a numeric request id and be addressed only to t9, which is
		// Zed's id.
		Assert.Matches("\"request\" ?: ?\"\\d+\".*\"to\" ?: ?\\[ ?\"t9\" ?\\]", log.ToString());
	}

	[Fact]
	public void SignInAsAnotherUserByPasswordAndWithFacebook()
	{
		Call("Auth/BasicCreateUser", "Username", "carla", "Password", "pw");
		Graph(phones, Bob);
		Home();
		Next("settingsButton", "btnLoginAsAnotherUser");
		Next("btnLoginAsAnotherUser", "btnSignin");
		Next("btnSignin", "Please input both username and password!");
		Click("button");
		Player.Type("input_username", "carla");
		Player.Type("input_password", "wrong");
		Next("btnSignin", "Could not log in: Wrong user name or password.");
		Click("button");
		Player.Type("input_password", "pw");
		Next("btnSignin", "You are now logged in as carla");
		Next("button", "newgameButton");
		Next("settingsButton", "lblCurrentUserName: carla");
		// carla is a password account, so the settings offer a password change but no Facebook
		// personalising.
		Assert.Contains("btnChangePassword", Player.Screen());
		Assert.DoesNotContain("btnPersonalize", Player.Screen());

		// Signing in with Facebook replaces carla with the graph file's account, Bob with id 1002.
		Next("btnLoginAsAnotherUser", "btnSigninWithFacebook");
		Click("btnSigninWithFacebook");
		Until("You are now logged in as Bob Berg");
		// The server knows the stand-in's token: the account of Facebook id 1002 is the one signed in.
		Assert.Equal(GameServerAPI.myUserId, Call("Auth/FacebookLogin", "Facebook_AccessToken", "standin|1002|B").GetProperty("UserId").GetInt32());
	}

	[Fact]
	public void WithoutFacebookTheButtonsEndInCouldNotConnect()
	{
		// No Graph call is made here, so FACEBOOK_GRAPH stays unset and each Facebook button below
		// must end in an error.
		Home();
		Next("newgameButton", "btnFacebookOpponent");
		Click("btnFacebookOpponent");
		Until("lblConnect");
		Until(ErrMsg.CouldNotConnectToFacebook);
		Click("homeButton");
		Until("welcomeText");
		Next("button", "newgameButton");

		Next("settingsButton", "btnPersonalize");
		Next("btnPersonalize", "btnPersonalizeWithFacebook");
		Next("btnPersonalizeWithFacebook", ErrMsg.CouldNotConnectToFacebook);
		Next("button", "newgameButton");

		Next("settingsButton", "btnLoginAsAnotherUser");
		Next("btnLoginAsAnotherUser", "btnSigninWithFacebook");
		Next("btnSigninWithFacebook", "Could not log in to Facebook.");
		Assert.False(FB.IsLoggedIn);
	}

	[Fact]
	public void DeepLinkRequestsAreDeletedAtTheStart()
	{
		// The link's target_url decodes to ".../game/?request_ids=5101%2C5102&ref=notif", so its
		// request ids are 5101 and 5102. 5103 is among the account's requests but not in the link,
		// so it must survive the start.
		Graph(phones, Alice, "\"deep_link\": \"fbconnect://success?access_token=standin%7C1001%7CAlice&target_url=https%3A%2F%2Fapps.facebook.com%2Fgame%2F%3Frequest_ids%3D5101%252C5102%26ref%3Dnotif\", \"requests\": [\"5101\", \"5102\", \"5103\"]");
		Home();
		Assert.Equal(new[] { "gone", "gone", "there" }, new[] { "5101", "5102", "5103" }.Select(FacebookWrapperTests.Delete));
	}
}

public class FacebookWrapperTests : IDisposable
{
	/// <summary>
	/// A new folder for each case, removed with all its contents in Dispose.
	/// </summary>
	readonly string folder = Path.Combine(Path.GetTempPath(), "fb-test-" + Guid.NewGuid().ToString("N"));

	/// <summary>Deletes an app request: "gone" when it was deleted before, else "there".</summary>
	public static string Delete(string id)
	{
		string answer = null;
		// The answer is read as soon as FB.API returns, so it stays null unless the callback runs
		// during the call. An error on delete is taken to mean that the request was deleted
		// before.
		FB.API("/" + id, Facebook.HttpMethod.DELETE, r => answer = r.Error == null ? "there" : "gone");
		return answer;
	}

	// The ids are unique to each case: the Facebook stand-in forgets a deleted request only when the process ends.
	[Theory]
	[InlineData("fbconnect://success?access_token=other&target_url=https%3A%2F%2Fapps.facebook.com%2Fg%2F%3Frequest_ids%3D701%252C702%26ref%3Dnotif#_=_", "701 702 703", "gone gone there")]
	[InlineData("fbconnect://success?access_token=other&target_url=https%3A%2F%2Fapps.facebook.com%2Fg%2F%3Fref%3Dnotif&request_ids=711", "711", "there")]
	[InlineData("fbconnect://success?target_url=https%3A%2F%2Fapps.facebook.com%2Fg%2F%3Frequest_ids%3D721", "721", "there")]
	[InlineData("", "731", "there")]
	public void DeepLinkDeletesTheRequestIdsInItsTargetUrl(string link, string requests, string after)
	{
		// In the first case, 701 and 702 sit inside target_url and 703 does not. In the second
		// case, request_ids=711 is on the outer link rather than in target_url, so 711 stays.
		string[] ids = requests.Split(' ');
		FacebookTests.Graph(folder, "{\"id\": \"9\", \"name\": \"N\"}", "\"deep_link\": \"" + link + "\", \"requests\": [\"" + string.Join("\", \"", ids) + "\"]");
		// Signing in before the wrapper starts lets the last check see whether the link signed
		// this user out.
		FB.Login("", null);
		// The wrapper's start must have handled the deep link by the time it returns, because the
		// deletions are checked right after.
		new GameObject("fb").AddComponent<FacebookWrapper>().InitFacebook();
		Assert.Equal(after, string.Join(" ", ids.Select(Delete)));
		// Another user's link logs this one out, but only once it names requests.
		Assert.Equal(!after.Contains("gone"), FB.IsLoggedIn);
	}

	public void Dispose()
	{
		Environment.SetEnvironmentVariable("FACEBOOK_GRAPH", null);
		FB.Logout();
		// Removes this case's graph folder together with its contents.
		Directory.Delete(folder, true);
	}
}
