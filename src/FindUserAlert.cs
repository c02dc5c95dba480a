/*
 * Alert with a text input and OK/Cancel buttons. Dismissing it reports through onDismiss and then
 * hides the GameObject instead of destroying it, so Activate can show it again.
 */
using UnityEngine;
using System;

public class FindUserAlert : AlertBase
{
	public Action<bool, bool, string, string> onDismiss;
	public UILabel labelForMessage;
	public UIInput labelForInput;
	public UIButton buttonOk;
	public UIButton buttonCancel;

	public void Activate()
	{
		gameObject.SetActive (true);
	}	

	public void OnOkayClicked()
	{
		string fbIdToSearchFor = labelForInput.value;
	}

	public void SendButtonClicked()
	{
	}

	public void OnDismissButtonClicked()
	{
		Debug.Log ("DISMISS");
		if (onDismiss != null)
		{
			// Dismissal reports true, false and two empty strings.
			onDismiss(true, false, string.Empty,string.Empty);
		}
		gameObject.SetActive(false);
	}

}
