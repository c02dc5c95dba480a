using System.IO;
using SimpleJSON;
using TelleTor.GameServer.Models;

namespace TelleTor.GameServer
{
	/// <summary>
	/// Class managing the local cache of the game server.
	/// Caches relevant data for easy acess.
	/// </summary>
	public class GameServerCache
	{
		/// <summary>
		/// Read on each use, so the path follows the user who is logged in now.
		/// </summary>
		private static string ChallengeListFileName { get { return UnityEngine.Application.persistentDataPath + "/" + GameServerAPI.myUserId + "_ChallengesList.json"; } }
		/// <summary>
		/// The json of the cached challenges list.
		/// Empty if no list has been cached.
		/// </summary>
		public static string ChallengesList { 
			get 
			{ 
				if (File.Exists (ChallengeListFileName)) {
					return File.ReadAllText(ChallengeListFileName);
				}
				else 
				{
					// An empty string means nothing has been cached for this user yet.
					return string.Empty;
				}
			}
			set {
				File.WriteAllText (ChallengeListFileName, value);
			}
		}
	}
}
