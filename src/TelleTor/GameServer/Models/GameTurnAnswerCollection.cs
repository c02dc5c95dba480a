/*
 * Keeps one turn's answers in a list and converts them to and from the json array text sent as
 * TurnData. ToJSONString writes one object per answer in list order, and FromJSONString reads them
 * back in that order. A round trip keeps every value except a null answer, which comes back as an
 * empty string.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

namespace TelleTor.GameServer.Models
{
	/// <summary>
	/// The answers of one turn, sent to the server as the turn's TurnData: a json array of
	/// {"roundIndex", "answer", "rightAnswer", "timedOut"}.
	/// </summary>
	[System.Serializable]
	public class GameTurnAnswerCollection : IEnumerable<GameTurnAnswers>
	{
		public List<GameTurnAnswers> answers = new List<GameTurnAnswers>();

		public int Count
		{
			get { return answers.Count; }
		}

		public void Add(GameTurnAnswers answer)
		{
			answers.Add(answer);
		}

		public IEnumerator<GameTurnAnswers> GetEnumerator()
		{
			return answers.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public string ToJSONString()
		{
			JSONArray array = new JSONArray();
			foreach(GameTurnAnswers a in answers)
			{
				JSONClass j = new JSONClass();
				j["roundIndex"] = new JSONData(a.roundIndex);
				// A null answer is written as an empty string, the same text a timed-out answer
				// carries.
				j["answer"] = new JSONData(a.answer ?? string.Empty);
				j["rightAnswer"] = new JSONData(a.rightAnswer);
				j["timedOut"] = new JSONData(a.timedOut);
				array.Add(j);
			}
			return array.ToString();
		}

		/// <summary>
		/// Empty or unparsable text gives an empty collection.
		/// </summary>
		public static GameTurnAnswerCollection FromJSONString(string json)
		{
			GameTurnAnswerCollection collection = new GameTurnAnswerCollection();
			JSONNode node = JSON.Parse(json);
			// Text that parses to something other than an array, such as a single object, also
			// gives an empty collection.
			JSONArray array = node == null ? null : node.AsArray;
			if(array == null)
			{
				return collection;
			}
			foreach(JSONNode a in array)
			{
				collection.Add(new GameTurnAnswers()
				{
					roundIndex = a["roundIndex"].AsInt,
					answer = a["answer"].Value,
					rightAnswer = a["rightAnswer"].AsBool,
					timedOut = a["timedOut"].AsBool,
				});
			}
			return collection;
		}
	}
}
