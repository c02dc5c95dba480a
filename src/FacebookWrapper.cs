/*
 * Wraps the Facebook SDK for a Unity scene object. Awake starts FB.Init, and the SetInit callback
 * marks the SDK ready, records the install and asks for a deep link. Login refuses to run until
 * that flag is set, so a call made too early only restarts initialization and returns without
 * invoking either callback. Friend lists come from Graph API queries, parsed with SimpleJSON into
 * FacebookFriend lists sorted by name. Profile pictures are read from a PNG cache under
 * persistentDataPath before being downloaded, and deep links carrying request_ids cause each
 * listed app request to be deleted.
 */
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class FacebookWrapper : MonoBehaviour
{

	/// <summary>
	/// Cached singleton; the getter fills it lazily with FindObjectOfType, so it stays null while
	/// no FacebookWrapper exists in the scene.
	/// </summary>
	static FacebookWrapper _inst;
	JSONNode facebookPermissions;
	public bool scoresFetched = false;

	/// <summary>
	/// Comma-separated scope string passed to FB.Login by the two-argument Login overload; the
	/// first scope depends on whether AndroidHelper reports the Facebook app as installed.
	/// </summary>
	string FacebookLoginPermissions
	{
		get
		{

			if (AndroidHelper.isFacebookAppInstalled())
				return "basic_info,user_friends";


			return "public_info,user_friends";
		}
	}

	public static FacebookWrapper instance
	{
		get
		{
			if (_inst == null)
			{
				if (_inst == null)
				{
					_inst = FindObjectOfType<FacebookWrapper>();
				}
			}
			return _inst;
		}
		// Assigning a new instance destroys the previous component first; Destroy on a component
		// removes only that component, not its GameObject.
		set
		{
			if (_inst != null)
			{
				Destroy(_inst);
			}
			_inst = value;
		}
	}

	#region rewards
	/// <summary>
	/// Reward flags are stored in PlayerPrefs as 1 for true and 0 for false, with 0 also returned
	/// when the key is missing, so they persist across sessions.
	/// </summary>
	public static bool Has_Rewarded_LikedPage
	{
		get
		{
			return PlayerPrefs.GetInt("HasLikedOurPage", 0) == 1;
		}

		set
		{
			PlayerPrefs.SetInt("HasLikedOurPage", value ? 1 : 0);
		}
	}

	public static bool Has_Rewarded_LoggedInToFacebook
	{
		get
		{
			return PlayerPrefs.GetInt("HasLoggedInToFacebook", 0) == 1;
		}

		set
		{
			PlayerPrefs.SetInt("HasLoggedInToFacebook", value ? 1 : 0);
		}
	}

	public static bool Has_Rewarded_GivenPermissions
	{
		get
		{
			return PlayerPrefs.GetInt("HasGivenPermissionsToShare", 0) == 1;
		}

		set
		{
			PlayerPrefs.SetInt("HasGivenPermissionsToShare", value ? 1 : 0);
		}
	}
	#endregion

	/// <summary>
	/// Initialization starts as soon as the component wakes; readiness is signalled later through
	/// SetInit.
	/// </summary>
	void Awake()
	{
		InitFacebook();
	}

	#region public apis
	/// <summary>
	/// Returns null when no file exists for the id; width and height only size the texture before
	/// LoadImage, which resizes it to the stored image.
	/// </summary>
	public Texture2D GetFBPictureFromCache(string fbId, int width, int height)
	{
		string imgPath = Application.persistentDataPath + "/cc_downloaded_fb_picture_" + fbId;

		if (File.Exists(imgPath))
		{
			Texture2D tex = new Texture2D(width, height);
			tex.LoadImage(File.ReadAllBytes(imgPath));
			return tex;
		}
		else
		{
			return null;
		}
	}

	public void SaveFBPictureToCache(string fbId, Texture2D tex)
	{
		// Uses the same path scheme as GetFBPictureFromCache, so a picture saved here is found
		// there by id; an existing file is overwritten.
		string imgPath = Application.persistentDataPath + "/cc_downloaded_fb_picture_" + fbId;
		File.WriteAllBytes(imgPath, tex.EncodeToPNG());

	}

	/// <summary>
	/// Coroutine to run with StartCoroutine; a cache hit sets the texture immediately with no
	/// network request, otherwise the downloaded picture is cached and applied.
	/// </summary>
	public IEnumerator FetchFacebookPicture(UITexture uiTex, string fbId, int width, int height)
	{

		if (string.IsNullOrEmpty(fbId))
		{
			Debug.LogWarning("You supplied empty fbid, so we cannot download his picture");
			yield break;
		}

		Texture2D texture = GetFBPictureFromCache(fbId, 100, 100);
		if (texture != null)
		{
			// We got it from the cache
			uiTex.mainTexture = texture;
		}
		else
		{
			//fetch from internet

			string url = GetPictureUrlForId(fbId, width, height);
			WWW www = new WWW(url);

			// Yielding the WWW suspends the coroutine until the download completes or fails.
			yield return www;

			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogError("Sorry could not download picture of " + fbId);
				yield break;
			}

			// Checked after the download because the target may be gone by then; when it is, the
			// picture is not cached either.
			if (uiTex != null)
			{
				SaveFBPictureToCache(fbId, www.texture);
				uiTex.mainTexture = www.texture;
			}
			else
			{
				Debug.LogError("Someone deleted the UITexture we were supposed to put the picture in?");
			}
		}
	}

	/// <summary>
	/// Builds the Graph picture endpoint for an id; for width 50 and height 60 the query string is
	/// ?width=50&amp;height=60.
	/// </summary>
	public string GetPictureUrlForId(string id, int width, int height)
	{
		return "https://graph.facebook.com/" + id + "/picture?width=" + width + "&height=" + height;
	}

	/// <summary>
	/// Gets a list of friends who already use the app, aka play.
	/// Name, Picture are filled in.
	/// </summary>
	public void GetListOfFriendsPlaying(Action<List<FacebookFriend>> cb, Action onError)
	{
		// Asks only for the picture and name fields and attaches the current access token to the
		// query.
		string q = "/me/friends?fields=picture,name&access_token=" + FB.AccessToken;
		FB.API(q, Facebook.HttpMethod.GET, (result) =>
		{
			if (!string.IsNullOrEmpty(result.Error))
			{
				Debug.LogError("Error fetching the user's friends.");
				if (onError != null)
					onError();
				return;
			}
			JSONNode json = JSON.Parse(result.Text);
			List<FacebookFriend> friends = new List<FacebookFriend>();
			// Each entry of the response's data array becomes one FacebookFriend; only this single
			// response is read.
			foreach (JSONNode friendJson in json["data"].AsArray)
			{
				friends.Add(FacebookFriend.FromJson(friendJson));
			}

			// Sorted alphabetically by name using culture-sensitive string comparison.
			friends.Sort((i1, i2) => { return i1.name.CompareTo(i2.name); });

			if (cb != null)
				cb(friends);
		}, null);
	}

	/// <summary>
	/// Same flow as GetListOfFriendsPlaying but against invitable_friends, with each result flagged
	/// so callers can tell invitable entries from players.
	/// </summary>
	public void GetListOfFriendsInvitable(Action<List<FacebookFriend>> cb, Action onError)
	{
		string q = "/me/invitable_friends?fields=picture,name&access_token=" + FB.AccessToken;
		FB.API(q, Facebook.HttpMethod.GET, (result) =>
		{
			if (!string.IsNullOrEmpty(result.Error))
			{
				Debug.LogError("Error fetching the user's friends.");
				if (onError != null)
					onError();
				return;
			}
			JSONNode json = JSON.Parse(result.Text);
			List<FacebookFriend> friends = new List<FacebookFriend>();
			foreach (JSONNode friendJson in json["data"].AsArray)
			{
				FacebookFriend friend = FacebookFriend.FromJson(friendJson);
				friend.isInvitableFriend = true;
				friends.Add(friend);
			}

			friends.Sort(((i1, i2) => { return i1.name.CompareTo(i2.name); }));

			if (cb != null)
				cb(friends);
		}, null);
	}

	/// <summary>
	/// Convenience overload that wraps one friend in a list and defers to the list version.
	/// </summary>
	public void SendFriendInviteRequest(FacebookFriend friend, Action onClosed)
	{
		List<FacebookFriend> friends = new List<FacebookFriend>();
		friends.Add(friend);
		SendFriendInviteRequest(friends, onClosed);
	}

	public void SendFriendInviteRequest(List<FacebookFriend> friends, Action onClosed)
	{
		// The request dialog takes raw ids, so the friends are reduced to their id strings in list
		// order.
		List<string> ids = new List<string>();
		foreach (FacebookFriend friend in friends)
		{
			ids.Add(friend.id);
		}
		FB.AppRequest("Come play with me",
						 ids.ToArray(),
						  string.Empty,
						  null,
						  null,
						 "Come play with me.",
						 "World Cup Football Challenge",
						 (FBResult result) =>
						 {
							 // The result is only logged, so onClosed runs for every outcome,
							 // including errors; it is not a success signal.
							 Debug.Log(result.Text);

							 if (onClosed != null)
								 onClosed();
						 });
	}

	public void InitFacebook()
	{
		Debug.Log("Facebook init start");
		// The SDK reports completion through SetInit, so readiness is tracked by isInit rather
		// than by this call returning.
		FB.Init(SetInit, OnHideUnity);
		Debug.Log("Facebook init done");

	}

	public bool IsLoggedIn()
	{
		return FB.IsLoggedIn;
	}

	public void Logout()
	{
		Debug.Log("Logout");
		FB.Logout();
	}

	public void Login(Action onIsLoggedIn, Action onFailed)
	{
		Login(FacebookLoginPermissions, onIsLoggedIn, onFailed);
	}

	/// <summary>
	/// If a session already exists, onIsLoggedIn runs at once with no dialog; otherwise FB.Login is
	/// shown with the given scopes.
	/// </summary>
	public void Login(string perms, Action onIsLoggedIn, Action onFailed)
	{
		if (isInit == false)
		{
			Debug.LogError("Not init! Trying to init it again. But this call will not function.");
			InitFacebook();
			return;
		}

		Debug.Log("Login to facebook");

		if (FB.IsLoggedIn)
		{
			if (onIsLoggedIn != null)
				onIsLoggedIn();
			else
				Debug.LogError("Warning callback is null");
		}
		else
		{
			FB.Login(perms, (result) =>
			{
				Debug.Log("Login: " + result.Text);

				// Treated as failure both when the result carries an error and when it arrives
				// without a logged-in session.
				if (!string.IsNullOrEmpty(result.Error) || !FB.IsLoggedIn)
				{
					if (onFailed != null)
						onFailed();
					return;
				}

				Debug.Log("We are logged in: " + FB.IsLoggedIn);
				Debug.Log("So our access token is set: " + !string.IsNullOrEmpty(FB.AccessToken));


				if (onIsLoggedIn != null)
					onIsLoggedIn();
				else
					Debug.LogError("Warning callback is null");

			});
		}
	}

	#endregion

	void SetInit()
	{
		// Login treats the SDK as ready only from here on.
		isInit = true;
		FB.PublishInstall(null);
		GetAndParseDeepLink();
	}
	/// <summary>
	/// Set only by SetInit; Login checks it before doing anything else.
	/// </summary>
	bool isInit;

	/// <summary>
	/// The SDK calls this when it hides or shows the game; timeScale 0 freezes time-scaled updates
	/// until the game is shown again.
	/// </summary>
	void OnHideUnity(bool isGameShown)
	{
		if (isGameShown == false)
		{
			Time.timeScale = 0;
		}
		else
		{
			Time.timeScale = 1;
		}
	}

	#region deeplinks
	void GetAndParseDeepLink()
	{
		// Deep links are requested only outside the editor.
		if (Application.isEditor == false)
		{
			Debug.Log("ParseDeepLink");
			FB.GetDeepLink(this.GetDeepLinkCallback);
		}
		else
		{
			Debug.Log("Skip ParseDeepLink in editor");
		}
	}

	/// <summary>
	/// Returns the URL-decoded value after the first occurrence of parameter=, ending at the next
	/// '#' or '&amp;' or at the end of text, or null if absent. For text a=1&amp;b=x%20y and
	/// parameter b, the value starts after b=, runs to the end and decodes to "x y".
	/// </summary>
	string ParseUrlEncodedParameter(string text, string parameter)
	{
		/*
		 * Premable
		 */
		string param = parameter + "=";
		int argStart = text.IndexOf(param);
		if (argStart == -1)
		{
			return null;
		}

		/*
		 * Parse
		 */
		int argValueStart = argStart + param.Length;
		string subText = text.Substring(argValueStart);
		int end = subText.IndexOfAny(new char[] { '#', '&' });
		if (end == -1)
		{
			end = subText.Length;
		}

		string urlEncodedValue = subText.Substring(0, end);
		return WWW.UnEscapeURL(urlEncodedValue);
	}

	/// <summary>
	/// Errors, empty text and the literal placeholder string are only logged; any other text is
	/// parsed as a link.
	/// </summary>
	private void GetDeepLinkCallback(FBResult response)
	{
		string platformDependentString = "<platform dependent>";

		if (!string.IsNullOrEmpty(response.Error))
		{
			Debug.LogError("GetDeepLinkCallback: " + response.Error);
		}
		else if (string.IsNullOrEmpty(response.Text))
		{
			Debug.Log("GetDeepLinkCallback: null");
		}
		else if (response.Text.Length == 0)
		{
			Debug.Log("GetDeepLinkCallback: Empty");
		}
		else if (response.Text == platformDependentString)
		{
			Debug.Log("GetDeepLinkCallback: " + platformDependentString);
		}
		else
		{
			Debug.Log("GetDeepLinkCallback: received deep link");
			ParseDeepLinkUrl(response.Text);
		}

		Debug.Log("Done with deeplink");
	}
	/// <summary>
	/// Needs access_token, target_url and request_ids, the last read from inside the decoded
	/// target_url; if any one is missing, nothing is deleted.
	/// </summary>
	private void ParseDeepLinkUrl(string deepLinkUrl)
	{
		const string accessTokenParamName = "access_token";
		string accessToken = ParseUrlEncodedParameter(deepLinkUrl, accessTokenParamName);
		if (accessToken == null)
		{
			return;
		}

		/*
		 * The target_url holds the request_ids parameter.
		 */
		const string targetUrlParamName = "target_url";
		string targetUrl = ParseUrlEncodedParameter(deepLinkUrl, targetUrlParamName);
		if (targetUrl == null)
		{
			return;
		}

		/*
		 * Get the request IDs from the target URL.
		 */
		const string requestIdsParamName = "request_ids";
		string requestIds = ParseUrlEncodedParameter(targetUrl, requestIdsParamName);
		if (requestIds == null)
		{
			return;
		}



		/**
		 * If the current user is not the access token user that can deleted the request, we need to
		 * log out.
		 */
		if (accessToken != FB.AccessToken)
		{
			Debug.LogWarning("Reply to app request from another user. Logout current user.");
			FB.Logout();
		}

		/*
		 * Query to delete an application request looks like this:
		 *  https://graph.facebook.com/request_id_1?access_token=access_token
		 */
		string[] requestIdsArray = requestIds.Split(new char[] { ',' });
		Debug.Log("Number of IDs parsed: " + requestIdsArray.Length);

		foreach (string requestId in requestIdsArray)
		{
			string queryPath = "/" + requestId + "?access_token=" + accessToken;
			Debug.Log("Request Delete Query: /" + requestId);

			FB.API(queryPath, Facebook.HttpMethod.DELETE, RequestDeleteCallback, null);
		}
	}

	/// <summary>
	/// Shared by every DELETE issued in ParseDeepLinkUrl; it only logs, so a failed deletion is not
	/// retried.
	/// </summary>
	private void RequestDeleteCallback(FBResult result)
	{
		Debug.Log("RequestDeleteCallback: " + result.Text);

		if (result.Error != null)
		{
			Debug.LogError(result.Error);
		}
	}
	#endregion
}
