/*
 * Shows one Facebook friend in a list entry and acts when it is tapped. Init must run first: it
 * stores the friend, fills in the name and any picture already loaded, and subscribes
 * OnPictureLoaded so that a later download replaces the texture; OnDestroy removes that handler
 * again. A tap sends an invite to an invitable friend, opens the existing challenge against that
 * friend's id, or otherwise starts a new challenge screen.
 */
using UnityEngine;
using TelleTor.GameServer.Models;
using UI.Controllers;

public class FacebookFriendElement : MonoBehaviour
{
	public UILabel name;
	public FacebookFriend fbFriend;
	public UITexture picture;

	public void Init(FacebookFriend friend)
	{
		fbFriend = friend;
		name.text = friend.name;
		if (fbFriend.picture != null)
		{
			picture.mainTexture = fbFriend.picture;
		}

		friend.onPictureLoaded += OnPictureLoaded;		
	}

	void OnDestroy()
	{
		fbFriend.onPictureLoaded -= OnPictureLoaded;
	}

	public void OnPictureLoaded()
	{
		picture.mainTexture = fbFriend.picture;
	}	

	public void FriendClicked()
	{
		if (fbFriend.isInvitableFriend)
		{
			// Colliders are switched off while the invite request runs and are switched back on in
			// its completion callback.
			OpponentFacebookScreenController.OnFacebookClickedChangeColliders(false);
			// open invite screen
			FacebookWrapper.instance.SendFriendInviteRequest(fbFriend, () =>
			                                                 {
				OpponentFacebookScreenController.OnFacebookClickedChangeColliders(true);
			});
		}
		else
		{
			Challenge c;
			if ((c = Challenge.GetChallengeVsFBPlayer(fbFriend.id)) != null)
			{
				ChallengeSystem.Get().SetActiveChallengeObject(c);
				string data = c.ChallengeData;
				if (string.IsNullOrEmpty(data))
				{
					Debug.LogError("Error challenge data is not valid");
				}
				Debug.Log("here is the challenge data : " + data);
				Quiz quiz = Quiz.FromString(data);
				if (quiz == null)
				{
					Debug.LogError("Error quiz data is not valid");
					return;
				}
				ChallengeSystem.Get().SetActiveQuiz(quiz);
				GameInfoScreenController.curChallenge = c;
				HomeScreenController.instance.OnChallengeClicked(c);
			}
			else
			{
				// Open challenge screen				
				OpponentFacebookScreenController.OnFacebookChallengeStart(fbFriend);
			}
		}
	}

}
