/// <summary>
/// The texts the screens show.
/// </summary>
public static class Texts {
	/// <summary>
	/// The trailing space separates it from the number added after it, so the category screen shows
	/// MyNextTurn 0 as "Round 1".
	/// </summary>
	public const string Round = "Round ";
	public const string GenericAlert_DefaultDismissButtonLabel = "OK";

	public const string ButtonPlay_Play = "Play";
	public const string ButtonPlay_NextRound = "Next round";
	public const string ButtonPlay_Back = "Back";
	public const string ButtonPlay_Rematch = "Rematch";
	public const string ButtonPlay_InactiveChallengeBack = "Next game";

	public const string Searching = "Searching for an opponent...";
	// follows the opponent's name
	public const string WillBeYourOpponent = " will be your opponent";
	public const string CreatingGame = "Creating the game...";
	public const string FindRandom_ErrorNoUser = "No opponent found right now. Please try again.";
	public const string FindRandom_UnknownError = "Could not start the game. Please try again.";

	public const string FindOpponent_Loading = "Searching...";
	public const string FindOpponent_PlayerFound = "Player found";
	/// <summary>
	/// FindOpponent_NotFound below has no trailing space, so whoever appends the name must add the
	/// space.
	/// </summary>
	public const string FindOpponent_Error = "Player not found";
	// followed by the name searched for
	public const string FindOpponent_NotFound = "There is no player named";
	public const string FindOpponent_ErrorCaption = "Error";
	/// <summary>
	/// This has the same text as FindRandom_UnknownError, but it is a separate constant, so
	/// changing one leaves the other as it is.
	/// </summary>
	public const string FindOpponent_CouldNotStartGame = "Could not start the game. Please try again.";
	public const string FindOpponent_CouldNotStartGame2 = "You already have a game going with this player.";

	public const string CouldNotConnectToServer = "Could not connect to the server.";
}
