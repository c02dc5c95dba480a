/*
 * Modal alert panel with a caption, a message and one or two buttons. The static Show helpers pass
 * the text and callbacks to UIController.instance. The Activate methods fill the labels and play
 * the "Show" animation together with a background fade-in. A button click starts the fade-out and
 * the "Hide" animation. When Hide finishes, the click invokes onDismiss or
 * OnButton2ClickedDelegate and destroys the alert's GameObject, so each instance is shown once.
 */
using System;
using UnityEngine;
using UI;
using UI.Controllers;

public class GenericAlert : AlertBase
{
	public Action onDismiss;
	public UILabel buttonLabel;
	public UILabel labelForCaption;
	public UILabel labelForMessage;
	public UILabel labelForMessage2;
	public UIWidget modalBackground;
	public UIWidget devider;
	public UIAnimationControl animations;
	/// <summary>
	/// True from the start of a Show or Hide animation until that animation's completion callback
	/// runs.
	/// </summary>
	private bool animating = false;
	public UIAnimation bgfadeIn;
	public UIAnimation bgfadeOut;
	public UIButton button2;
	public UIWidget bg;
	public UIWidget container;

	public Action OnButton2ClickedDelegate;

	public static void Show(string message, Action _onDismiss)
	{
		UIController.instance.ShowAlert(string.Empty, message , _onDismiss);
	}
	public static void Show(string caption, string message, Action _onDismiss)
	{
		UIController.instance.ShowAlert(caption, message , _onDismiss);
	}
	
	public static void Show(string caption, string message, string buttonText,Action _onDismiss)
	{
		UIController.instance.ShowAlertEx(caption, message, buttonText, _onDismiss);
	}

	public static void ShowWithOkCancel(string message, string button1Label, string button2Label, Action delegButton1, Action delegButton2)
	{
		UIController.instance.ShowAlertW2B(string.Empty, message, button1Label , button2Label, delegButton1, delegButton2);
	}

	public void Activate(string caption, string message)
	{
		// Both short overloads use the default dismiss label from Texts.
		Activate(caption, message,Texts.GenericAlert_DefaultDismissButtonLabel);
	}
	public void Activate(string message)
	{
		Activate(string.Empty, message, Texts.GenericAlert_DefaultDismissButtonLabel);
	}
	public void Activate(string caption, string message, string _buttonLabel)
	{
		// Messages over 100 characters are logged as errors and cut down. For example, a
		// 130-character message keeps only characters 0 to 99.
		if(message.Length>100)
		{
			Debug.LogError("Error message is too long to display as alt message in alert :" + message);
			message = message.Substring(0,100);
		}
		// Hides the second button, which ActivateW2B turns on, so this is a single-button alert.
		button2.gameObject.SetActive(false);
		gameObject.SetActive(true);
		devider.gameObject.SetActive(true);
		labelForCaption.text = caption;
		labelForMessage.text = message;
		labelForMessage.gameObject.SetActive(true);
		buttonLabel.text = _buttonLabel;
		labelForMessage2.gameObject.SetActive(false);

		// With no caption, the message moves to labelForMessage2 and the divider is hidden, giving
		// the caption-less layout.
		if (string.IsNullOrEmpty (caption)) 
		{
			labelForMessage.gameObject.SetActive(false);
			labelForMessage2.gameObject.SetActive(true);
			devider.gameObject.SetActive(false);
			labelForMessage2.text = string.Empty + message;

		}
		animating = true;
		// The background starts fully transparent so that bgfadeIn fades it in from zero.
		modalBackground.alpha = 0;
		animations.PrepareToPlay("Show");
		animations.Play("Show", delegate 
		{
			animating = false;
		});

		bgfadeIn.PlayFromStart(null,null);
	}	

	/// <summary>
	/// Two-button variant with the same label logic but without the length limit or the alpha
	/// reset. It also enlarges bg to height 556 and moves container to local y=70 so there is room
	/// for button2.
	/// </summary>
	public void ActivateW2B(string caption, string message, string _buttonLabel, string button2Label)
	{
		gameObject.SetActive(true);
		devider.gameObject.SetActive(true);
		labelForCaption.text = caption;
		labelForMessage.text = message;
		labelForMessage.gameObject.SetActive(true);
		buttonLabel.text = _buttonLabel;
		labelForMessage2.gameObject.SetActive(false);

		if (string.IsNullOrEmpty (caption)) 
		{
			labelForMessage.gameObject.SetActive(false);
			labelForMessage2.gameObject.SetActive(true);
			devider.gameObject.SetActive(false);
			labelForMessage2.text = string.Empty + message;
			
		}
		animating = true;
		animations.PrepareToPlay("Show");
		bgfadeIn.PlayFromStart(null,null);
		animations.Play("Show", delegate 
		{
			animating = false;
		});

		bg.height= 556;
		button2.buttonLabel.text = string.Empty + button2Label;
		button2.gameObject.SetActive(true);
		Vector3  containerPosition = container.transform.localPosition;
		containerPosition.y = 70;
		container.transform.localPosition = containerPosition;

	}

	/// <summary>
	/// The fade-out and Hide start together. onDismiss runs only after Hide completes, and the
	/// GameObject is destroyed right after it.
	/// </summary>
	public void OnDismissButtonClicked()
	{
		animating = true;

		bgfadeOut.PrepareToPlay();
		bgfadeOut.PlayFromStart(null,null);

		animations.Play("Hide", delegate 
		{
			animating = false;

			if (onDismiss != null)
			{
				onDismiss();
			}

			Destroy(this.gameObject);
		});
	}

	/// <summary>
	/// Mirrors the dismiss path but invokes OnButton2ClickedDelegate instead of onDismiss.
	/// </summary>
	public void OnButton2Clicked ()
	{
		animating = true;
		
		bgfadeOut.PrepareToPlay();
		bgfadeOut.PlayFromStart(null,null);
		
		animations.Play("Hide", delegate 
		{
			animating = false;
			
			if (OnButton2ClickedDelegate != null)
			{
				OnButton2ClickedDelegate();
			}
			
			Destroy(this.gameObject);
		});
	}
}
