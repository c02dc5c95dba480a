namespace TelleTor.GameServer.Models
{
	/// <summary>
	/// Read by name from the server's "State". Inactive: a finished challenge that a rematch replaced.
	/// </summary>
	public enum ChallengeState
	{
		Active,
		Completed,
		Inactive,
	}
}
