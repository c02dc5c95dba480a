/*
 * Loads the reward configuration from the server as soon as it is constructed and answers lookups
 * by reward name. The constructor keeps the GameServerAPI behaviour, which runs the coroutine and
 * supplies serverAddress, then starts the download at once. GetConfigFile fetches "config.json"
 * under serverAddress. On a web error it calls error_cb, if one is given, with UNITY_WEB_ERROR;
 * otherwise it rebuilds the micro reward list and calls success_cb. Until that succeeds,
 * GetMicroReward finds nothing.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using TelleTor.GameServer.Models;
using TelleTor.GameServer.Models.Feed;

namespace TelleTor.GameServer.Config
{
	public class GameServerConfig
	{
		private GameServerAPI gs;
		List<Reward> MicroRewards; 

		public GameServerConfig(GameServerAPI sceneBehaviour, DefaultAction success_cb, DefaultError error_cb)
		{
			gs = sceneBehaviour;
			MicroRewards = new List<Reward>(); 
			DoGetConfigFile(success_cb, error_cb);
		}

		public void DoGetConfigFile(DefaultAction success_cb, DefaultError error_cb)
		{
			gs.StartCoroutine(GetConfigFile(success_cb, error_cb));
		}

		IEnumerator GetConfigFile (DefaultAction success_cb, DefaultError error_cb)
		{
			WWW web = new WWW(gs.serverAddress + "config.json");
			yield return web;
			if(!string.IsNullOrEmpty(web.error))
			{
				if(error_cb != null)
				{
					error_cb(new Error() { message = web.error, errorCode = ErrorCodes.UNITY_WEB_ERROR } );
				}
				yield break;
			}
			JSONNode json = JSON.Parse(web.text);
			// The list is replaced, not appended to, so a repeated DoGetConfigFile call keeps only
			// the rewards from the latest file.
			MicroRewards = new List<Reward>();
			foreach(JSONNode mr in json["microRewards"].AsArray)
			{
				Reward reward = new Reward() 
				{
					ClaimTimes = mr["ClaimTimes"].AsInt,
					ClaimValue = mr["ClaimValue"].AsInt,
					Name = mr["Name"],
					CanClaim = true,
				};
				MicroRewards.Add(reward);
			}
			success_cb();
		}

		public Reward GetMicroReward (string name)
		{
			// SingleOrDefault returns null when no reward has this name and throws if two rewards
			// share it.
			return MicroRewards.SingleOrDefault (x => x.Name == name);
		}
	}
}
