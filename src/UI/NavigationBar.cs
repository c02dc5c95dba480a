using System;
using UnityEngine;

/// <summary>
/// The bar at the top: home (left) and settings (right) buttons, logo, caption and a two-line
/// alternative caption. Each screen change sets which parts show and what the buttons do.
/// </summary>
public class NavigationBar : MonoBehaviour
{
	public static NavigationBar instance;

	public UIButton homeButton;
	public UIButton settingsButton;
	public UIWidget logo;
	public UIWidget captionArea;
	public UILabel caption;
	public UILabel altCaptionLine1;
	public UILabel altCaptionLine2;

	Action leftDelegate;
	Action rightDelegate;

	void Awake()
	{
		instance = this;
	}

	public void OnViewChanged(bool enabled, bool homeButtonEnabled, bool settingsButtonEnabled, bool logoEnabled, bool captionAreaEnabled, bool captionEnabled, string captionText, Action left, Action right, bool altCaptionEnabled, string altLine1, string altLine2)
	{
		homeButton.gameObject.SetActive(enabled && homeButtonEnabled);
		settingsButton.gameObject.SetActive(enabled && settingsButtonEnabled);
		logo.gameObject.SetActive(enabled && logoEnabled);
		captionArea.gameObject.SetActive(enabled && captionAreaEnabled);
		caption.gameObject.SetActive(enabled && captionEnabled);
		caption.text = captionText;
		altCaptionLine1.gameObject.SetActive(enabled && altCaptionEnabled);
		altCaptionLine2.gameObject.SetActive(enabled && altCaptionEnabled);
		altCaptionLine1.text = altLine1;
		altCaptionLine2.text = altLine2;
		leftDelegate = left;
		rightDelegate = right;
	}

	public void LeftButtonClicked()
	{
		if (leftDelegate != null) leftDelegate();
	}

	public void RightButtonClicked()
	{
		if (rightDelegate != null) rightDelegate();
	}
}
