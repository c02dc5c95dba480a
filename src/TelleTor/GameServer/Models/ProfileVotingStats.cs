/*
 * A serializable record of a user's voting figures, kept as paired sums and counts.
 */
using System;

namespace TelleTor.GameServer.Models
{
	[Serializable]
	public class ProfileVotingStats
	{
		public string Id;
		public int UserId; 
		public float SumOfPercentages; 
		public int CountOfPercentages; 
		public float SumOfValueDifference; 
		public int CountOfValueDifference; 
	}
}
