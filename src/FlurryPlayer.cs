/*
 * Starts a Flurry analytics session in Awake using ANDROID_API_KEY, ends it when the app pauses,
 * and forwards event names to Flurry. Each of these steps runs on Android only. On other platforms
 * only the Awake log line happens.
 */
using UnityEngine;


public class FlurryPlayer : MonoBehaviour
{
	public string ANDROID_API_KEY = "YOUR_FLURRY_ANDROID_API_KEY";
	public string IPHONE_API_KEY = "YOUR_FLURRY_IPHONE_API_KEY";

	void Awake()
	{
		Debug.Log ("Initializing flurry");

		if (Application.platform == RuntimePlatform.Android)
		{
			FlurryAgent.Instance.onStartSession(ANDROID_API_KEY);
		}
	}

	void OnApplicationPause (bool paused)
	{
		if (paused)
		{
			if (Application.platform == RuntimePlatform.Android)
			{
				FlurryAgent.Instance.onEndSession ();
			}
			else if (Application.platform == RuntimePlatform.Android)
			{
				FlurryAgent.Instance.onStartSession(ANDROID_API_KEY);
			}
		}
	}
	
	/// <summary>
	/// Static, so callers can log events without a reference to this component.
	/// </summary>
	public static void TrackEvent(string str)
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			FlurryAgent.Instance.logEvent(str);
		}
	}
}
