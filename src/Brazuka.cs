using System;
using UnityEngine;
using UI;

/// <summary>
/// The ball on the game screen: it arrives when the screen opens, spins between questions and
/// leaves at the end of the round. Each play calls back when its animation is done.
/// </summary>
public class Brazuka : MonoBehaviour
{
	public static Brazuka instance;

	public UIAnimation brazukaArrivesAnimation;
	public UIAnimation spinAnimation;
	public UIAnimation hideAnimation;

	void Awake()
	{
		instance = this;
	}

	public void SetGameScreenActive(Action onArrived)
	{
		Play(brazukaArrivesAnimation, onArrived);
	}

	public void PlaySpinAnimation(Action onDone)
	{
		Play(spinAnimation, onDone);
	}

	public void PlayHideAnimation(Action onDone)
	{
		Play(hideAnimation, onDone);
	}

	// A replay first ends the running one, so its callback still runs once.
	static void Play(UIAnimation anim, Action onDone)
	{
		anim.EnsureStopped();
		anim.PlayFromStart(null, onDone);
	}
}
