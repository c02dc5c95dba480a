namespace TelleTor.GameServer
{
	/// <summary>
	/// The ErrorCode numbers the game server answers with. 0 means no error; the UNITY_ ones
	/// are made on the client.
	/// </summary>
	public enum ErrorCodes
	{
		UNITY_WEB_ERROR = -1,
		UNITY_UNSPECIFIEDERROR = -2,
		TOKEN_ERROR = 1,
		USER_NOTALLOWEDACTION = 2,
		USER_FACEBOOKACCOUNTALREADYINUSEBYANOTHERUSER = 3,
		CHALLENGE_ALREADYHAVECHALLENGE = 4,
	}
}
