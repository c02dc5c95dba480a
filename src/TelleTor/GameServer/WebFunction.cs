namespace TelleTor.GameServer
{
	/// <summary>
	/// The server calls an ActionCacheObject can replay. Stored by number, so only append.
	/// </summary>
	public enum WebFunction
	{
		DoSendTurnData = 0,
	}
}
