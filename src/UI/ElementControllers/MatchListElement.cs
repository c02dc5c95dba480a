/*
 * One row of the match list. It shows the opponent of a challenge and, when clicked, loads that
 * challenge as the active quiz and hands it to the home screen. The opponent is whichever player
 * is not YourPlayerNumber, and their picture is fetched only when a Facebook id is present.
 */
using UnityEngine;
using TelleTor.GameServer;
using TelleTor.GameServer.Models;

using UI.Helpers;
using UI.Controllers;

namespace UI.ElementControllers
{
	public class MatchListElement : MonoBehaviour
	{
		public UILabel lblOpponent;
		
		public UISprite sprtBackground;
		public UITexture pictureOpponent;
		
		public UIWidget devider;
		
		public Challenge currentChallenge;
		public Challenge prevChallenge;
		
		public void UpdateDataBasedOnChallenge(Challenge ch)
		{
			
			// prevChallenge keeps its earlier value when the new challenge has no previous
			// challenge.
			if (ch.PreviousChallenge != null)
			{
				prevChallenge = ch.PreviousChallenge;
			}
			
			currentChallenge = ch;
			
			string currentPictureFacebookId = string.Empty;
			
			// Player number 1 means the opponent is player 2; any other value shows player 1 as
			// the opponent.
			if (currentChallenge.YourPlayerNumber == 1)
			{
				currentPictureFacebookId = currentChallenge.Player2FacebookId;
				lblOpponent.text = currentChallenge.Player2DisplayName; 
			}
			else
			{
				currentPictureFacebookId = currentChallenge.Player1FacebookId;
				lblOpponent.text = currentChallenge.Player1DisplayName; 
			}

			if (string.IsNullOrEmpty(currentPictureFacebookId) == false)
			{
				StartCoroutine(FacebookWrapper.instance.FetchFacebookPicture(pictureOpponent, currentPictureFacebookId, 100, 100));
            }
		}
		
		public void SetAsAlone()
		{
		}
		
		public void SetAsTop()
		{
		}
		
		public void SetAsMiddle()
		{
		}
		
		public void SetAsBottom()
		{
		}
 		
		public void SetDeviderActive(bool a)
		{
			devider.gameObject.SetActive(a);
		}
 
		
		public void GotoGameInfo()
		{
			Debug.Log("Active opponent clicked");
			
			// The active challenge is set before its data is checked, so it stays set even when an
			// alert path returns early.
			ChallengeSystem.Get().SetActiveChallengeObject(currentChallenge);
			
			string jsonString = currentChallenge.ChallengeData;
			if (string.IsNullOrEmpty(jsonString))
			{
				Debug.LogError("Error challenge data is not valid");
				GenericAlert.Show("Challenge is not valid", ()=>
				{
					//do nothing
				}); 
				return;
			}
        	 
	        // Empty data and data that Quiz.FromString cannot turn into a quiz both end in the
	        // same alert, and neither reaches the home screen.
	        Quiz quiz = Quiz.FromString(jsonString);
	        
        	if (quiz == null)
			{
				Debug.LogError("Error quiz data is not valid");
				GenericAlert.Show("Challenge is not valid", ()=>
				{
					//do nothing
				}); 
				return;
			}
        	
	        
			ChallengeSystem.Get().SetActiveQuiz(quiz); 
			
			GameInfoScreenController.curChallenge = currentChallenge;
			HomeScreenController.instance.OnChallengeClicked(currentChallenge);
			// Marking the list dirty makes the next GetList redraw from the cache.
			MatchListController.isDirty = true;
		}
  	}
}
