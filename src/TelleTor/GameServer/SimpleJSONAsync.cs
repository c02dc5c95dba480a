using System.Collections;
using SimpleJSON;

namespace TelleTor.GameServer
{
	/// <summary>
	/// Parses json inside a coroutine; GetData is null when the text did not parse.
	/// </summary>
	public class SimpleJSONAsync
	{
		JSONNode data;

		public IEnumerator Parse(string aJson)
		{
			data = JSON.Parse(aJson);
			yield break;
		}

		public JSONNode GetData()
		{
			return data;
		}
	}
}
