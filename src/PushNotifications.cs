/*
 * Connects Unity to an Android Java class that handles push notification registration and
 * notification payloads, through AndroidJavaClass calls. Awake records this component as the
 * static instance and runs InitAndroid, which passes the game object's name and the sender id to
 * Java and then checks for launch extras. Results come back through the public string handlers
 * OnRegistered, OnRegisteredFailed and GotNotificationData. The registration token is cached in
 * PlayerPrefs, so later callers can read it without asking Java again. Any failure during setup
 * leaves pushEnabled false, and the other entry points then do nothing or report an error.
 */
using UnityEngine;
using System;

public class PushNotifications : MonoBehaviour {
	[HideInInspector]
	public bool pushEnabled;
	/// <summary>
	/// Written to the Java class's static SENDER_ID field in InitAndroid.
	/// </summary>
	const string AndroidSenderId = "YOUR_GCM_SENDER_ID";

	AndroidJavaClass gcmClass;
	AndroidJavaObject currentActivity;
	
	/// <summary>
	/// Assigned in Awake. The static entry points reach Java through it, and they fail with the
	/// error callback while it is null.
	/// </summary>
	private static PushNotifications instance = null;
	
	/// <summary>
	/// True until OnRegistered has stored a token, because the backing getter falls back to an
	/// empty string.
	/// </summary>
	public static bool IsPushTokenEmpty
	{
		get { return string.IsNullOrEmpty(PushNotificationToken); }
	}
	
	public static string GetPushNotificationToken()
	{
		return PushNotificationToken;
	}
	
	/// <summary>
	/// Answers at once from the cached token. Otherwise it asks Java, and on error it still calls
	/// deleg with the stored value, which is empty at that point, so callers must handle an empty
	/// string.
	/// </summary>
	public static void GetPushNotificationToken(System.Action<string> deleg)
	{
		// Return the saved push notification token if we have it
		if (!string.IsNullOrEmpty(PushNotificationToken)) {
			deleg(PushNotificationToken);
			return;
		}
		
		AskForRegistrationId((string token) =>
		{
			deleg(token);
		}, (string ErrMsg) => 
		{
			deleg(PushNotificationToken);
		});
	}
	
	/// <summary>
	/// Kept in PlayerPrefs so the token survives restarts.
	/// </summary>
	static string PushNotificationToken
	{
		get
		{
			return PlayerPrefs.GetString("CC_PushNotificationToken", string.Empty);
		}
		set { PlayerPrefs.SetString("CC_PushNotificationToken", value); }
	}
	
	void Awake()
	{
		instance = this;
		
		InitAndroid();
		
		// Adds a logging handler only if nothing subscribed before this Awake, so
		// GotNotificationData always has a delegate to invoke.
		if (StartedFromNotification == null) {
			StartedFromNotification += (json) => {
				Debug.Log("The app was started from push notification, but was not handled. Message: " + json);
			};
		}
	}

	void Start(){
		CheckRemoteNotifications();
	}
	/// <summary>
	/// Only sets the flag. No native setup happens here.
	/// </summary>
	public void InitIphone() {
		pushEnabled = true;
	}

	/// <summary>
	/// Runs on Android only, and only after InitAndroid succeeded. It is called from Start and on
	/// resume.
	/// </summary>
	private void CheckRemoteNotifications() {
		if (Application.platform == RuntimePlatform.Android && pushEnabled) {
			gcmClass.CallStatic("checkForPushNotificationExtras", currentActivity);
		}
	}
	
	public void InitAndroid() {
		Debug.Log("Should do push notifications: " + (Application.platform == RuntimePlatform.Android));
		
		if(Application.platform == RuntimePlatform.Android) {
			
			
			Debug.Log ("Initializing push notifications...");
			
			try {
				
				// Fetches Unity's current activity, which the Java calls take as their argument.
				AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
				gcmClass = new AndroidJavaClass("com.telletor.gcm.MainActivity");

				// The GameObject's own name is handed to Java.
				gcmClass.SetStatic<string>("gameObjectName", name);
				gcmClass.SetStatic<string>("SENDER_ID", AndroidSenderId);

				
				pushEnabled = true;
			
				// We should check for notifications in here
				Debug.Log("PUSHDEBUG: Checking for extras...");
				gcmClass.CallStatic("checkForPushNotificationExtras", currentActivity);
				
				Debug.Log("Push notification initialization done!");
			} catch {
				Debug.Log ("Disabling push notifications");
				pushEnabled = false;
			}
			

		}
	}

	/// <summary>
	/// Apart from the guard, it does nothing.
	/// </summary>
	[Obsolete]
	public static void ClearNotifications() {
		if (instance == null || !instance.pushEnabled) return;
	}

	/// <summary>
	/// Invoked by GotNotificationData with the raw payload string.
	/// </summary>
	public static Action<string> StartedFromNotification;
	/// <summary>
	/// The last payload that was handled, kept so the same data arriving again is skipped.
	/// </summary>
	public static string LastStartedFromNotification;
	public static bool askingForDeviceToken = false;
	public static float askingForDeviceTokenTime = 0;
	
	public static System.Action<string> askingForDeviceTokenCB;
	public static System.Action<string> askingForDeviceTokenError;
	
	private Action<string> success_cb;
	private Action<string> error_cb;

	/// <summary>
	/// Stores the callbacks both statically and on the instance. OnRegistered and
	/// OnRegisteredFailed use the instance copies, so a second call made before Java answers
	/// replaces the first caller's callbacks.
	/// </summary>
	public static void AskForRegistrationId(Action<string> success_cb, Action<string> error_cb) {
		if (instance == null || !instance.pushEnabled) {
			if (error_cb != null) {
				error_cb("No instance or no pushEnabled");
			} else {
				Debug.LogError("Error no error callback set");
			}
			return;
		}
		
		askingForDeviceTokenCB = success_cb;
		askingForDeviceTokenError = error_cb;
		
		instance.success_cb = success_cb;
		instance.error_cb = error_cb;
		instance.gcmClass.CallStatic("AskForPushNotifications", instance.currentActivity);
	}
	
	// Update is called once per frame
	void Update () {

	}
	
	void OnApplicationPause(bool paused) {
		// paused is false on resume, so a notification opened while the app was in the background
		// gets checked here.
		if (!paused && pushEnabled) {
			Debug.Log("PUSHDEBUG: Checking for extras because of application pause...");
			CheckRemoteNotifications();
		}
	}
	
	public void OnRegisteredFailed(string error) {
		if (error_cb != null) error_cb(error);
	}
	
	public void OnRegistered(string reg) {
		// The token is saved before the callback runs, so the callback already sees it through
		// GetPushNotificationToken.
		PushNotificationToken = reg;
		success_cb(reg);
	}
	
	public void GotNotificationData(string data) {
		
		// Don't do anything if we just processed these
		if (LastStartedFromNotification == null || !LastStartedFromNotification.Equals(data)) {
			StartedFromNotification(data);
			LastStartedFromNotification = data;
			Debug.Log("PUSHDEBUG, We got extras: "+data);
		}
		// Notifications are cleared even when the payload was a duplicate.
		instance.gcmClass.CallStatic("clearAllNotifications");
	}
}
