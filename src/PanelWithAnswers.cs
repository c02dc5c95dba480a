using System;
using UnityEngine;
using UI;

/// <summary>
/// The panel holding the four answer buttons: slides in with the first question's answers,
/// crossfades the texts for the next ones and slides out at the end of the round.
/// </summary>
public class PanelWithAnswers : MonoBehaviour
{
	public static PanelWithAnswers instance;

	public UIAnimation showAnimation;
	public UIAnimation hideAnimation;

	// AnswerButton.SetAndCrossfadeText fades over 0.42 s.
	const float crossfadeDuration = 0.42f;

	void Awake()
	{
		instance = this;
	}

	public void PrepareToShow()
	{
		showAnimation.PrepareToPlay();
	}

	public void ShowWithAnimation(AnswerButton[] buttons, string[] texts, Action onDone)
	{
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].SetText(texts[i]);
		}
		hideAnimation.EnsureStopped();
		showAnimation.EnsureStopped();
		showAnimation.PlayFromStart(null, onDone);
	}

	public void CrossfadeTexts(AnswerButton[] buttons, string[] texts, Action onDone)
	{
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].SetAndCrossfadeText(texts[i], null);
		}
		WorkerAction.WaitForSeconds(crossfadeDuration, onDone);
	}

	public void HideWithAnimation()
	{
		showAnimation.EnsureStopped();
		hideAnimation.EnsureStopped();
		hideAnimation.PlayFromStart(null, null);
	}
}
