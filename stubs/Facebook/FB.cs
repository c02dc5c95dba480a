// Stand-in for the Facebook SDK (FB, FBResult, Facebook.HttpMethod): this phone's Facebook data is the JSON file named by FACEBOOK_GRAPH.
using System;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;

namespace Facebook
{
	public enum HttpMethod
	{
		GET,
		POST,
		DELETE
	}
}

public delegate void FacebookDelegate(FBResult result);
public delegate void InitDelegate();
public delegate void HideUnityDelegate(bool isGameShown);

public class FBResult
{
	public string Text { get; private set; }
	/// <summary>Null on success.</summary>
	public string Error { get; private set; }

	internal FBResult(string text, string error)
	{
		Text = text;
		Error = error;
	}
}

/// <summary>
/// File: {"me": {"id", "name"}, "friends": [...], "invitable_friends": [...], "deep_link": "...", "requests": ["id", ...]}.
/// App requests live in memory for this run; ids the file lists under "requests" count as sent before, so
/// a deep link from an earlier run can delete them (each once a run).
/// </summary>
public static class FB
{
	static readonly HashSet<string> sentRequests = new HashSet<string>();
	static readonly HashSet<string> deletedFileRequests = new HashSet<string>();
	static long lastRequestId = 100000000000000;

	public static bool IsLoggedIn { get; private set; }
	public static string AccessToken { get; private set; } = string.Empty;

	static JSONNode Graph()
	{
		string path = Environment.GetEnvironmentVariable("FACEBOOK_GRAPH");
		return string.IsNullOrEmpty(path) || !File.Exists(path) ? null : JSON.Parse(File.ReadAllText(path));
	}

	static void Answer(FacebookDelegate callback, string text, string error = null)
	{
		if (callback != null)
			callback(new FBResult(error == null ? text : string.Empty, error));
	}

	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
	{
		if (onInitComplete != null)
			onInitComplete();
	}

	public static void Login(string scope, FacebookDelegate callback)
	{
		JSONNode graph = Graph();
		if (graph == null || graph["me"]["id"] == null)
		{
			Answer(callback, null, "No Facebook account on this phone");
			return;
		}
		string userId = graph["me"]["id"];
		AccessToken = "standin|" + userId + "|" + graph["me"]["name"].Value;
		IsLoggedIn = true;
		JSONClass answer = new JSONClass();
		answer["user_id"] = userId;
		answer["access_token"] = AccessToken;
		Answer(callback, answer.ToString());
	}

	public static void Logout()
	{
		IsLoggedIn = false;
		AccessToken = string.Empty;
	}

	/// <summary>GET /me/friends and /me/invitable_friends (once logged in), DELETE /REQUEST_ID; the query string is ignored.</summary>
	public static void API(string query, Facebook.HttpMethod method, FacebookDelegate callback, Dictionary<string, string> formData = null)
	{
		string path = query.Split('?')[0];
		JSONNode graph = Graph();
		if (method == Facebook.HttpMethod.GET && (path == "/me/friends" || path == "/me/invitable_friends"))
		{
			if (!IsLoggedIn || graph == null)
			{
				Answer(callback, null, "An active access token must be used");
				return;
			}
			JSONClass answer = new JSONClass();
			answer["data"] = graph[path.Substring(4)].AsArray;
			Answer(callback, answer.ToString());
		}
		else if (method == Facebook.HttpMethod.DELETE && path.Length > 1)
		{
			string id = path.Substring(1);
			bool inFile = false;
			if (graph != null)
				foreach (JSONNode r in graph["requests"].AsArray)
					inFile |= r.Value == id;
			if (sentRequests.Remove(id) || (inFile && deletedFileRequests.Add(id)))
				Answer(callback, "{\"success\":true}");
			else
				Answer(callback, null, "Unknown request " + id);
		}
		else
			Answer(callback, null, "Unsupported call " + method + " " + path);
	}

	/// <summary>Records one request for the ids given and answers {"request": ID, "to": [...]}.</summary>
	public static void AppRequest(string message, string[] to, string filters, string[] excludeIds, int? maxRecipients, string data, string title, FacebookDelegate callback)
	{
		if (!IsLoggedIn || to == null || to.Length == 0)
		{
			Answer(callback, null, IsLoggedIn ? "No recipients" : "Not logged in");
			return;
		}
		string id = (++lastRequestId).ToString();
		sentRequests.Add(id);
		JSONClass answer = new JSONClass();
		answer["request"] = id;
		answer["to"] = new JSONArray();
		foreach (string friend in to)
			answer["to"].Add(friend);
		Answer(callback, answer.ToString());
	}

	public static void GetDeepLink(FacebookDelegate callback)
	{
		JSONNode graph = Graph();
		Answer(callback, graph == null ? string.Empty : graph["deep_link"].Value ?? string.Empty);
	}

	public static void PublishInstall(FacebookDelegate callback)
	{
	}
}
