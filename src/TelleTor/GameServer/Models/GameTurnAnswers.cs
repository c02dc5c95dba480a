namespace TelleTor.GameServer.Models
{
	/// <summary>
	/// One answer of a turn: the text picked (empty when timed out) and whether it was right.
	/// </summary>
	[System.Serializable]
	public class GameTurnAnswers
	{
		public int roundIndex;
		public string answer;
		public bool rightAnswer;
		public bool timedOut;
	}
}
