using System;
using UnityEngine;

/// <summary>
/// Routes the button's click (NGUI's OnClick message) to a handler the code swaps at run time.
/// </summary>
public class NGUIButtonEventRouter : MonoBehaviour
{
	public Action onClickedDelegate;

	void OnClick()
	{
		if (onClickedDelegate != null) onClickedDelegate();
	}
}
