using System;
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
			try
			{
				data = JSON.Parse(aJson);
			}
			catch(Exception)
			{
				data = null;
			}
			yield break;
		}

		public JSONNode GetData()
		{
			return data;
		}
	}
}
