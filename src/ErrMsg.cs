/// <summary>
/// Error texts shown to the player.
/// </summary>
public static class ErrMsg {
	public const string CouldNotConnectToFacebook = "Could not connect to Facebook. Please try again.";
}
