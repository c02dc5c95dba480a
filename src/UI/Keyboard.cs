using UI.Controllers;

/// <summary>
/// The on-screen keyboard; UIController's testKeyboardPanel stands for it.
/// </summary>
public static class Keyboard
{
	public static void Show(bool show)
	{
		UIController.instance.testKeyboardPanel.gameObject.SetActive(show);
	}
}
