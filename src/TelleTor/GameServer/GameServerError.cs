/*
 * Turns a finished WWW request into either parsed JSON or an Error. Error.fromJson reads the
 * server's ErrorText and ErrorCode fields. HasErrorAndParse does all checks synchronously: it
 * returns null on success and hands back the parsed node through its out parameter. ParseWWW runs
 * the same checks but parses on a coroutine and reports through callbacks. Both treat a missing or
 * zero ErrorCode as success, and on TOKEN_ERROR both log out and reload the current level.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections;
using System;
using System.Collections.Generic;

namespace TelleTor.GameServer
{
	public class Error
	{
		public string message;
		public ErrorCodes errorCode;
		public Error(){}

		/// <summary>
		/// The number is cast straight to ErrorCodes, so a code with no named member still yields
		/// an Error.
		/// </summary>
		public static Error fromJson(JSONNode json)
		{
			Error error = new Error()
			{
				message = json["ErrorText"],
				errorCode = (ErrorCodes)(json["ErrorCode"].AsInt)
			};
			return error;
		}
	}

	public static class GameServerHelpers
	{
		public static Error HasErrorAndParse (WWW web, out JSONNode resultNode)
		{
			// Cleared first so the caller sees null whenever a transport error is returned.
			resultNode = null;

			if(!string.IsNullOrEmpty(web.error))
			{
				Debug.LogError("Fatal error in web request: " + web.error);
				Error error = new Error()
				{
					message = web.error,
					errorCode = ErrorCodes.UNITY_WEB_ERROR
				};
				return (error);

			}
			resultNode = JSON.Parse(web.text);
			if(resultNode == null)
			{
				if(web != null && web.text != null)
				{
					Debug.LogError(web.text);
				}
				Error error = new Error()
				{
					message = "Json error",
					errorCode = ErrorCodes.UNITY_WEB_ERROR
				};
				return (error);
			}
			
			//resultNode is the parsed json
			//check for errors
			if(resultNode["ErrorCode"] == null || resultNode["ErrorCode"].AsInt == 0)
			{
				//No Error
				return null;
			}
			else //We got an error from the server.
			{
				Error error = Error.fromJson(resultNode);
				if(error.errorCode == ErrorCodes.TOKEN_ERROR)
				{
					//THIS SHOULD NOT HAPPEN! CALL LOG IN SCREEN!
					Debug.LogWarning("Token expired! The API has logged you out.");
					GameServerAPI.DoLogout();
					
					// The reload runs after the logout, so the current level restarts in the
					// logged-out state; the error is still returned afterwards.
					Application.LoadLevel(Application.loadedLevel);
				}
				else
				{
					Debug.LogWarning("Error in json: " + resultNode.ToString() + "\nerrorCode: " + resultNode["ErrorCode"]);
				}
				return error;
			}
		}

		public static void ParseWWW(MonoBehaviour mono, WWW web, Action<JSONNode> success_cb, Action<Error> error_cb)
		{
			if(!string.IsNullOrEmpty(web.error))
			{
				Debug.LogWarning("Fatal error in web request: " + web.error);
				Error error = new Error()
				{
					message = web.error,
					errorCode = ErrorCodes.UNITY_WEB_ERROR
				};
				error_cb(error);
				return;
			}
			// A transport error is reported at once, before any coroutine starts. Only the text
			// parse runs on mono's coroutine, so the success or JSON-error callback fires later.
			mono.StartCoroutine(ErrorAndParse(mono, web.text, 

				resultNode =>
			{
				//resultNode is the parsed json
				//check for errors
				if(resultNode["ErrorCode"] == null || resultNode["ErrorCode"].AsInt == 0)
				{
					//No Error
					success_cb(resultNode);
				}
				else
				{
					Error error = Error.fromJson(resultNode);
					if(error.errorCode == ErrorCodes.TOKEN_ERROR)
					{
						//THIS SHOULD NOT HAPPEN! CALL LOG IN SCREEN!
						Debug.LogWarning("Token expired! The API has logged you out.");
						GameServerAPI.DoLogout();
						
						Application.LoadLevel(Application.loadedLevel);
					}
					else
					{
						Debug.LogWarning("Error in json: " + resultNode.ToString() + "\nerrorCode: " + resultNode["ErrorCode"]);
					}
					error_cb(error);
				}
			}, 

				()=>
			{
				//FATAL: Json failed to parse
				Error error = new Error()
				{
					message = "Json error",
					errorCode = ErrorCodes.UNITY_WEB_ERROR
				};
				error_cb(error);
			}
			)
			);
		}

		/// <summary>
		/// Waits on the same behaviour for SimpleJSONAsync to finish. It then picks the callback by
		/// whether GetData produced a node: null means the text did not parse.
		/// </summary>
		static IEnumerator ErrorAndParse(MonoBehaviour mono, string aJson, Action<JSONNode> success_cb, Action error_cb)
		{
			SimpleJSONAsync json = new SimpleJSONAsync();
			
			yield return mono.StartCoroutine(json.Parse(aJson));
			
			var data = json.GetData();
			if(data != null)
			{
				success_cb(data);
			}
			else
			{
				error_cb();
			}
		}
	}
}
