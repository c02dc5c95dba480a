using UI.Controllers;

/// <summary>
/// For errors the game cannot go on from: tells the player, then returns to the main screen
/// with a fresh challenge list.
/// </summary>
public static class ErrorHandler
{
	public static void Panic(string message)
	{
		GenericAlert.Show("Error", message, () => UIController.instance.GotoMain(true));
	}
}
