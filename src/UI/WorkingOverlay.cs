using System;
using UnityEngine;

/// <summary>
/// A busy overlay with a label over the whole screen. UIController sets instance in its Awake.
/// </summary>
public class WorkingOverlay : MonoBehaviour
{
	public static WorkingOverlay instance;

	public UILabel label;

	public static void Show(string text = null)
	{
		instance.label.text = text ?? "Working...";
		instance.gameObject.SetActive(true);
	}

	public static void Hide(Action onHidden = null)
	{
		instance.gameObject.SetActive(false);
		if (onHidden != null) onHidden();
	}
}
