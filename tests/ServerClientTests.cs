using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SimpleJSON;
using TelleTor.GameServer;
using TelleTor.GameServer.Models;
using TelleTor.GameServer.Models.Feed;
using UnityEngine;
using Xunit;
using Image = TelleTor.GameServer.Models.Image;

/// <summary>GameServerAPI's calls that the screens do not make, run on the start's scene against the server stand-in.</summary>
public class ServerClientTests : GameTest
{
	// Starts the phone and waits for its account; returns its user id.
	int Phone(string phone)
	{
		// Reusing a phone name goes back to that phone's folder, and the later calls rely on it
		// returning to the same account.
		NewPhone(phone);
		return GameServerAPI.myUserId;
	}

	// Runs a call to its answer: the result, or the error.
	static Error Run<T>(Action<DefaultInputAction<T>, DefaultError> call, out T result)
	{
		bool done = false;
		T answer = default(T);
		Error error = null;
		// Either callback ends the wait. Only the error callback sets `error`, so a null result
		// means success.
		call(r => { answer = r; done = true; }, e => { error = e; done = true; });
		// The game is stepped until an answer arrives or 10 s pass.
		Assert.True(Player.RunUntil(() => done, 10f), "no answer");
		result = answer;
		return error;
	}

	static T Ok<T>(Action<DefaultInputAction<T>, DefaultError> call)
	{
		T result;
		Error error = Run(call, out result);
		Assert.True(error == null, error == null ? null : error.errorCode + ": " + error.message);
		return result;
	}

	/// <summary>
	/// The adapter turns a no-value success into `true`, so the generic helpers serve both callback
	/// shapes.
	/// </summary>
	static void Ok(Action<DefaultAction, DefaultError> call)
	{
		Ok<bool>((s, e) => call(() => s(true), e));
	}

	static ErrorCodes Fails(Action<DefaultAction, DefaultError> call)
	{
		bool ignored;
		Error error = Run<bool>((s, e) => call(() => s(true), e), out ignored);
		Assert.NotNull(error);
		return error.errorCode;
	}

	static WWW Fetch(string url)
	{
		WWW web = new WWW(url);
		// The download is stepped until the request is done, for up to 10 s.
		Assert.True(Player.RunUntil(() => web.isDone, 10f));
		return web;
	}

	[Fact]
	public void ImagesUploadListVoteReportAndStats()
	{
		int owner = Phone("owner");
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");	// a phone that writes 42.5 as 42,5
		Image image;
		// The culture is restored in the finally block, so a failed upload cannot leave the comma
		// culture set for later tests.
		try { image = Ok<Image>((s, e) => GameServerAPI.DoUploadImage(new Texture2D(3, 2), 42.5f, "goal", s, e)); }
		finally { CultureInfo.CurrentCulture = culture; }
		// 42.5 comes back as 42.5 even though it was sent from a comma culture.
		Assert.Equal(new object[] { owner, "goal", 42.5f, ImageState.Approved }, new object[] { image.OwnerId, image.ImageData, image.Value, image.State });
		Assert.Equal(3, Fetch(image.FileUrl).texture.width);
		Assert.Empty(Ok<List<Image>>((s, e) => GameServerAPI.DoGetImagesList(5, true, s, e)));
		// Asking for 11 images fails with an unspecified error, while 5 succeeds.
		Assert.Equal(ErrorCodes.UNITY_UNSPECIFIEDERROR, Fails((s, e) => GameServerAPI.DoGetImagesList(11, true, l => s(), e)));

		int voter = Phone("voter");
		Assert.Equal(image.Id, Ok<List<Image>>((s, e) => GameServerAPI.DoGetImagesList(5, false, s, e)).Single().Id);
		// A vote of 40 on a value of 42.5 is a difference of 2.5, which the voter's stats show as
		// one vote summing 2.5.
		Ok((s, e) => GameServerAPI.DoVoteImage(image.Id, 40f, s, e));
		// An image the voter has voted on is no longer offered to that voter.
		Assert.Empty(Ok<List<Image>>((s, e) => GameServerAPI.DoGetImagesList(5, false, s, e)));
		ProfileVotingStats stats = Ok<ProfileVotingStats>((s, e) => GameServerAPI.DoMyVotingStats(s, e));
		Assert.Equal(new object[] { voter, 1, 2.5f }, new object[] { stats.UserId, stats.CountOfValueDifference, stats.SumOfValueDifference });
		Assert.Equal(ErrorCodes.UNITY_UNSPECIFIEDERROR, Fails((s, e) => GameServerAPI.DoVoteImage("", 1f, s, e)));
		Ok((s, e) => GameServerAPI.DoReportImage(image.Id, "not football", s, e));
		Assert.Empty(Ok<List<Image>>((s, e) => GameServerAPI.DoGetImagesList(5, true, s, e)));

		Phone("owner");
		// Back on the owner's phone, the owner sees the single vote of 40 counted once.
		ImageVote votes = Ok<List<ImageVote>>((s, e) => GameServerAPI.DoMyProfileVotes(s, e)).Single();
		Assert.Equal(image.Id, votes.ImageId);
		Assert.Equal(new Dictionary<float, int> { [40f] = 1 }, votes.votes);
	}

	[Fact]
	public void ProfileImageUploadListAddressAndRemove()
	{
		int me = Phone("phone1");
		// A null texture is refused with an unspecified error.
		Assert.Equal(ErrorCodes.UNITY_UNSPECIFIEDERROR, Fails((s, e) => GameServerAPI.DoImageProfileUpload(null, s, e)));
		Ok((s, e) => GameServerAPI.DoImageProfileUpload(new Texture2D(5, 4), s, e));
		Image image = Ok<List<Image>>((s, e) => GameServerAPI.DoGetProfileImagesList(s, e)).Single();
		Assert.Equal(me, image.OwnerId);
		Texture2D picture = Fetch(GameServerAPI.GetMyProfileImageUrl()).texture;
		Assert.Equal(new[] { 5, 4 }, new[] { picture.width, picture.height });
		Assert.Equal(picture.width, Fetch(GameServerAPI.GetProfileImageFromUserId(me)).texture.width);

		Assert.Equal(ErrorCodes.UNITY_UNSPECIFIEDERROR, Fails((s, e) => GameServerAPI.DoRemoveProfileImage("", s, e)));
		Ok((s, e) => GameServerAPI.DoRemoveProfileImage(image.Id, s, e));
		Assert.Empty(Ok<List<Image>>((s, e) => GameServerAPI.DoGetProfileImagesList(s, e)));
		// Once the image is removed, the owner's picture address must fail to download.
		Assert.NotNull(Fetch(GameServerAPI.GetMyProfileImageUrl()).error);
	}

	[Fact]
	public void FeedPostLikeAndComment()
	{
		int author = Phone("author");
		// Posting returns 10 points, and the account's points become 10.
		Assert.Equal(10, Ok<int>((s, e) => GameServerAPI.DoPostNew(new Texture2D(2, 2), "What a goal!", s, e)));
		Assert.Equal(10, GameServerAPI.myUserPoints);

		int fan = Phone("fan");
		Post post = Ok<List<Post>>((s, e) => GameServerAPI.DoFeedList(10, 0, s, e)).Single();
		Assert.Equal(new object[] { author, "What a goal!", 0 }, new object[] { post.UserId, post.Text, post.Likes });
		// Liking toggles: true adds a like, false takes it back, and true adds it again, leaving
		// one like.
		Assert.True(Ok<bool>((s, e) => GameServerAPI.DoPostLike(post.Id, s, e)));
		Assert.False(Ok<bool>((s, e) => GameServerAPI.DoPostLike(post.Id, s, e)));
		Assert.True(Ok<bool>((s, e) => GameServerAPI.DoPostLike(post.Id, s, e)));
		PostComment comment = Ok<PostComment>((s, e) => GameServerAPI.DoPostComment(post.Id, "Top bins", s, e));
		Assert.Equal(new object[] { post.Id, fan, GameServerAPI.myUserDisplayName, "Top bins" },
			new object[] { comment.PostId, comment.UserId, comment.DisplayName, comment.Text });

		post = Ok<List<Post>>((s, e) => GameServerAPI.DoFeedList(10, 0, s, e)).Single();
		Assert.Equal(1, post.Likes);
		Assert.Equal(comment.Id, post.Comments.Single().Id);
		// With the second argument at 1, the single post is skipped and the page is empty.
		Assert.Empty(Ok<List<Post>>((s, e) => GameServerAPI.DoFeedList(10, 1, s, e)));
	}

	[Fact]
	public void MicroRewardsAreClaimedUpToTheirClaimTimes()
	{
		Phone("phone1");
		// The config arrives after login, so the test waits until the reward appears.
		Assert.True(Player.RunUntil(() => GameServerAPI.config.GetMicroReward("ShareResult") != null));
		Reward share = GameServerAPI.config.GetMicroReward("ShareResult");
		// Three claims of 5 points each give the 15 points checked below. A fourth claim is
		// refused, and CanClaim turns false.
		Assert.Equal(new[] { 3, 5 }, new[] { share.ClaimTimes, share.ClaimValue });
		for (int i = 0; i < 3; i++)
			Assert.True(Ok<bool>((s, e) => GameServerAPI.DoClaimMicroReward(share, s, e)));
		Assert.False(share.CanClaim);
		Assert.Equal(15, GameServerAPI.myUserPoints);
		Assert.False(Ok<bool>((s, e) => GameServerAPI.DoClaimMicroReward(share, s, e)));

		// A reloaded config says CanClaim again; the server still refuses.
		Ok((s, e) => GameServerAPI.config.DoGetConfigFile(s, e));
		share = GameServerAPI.config.GetMicroReward("ShareResult");
		Assert.False(Ok<bool>((s, e) => GameServerAPI.DoClaimMicroReward(share, s, e)));
		Assert.False(share.CanClaim);
		Assert.Equal(15, GameServerAPI.myUserPoints);
	}

	[Fact]
	public void ExtrasDisplayNameAndBasicAccount()
	{
		Phone("phone1");
		Assert.Equal(ErrorCodes.USER_NOTALLOWEDACTION, Fails((s, e) => GameServerAPI.DoUserChangeDisplayName("Pelé", s, e)));
		Assert.Equal(ErrorCodes.UNITY_UNSPECIFIEDERROR, Fails((s, e) => GameServerAPI.DoUserChangeDisplayName("", s, e)));
		Assert.Equal(0, Ok<JSONNode>((s, e) => GameServerAPI.DoGetExtras(s, e)).Count);
		Ok((s, e) => GameServerAPI.DoPostExtras("{\"coins\": 5, \"team\": \"Santos\"}", s, e));
		JSONNode extras = Ok<JSONNode>((s, e) => GameServerAPI.DoGetExtras(s, e));
		Assert.Equal(new object[] { 5, "Santos" }, new object[] { extras["coins"].AsInt, extras["team"].Value });

		// Creating a basic user switches the session to a new account: a new id, its own name, and
		// no extras yet.
		Ok((s, e) => GameServerAPI.DoBasicCreateUser("pele", "pw10", s, e));
		int pele = GameServerAPI.myUserId;
		Assert.Equal("pele", GameServerAPI.myUserDisplayName);
		Assert.False(GameServerAPI.myUserIsAutoGenerated);
		Assert.Equal(0, Ok<JSONNode>((s, e) => GameServerAPI.DoGetExtras(s, e)).Count);
		Ok((s, e) => GameServerAPI.DoUserChangeUsernameAndPassword("pele", "pw10", s, e));
		Ok((s, e) => GameServerAPI.DoUserChangeDisplayName("Pelé", s, e));
		Assert.Equal("Pelé", GameServerAPI.myUserDisplayName);
		// The same user name cannot be created twice.
		Assert.Equal(ErrorCodes.USER_NOTALLOWEDACTION, Fails((s, e) => GameServerAPI.DoBasicCreateUser("pele", "x", s, e)));

		Phone("phone2");
		// A second phone logging in with the name and password reaches the same id and the changed
		// display name.
		Ok((s, e) => GameServerAPI.DoBasicLogin("pele", "pw10", s, e));
		Assert.Equal(new object[] { pele, "Pelé" }, new object[] { GameServerAPI.myUserId, GameServerAPI.myUserDisplayName });
	}

	[Fact]
	public void CachedSendTurnReplaysToTheServer()
	{
		// The rival's phone is started first, so a random opponent exists when phone1 asks for
		// one.
		Phone("rival");
		int me = Phone("phone1");
		User rival = Ok<User>((s, e) => GameServerAPI.DoGetRandomOpponent(s, e));
		Challenge challenge = Ok<Challenge>((s, e) => GameServerAPI.DoNewChallenge(rival.UserName, 6, "{}", s, e));
		// Fetching all challenges fills the static fetched list that the wait below reads.
		Ok<List<Challenge>>((s, e) => GameServerAPI.DoGetAllChallenges(s, e));

		string turn = new GameTurnAnswerCollection { new GameTurnAnswers { roundIndex = 0, answer = "1954", rightAnswer = true } }.ToJSONString();
		// The cache object goes through JSON and back before it fires, as a stored action would
		// be.
		ActionCacheObject.FromJson(new ActionCacheObject(WebFunction.DoSendTurnData, challenge.ChallengeId, turn).ToJson()).FireCacheObject();
		// The replayed send must show up as one turn on the fetched copy of this challenge within
		// 10 s.
		Assert.True(Player.RunUntil(() => Challenge.currentFetchedChallenges.Single(c => c.ChallengeId == challenge.ChallengeId).Turns.Count == 1, 10f));

		ChallengeTurn sent = Ok<List<Challenge>>((s, e) => GameServerAPI.DoGetAllChallenges(s, e)).Single().Turns.Single();
		// The server stored the turn as phone1's first turn, with the exact turn text.
		Assert.Equal(new object[] { me, 1, turn }, new object[] { sent.UserId, sent.TurnNumber, sent.TurnData });
	}
}
