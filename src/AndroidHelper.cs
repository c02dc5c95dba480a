using UnityEngine;

/// <summary>
/// Questions put to the phone through its Java side.
/// </summary>
public static class AndroidHelper
{
	/// <summary>
	/// True when the package manager knows the Facebook app; any failed Java call counts as not
	/// installed.
	/// </summary>
	public static bool isFacebookAppInstalled()
	{
		try
		{
			AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject packageManager = activity.Call<AndroidJavaObject>("getPackageManager");
			packageManager.Call<AndroidJavaObject>("getPackageInfo", "com.facebook.katana", 0);
			return true;
		}
		catch (AndroidJavaException)
		{
			return false;
		}
	}
}
