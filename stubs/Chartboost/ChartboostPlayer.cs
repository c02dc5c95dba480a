// Stand-in for the game's Chartboost ad player (ChartboostPlayer); written from the game's callers: no ads.
using System;

public class ChartboostPlayer
{
	public static readonly ChartboostPlayer instance = new ChartboostPlayer();

	/// <summary>Shows no ad and calls back at once.</summary>
	public void ShowInterstitial(Action onClosed)
	{
		UnityEngine.Debug.Log("Chartboost: no interstitial on this phone");
		if (onClosed != null)
			onClosed();
	}
}
