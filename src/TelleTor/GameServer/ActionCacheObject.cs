using System.Collections.Generic;
using SimpleJSON;
using TelleTor.GameServer.Models;

namespace TelleTor.GameServer
{
	/// <summary>
	/// Class for managing the api calls that has been attempted, but failed.
	/// </summary>
	public class ActionCacheObject
	{
		/// <summary>
		/// The FunctionType that the object is. Be sure to update the FireCacheObject to fit the new function.
		/// </summary>
		public WebFunction funcType;
		
		/// <summary>
		/// The array of parameters for the function type.
		/// Be sure to update the FireCacheObject to fit the new function.
		/// </summary>
		public List<object> funcParams;

		/// <summary>
		/// Default empty constructor. Will only be used for deserializing a ActionCacheObject
		/// </summary>
		public ActionCacheObject ()
		{
		}

		/// <summary>
		/// Constructs an instance of this class based on
		/// a function type and its parameters.
		/// </summary>
		/// <param name="fName">Function type (From WebFunction)</param>
		/// <param name="fParams">Function parameters (From function type function)</param>
		public ActionCacheObject (WebFunction fName, params object[] fParams)
		{
			// The order of fParams is kept, because FireCacheObject reads parameters by position.
			this.funcType = fName;
			this.funcParams = new List<object>();
			foreach(object o in fParams)
			{
				funcParams.Add(o);
			}
		}

		/// <summary>
		/// Serializes the ActionCacheObject to json.
		/// </summary>
		/// <returns>Json representation of this object</returns>
		public string ToJson ()
		{
			JSONClass json = new JSONClass();
			// The enum is stored as its int value, so renumbering WebFunction changes what cached
			// entries replay.
			json["fName"] = new JSONData((int)funcType);
			json["fParams"] = new JSONArray();
			foreach(object o in funcParams)
			{
				JSONClass j = new JSONClass();
				// Only int, string and bool survive serialization. Any other param is logged and
				// left out of the json.
				if(o is int)
				{
					j["fpValue"] = new JSONData((int)o);
					j["fpType"] = new JSONData("int");
				}
				else if(o is string)
				{
					j["fpValue"] = new JSONData((string)o);
					j["fpType"] = new JSONData("string");
				}
				else if(o is bool)
				{
					j["fpValue"] = new JSONData((bool)o);
					j["fpType"] = new JSONData("bool");
				}
				else 
				{
					UnityEngine.Debug.LogError("Could not serialize the func param: " + o);
					UnityEngine.Debug.LogError("func param of type: " + (o == null ? "null" : o.GetType().ToString()));
					continue;
				}
				json["fParams"].Add(j);
			}
			return json.ToString();
		}

		/// <summary>
		/// Creates an instance of the ActionCacheObject based on the json input
		/// </summary>
		/// <returns>The deserialized object.</returns>
		/// <param name="json">Json.</param>
		public static ActionCacheObject FromJson (string json)
		{
			ActionCacheObject me = new ActionCacheObject();
			JSONNode jsonNode = JSON.Parse(json);
			// A missing fName reads as 0 and becomes the WebFunction with value 0.
			me.funcType = (WebFunction)jsonNode["fName"].AsInt;
			me.funcParams = new List<object>();
			foreach(JSONNode jsonParam in jsonNode["fParams"].AsArray)
			{
				string paramType = jsonParam["fpType"];
				switch(paramType)
				{
				case "int":
					me.funcParams.Add(jsonParam["fpValue"].AsInt);
					break;
				case "string":
					me.funcParams.Add(jsonParam["fpValue"].Value);
					break;
				case "bool":
					me.funcParams.Add(jsonParam["fpValue"].AsBool);
					break;
				// Entries with an unknown fpType are skipped, so later params move down one index.
				default:
					continue;
				}
				
			}
			return me;
		}

		/// <summary>
		/// When the cache is loaded, it will call this function which only cares about the name,
		/// as the params are different for each and every function. 
		/// </summary>
		public void FireCacheObject ()
		{
			switch(funcType)
			{
			// Expects funcParams[0] as int and funcParams[1] as string. Any other order throws
			// InvalidCastException. Both callbacks ignore the result.
			case WebFunction.DoSendTurnData:
				GameServerAPI.DoSendTurnData((int)funcParams[0], (string)funcParams[1], defaultObject => {
				}, error => {});
				break;
			default:
				break;
			}
		}

	}
}
