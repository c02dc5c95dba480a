/*
 * Models a two-player challenge and its turns as read from server JSON. ParseJson builds a
 * Challenge and parses PreviousChallenge recursively. It blanks any Facebook id of "0" and copies
 * the turns. CalculateTurnData then derives each player's highest turn number and MyTurn, and
 * MyNextTurn and the inspector title are set last. The static currentFetchedChallenges list is
 * shared by all instances and is searched by GetChallengeVsFBPlayer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using TelleTor.GameServer.Models.Feed;

namespace TelleTor.GameServer.Models
{
	[Serializable]
	public class ChallengeTurn
	{
		public int Id;
		public int UserId; 
		public int TurnNumber;
		public string TurnData;

	}

	[Serializable]
	public class Challenge {

		[HideInInspector] public string _Title;

		public int ChallengeId;
		public string Player1DisplayName;
		public string Player1FacebookId;
		public string Player1UserName;
		public int Player1Id;
		
		public string Player2DisplayName;
		public string Player2FacebookId;
		public string Player2UserName;
		public int Player2Id; 
		
		public int YourPlayerNumber; //1 or 2
		
		public int MaxRounds;
		public ChallengeState State;
		public List<ChallengeTurn> Turns;
		public Challenge PreviousChallenge;
		public string ChallengeData;
		
		public int Player1MaxTurn;
		public int Player2MaxTurn;
		public bool MyTurn; 
		public int MyNextTurn; 

		/// <summary>
		/// Static, so one list is shared by every Challenge.
		/// </summary>
		public static List<Challenge> currentFetchedChallenges;

		
		public static Challenge GetChallengeVsFBPlayer(string fbid)
		{
			// A null or empty list gives null rather than throwing.
			if(currentFetchedChallenges == null || currentFetchedChallenges.Count == 0)
			{
				return null;
			}
			// The first fetched challenge that involves this Facebook id.
			return currentFetchedChallenges.FirstOrDefault(x => fbid.Equals(x.Player1FacebookId) || fbid.Equals(x.Player2FacebookId));
		}
		
		/// <summary>
		/// Compares ids, state, data, round count, maximum turns, player number and usernames.
		/// Display names, Facebook ids, turns, MyTurn, MyNextTurn and the previous challenge do not
		/// affect the result.
		/// </summary>
		public override bool Equals (object obj)
		{
			if (obj == null)
				return false;
			if (!(obj is Challenge))
				return false;
			Challenge challengeToCompare = obj as Challenge;
			return this.ChallengeId == challengeToCompare.ChallengeId
				&& this.Player1Id == challengeToCompare.Player1Id
					&& this.Player2Id == challengeToCompare.Player2Id
					&& this.State == challengeToCompare.State 
					&& this.ChallengeData.Equals(challengeToCompare.ChallengeData)
					&& this.MaxRounds == challengeToCompare.MaxRounds
					&& this.Player1MaxTurn == challengeToCompare.Player1MaxTurn
					&& this.Player2MaxTurn == challengeToCompare.Player2MaxTurn
					&& this.YourPlayerNumber == challengeToCompare.YourPlayerNumber 
					&& this.Player1UserName.Equals(challengeToCompare.Player1UserName)
					&& this.Player2UserName.Equals(challengeToCompare.Player2UserName)
					;
		}
		
		public override string ToString ()
		{
			return string.Format("{0}: {1} vs {2}", ChallengeId, Player1DisplayName, Player2DisplayName);
		}
		
		public void SetUnityInspectorData ()
		{
			this._Title = this.ToString();
		}
		
		public bool IsMyTurn ()
		{
			return MyTurn;
		}

		/// <summary>
		/// Each turn's TurnData is run through GameTurnAnswerCollection.FromJSONString. The result
		/// equals the number of turns, for example three turns give 3.
		/// </summary>
		public int GetChallengeRoundIndex ()
		{
			int index = 0;
			foreach(ChallengeTurn turn in Turns)
			{
				GameTurnAnswerCollection.FromJSONString(turn.TurnData);
				index++;
			}
			return index;
		}
		
		/// <summary>
		/// This will calculate what turn is next for each individual player.
		/// </summary>
		/// <returns>True if it is your turn</returns>
		private bool CalculateTurnData()
		{
			//Calculate Player1MaxTurn
			IEnumerable<ChallengeTurn> player1Turns = Turns.Where(x => x.UserId == Player1Id);

			// Starts at 0, so a player with no turns counts as having reached turn 0.
			Player1MaxTurn = 0;
			if(player1Turns != null && player1Turns.Count() != 0)
			{
				// Starting at -1 lets a turn numbered 0 still win the first comparison.
				int maxVal = -1;
				foreach(ChallengeTurn turn in player1Turns)
				{
					if(maxVal < turn.TurnNumber)
					{
						maxVal = turn.TurnNumber;
					}
				}
				Player1MaxTurn = maxVal;
			}

			//Calculate Player2MaxTurn
			IEnumerable<ChallengeTurn> player2Turns = Turns.Where(x => x.UserId == Player2Id);

			Player2MaxTurn = 0;
			if(player2Turns != null && player2Turns.Count() != 0)
			{
				int maxVal = -1;
				foreach(ChallengeTurn turn in player2Turns)
				{
					if(maxVal < turn.TurnNumber)
					{
						maxVal = turn.TurnNumber;
					}
				}
				Player2MaxTurn = maxVal;
			}

			//Now the TurnData is updated, we only have to determine wether or not it is our turn.
			if(Player1MaxTurn == Player2MaxTurn)
			{
				// Equal maximum turns, including 0 and 0 when neither player has played, mean it
				// is your turn whichever player you are.
				MyTurn = true;
				return true;
			}
			//Is not the same, so the player number is important
			if(YourPlayerNumber == 1)
			{
				// Example: with player 1 at turn 2 and player 2 at turn 3, player 1 is behind, so
				// MyTurn is true; at 3 against 2 it is false.
				if(Player1MaxTurn < Player2MaxTurn)
				{
					MyTurn = true;
					return true;
				}
				else
				{
					MyTurn = false;
					return false;
				}
			}
			else//YourPlayerNumber == 2
			{
				// Any YourPlayerNumber other than 1 takes this branch.
				if(Player2MaxTurn < Player1MaxTurn)
				{
					MyTurn = true;
					return true;
				}
				else
				{
					MyTurn = false;
					return false;
				}
			}
		}
		
		/// <summary>
		/// This will parse the json data from a challenge's json file.
		/// </summary>
		/// <param name="json">Challenge json.</param>
		public static Challenge ParseJson (SimpleJSON.JSONNode json)
		{
			// State must hold the name of a ChallengeState member, or Enum.Parse throws.
			Challenge c = new Challenge()
			{
				ChallengeId = json["ChallengeId"].AsInt,
				Player1DisplayName = json["Player1DisplayName"],
				Player1FacebookId = json["Player1FacebookId"],
				Player1Id = json["Player1Id"].AsInt,
				Player1UserName = json["Player1UserName"],
				
				Player2DisplayName = json["Player2DisplayName"],
				Player2FacebookId = json["Player2FacebookId"],
				Player2Id = json["Player2Id"].AsInt,
				Player2UserName = json["Player2UserName"],
				
				State = (ChallengeState) Enum.Parse(typeof(ChallengeState), (string)json["State"]), 
				YourPlayerNumber = json["YourPlayerNumber"].AsInt,
				
				MaxRounds = json["MaxRounds"].AsInt,
				
				ChallengeData = json["ChallengeData"]
			};
			// PreviousChallenge is parsed only when the JSON holds an object there, so a chain of
			// challenges is read recursively.
			if(json["PreviousChallenge"].AsObject != null)
			{
				c.PreviousChallenge = ParseJson(json["PreviousChallenge"]);
			}
			// A Facebook id of "0" becomes empty. For example, GetChallengeVsFBPlayer("0") then
			// will not match this player.
			if(!string.IsNullOrEmpty(c.Player1FacebookId) && c.Player1FacebookId.Equals("0"))
			{
				c.Player1FacebookId = string.Empty;
			}
			if(!string.IsNullOrEmpty(c.Player2FacebookId) && c.Player2FacebookId.Equals("0"))
			{
				c.Player2FacebookId = string.Empty;
			}
			
			c.Turns = new List<ChallengeTurn>();
			
			foreach(SimpleJSON.JSONNode turn in json["Turns"].AsArray)
			{
				ChallengeTurn t = new ChallengeTurn()
				{
					Id = turn["Id"].AsInt, 
					TurnData = turn["TurnData"],
					TurnNumber = turn["TurnNumber"].AsInt,
					UserId = turn["UserId"].AsInt
				};
				c.Turns.Add(t);
			}
			// The return value is not needed here, because the method also stores the maximum
			// turns and MyTurn on the object.
			c.CalculateTurnData();
			// MyNextTurn takes your own highest turn number. For example, player 2 with turns 1
			// and 2 gets 2.
			if(c.YourPlayerNumber == 1)
			{
				c.MyNextTurn = c.Player1MaxTurn;
			}
			else
			{
				c.MyNextTurn = c.Player2MaxTurn;
			}
			// Runs last so the title uses the parsed id and display names.
			c.SetUnityInspectorData();
			return c;
		}
	}
}
