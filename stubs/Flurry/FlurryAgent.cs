// Stand-in for the Flurry analytics plug-in (FlurryAgent); written from the game's callers: one log line a call.
public class FlurryAgent
{
	public static readonly FlurryAgent Instance = new FlurryAgent();

	public void onStartSession(string apiKey)
	{
		UnityEngine.Debug.Log("Flurry: session started");
	}

	public void onEndSession()
	{
		UnityEngine.Debug.Log("Flurry: session ended");
	}

	public void logEvent(string eventId)
	{
		UnityEngine.Debug.Log("Flurry: event " + eventId);
	}
}
