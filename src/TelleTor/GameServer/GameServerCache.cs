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
		/// Static initializer: myUserId is read once, when the class is first used. Later changes
		/// to it do not change the path.
		/// </summary>
		private static string ChallengeListFileName = UnityEngine.Application.persistentDataPath + "/" + GameServerAPI.myUserId + "_ChallengesList.json";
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
