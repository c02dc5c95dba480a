namespace TelleTor.GameServer.Models.Feed
{
	/// <summary>
	/// A micro reward from the server's config; CanClaim turns false once the server says no more claims.
	/// </summary>
	public class Reward
	{
		public string Name;
		public int ClaimTimes;
		public int ClaimValue;
		public bool CanClaim;
	}
}
