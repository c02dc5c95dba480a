/*
 * Builds the home screen's match list from the server's challenges. GetList blocks overlapping
 * downloads, requests all challenges and passes the result to UpdateListWithChallenges. That
 * method compares the result with the cached currentShownChallenges and rebuilds only when
 * something changed or a rebuild was forced. FillListViewWithListViewItems destroys the old rows
 * and lays out three sections in order: my-turn active matches, opponent-turn active matches and
 * completed matches. It stacks the rows downward and sizes the background to fit. State is shared
 * through the static instance and static flags, so Awake must run before any static method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TelleTor.GameServer;
using TelleTor.GameServer.Models;
using UI.Controllers;

namespace UI.ElementControllers
{
	public class MatchListController : MonoBehaviour
	{
		public int spacing = 88;
 
 		/// <summary>
 		/// This flag is set when a row is clicked or a challenge is replaced. The next GetList then
 		/// redraws from the cached challenges before downloading.
 		/// </summary>
 		public static bool isDirty = false;
 
		public GameObject activeMatchPrefab;
		public GameObject waitingMatchPrefab;
		public GameObject completedMatchPrefab;
 
		public List<MatchListElement> activeList;
		public List<MatchListElement> waitingList;
		public List<MatchListElement> completedList;
 
		public List<Challenge> currentShownChallenges;
 
		public bool isShown = false;
		public bool downloadInProgress = false;
 
		public UIWidget bg;
 
		public System.Action onNotifyMatchListDownloadedDoneDeleg;

		static bool dummyMode = false;
		bool welcomeTextActive = true;

		public static MatchListController instance = null;
		
		void Awake() 
		{
			 // Awake resets the download and visibility flags, so a new instance starts with no
			 // download in progress and rows not drawn.
			 MatchListController.instance = this;
			 downloadInProgress = false;
			 isShown = false;
			 spacing = 88;
		}

 		/// <summary>
 		/// Set by ClearContent, and by a fill skipped while the list is hidden, so the next download
 		/// rebuilds the rows even when the server returns the same challenges as before.
 		/// </summary>
 		public static bool needsRecreateNoMatterWhat = false;
 		
		public static void SetEnabled(bool enabled)
		{
            if (instance == null)
            {
                Debug.LogError("instance is null");
                return;
            }
			// isShown controls FillListViewWithListViewItems; while it is false, rows are not
			// built.
			instance.isShown = enabled;
		}

		public void ClearContent()
		{
			// Unlike ClearList, this keeps the three lists allocated but empty. It forces the next
			// download to rebuild and sets the background to the empty-list height of 284.
			if (instance.activeList != null)
			{
				foreach (var item in instance.activeList)
				{
					if (item.gameObject != null)
  						Destroy(item.gameObject);
				}
				instance.activeList.Clear();
			}
			if (instance.waitingList != null)
			{
				foreach (var item in instance.waitingList)
				{
					if (item.gameObject != null)
  						Destroy(item.gameObject);
				}
				instance.waitingList.Clear();
			}
			if (instance.completedList != null)
			{
				foreach (var item in instance.completedList)
				{
					if (item.gameObject != null)
  						Destroy(item.gameObject);
				}
				instance.completedList.Clear();
			}
			needsRecreateNoMatterWhat = true;
			instance.bg.height = 284;
		}
		
		
		public static void ClearList()
		{
			if (instance.activeList != null)
			{
				foreach (var item in instance.activeList)
				{
					if (item.gameObject != null)
  						Destroy(item.gameObject);
				}
			}
			// The lists are set to null, not emptied. Readers must handle null until the next fill
			// recreates them.
			instance.activeList = null;
			
			if (instance.waitingList != null)
			{
				foreach (var item in instance.waitingList)
				{
					if (item.gameObject != null)
  						Destroy(item.gameObject);
				}
			}
			instance.waitingList = null;
			if (instance.completedList != null)
			{
				foreach (var item in instance.completedList)
				{
					if (item.gameObject != null)
  						Destroy(item.gameObject);
				}
			}
			instance.completedList = null;
		}


        public static bool errorGettingMatchListShown = false;
        /// <summary>
        /// This counts GetList calls that arrive while a download is still running, and it is reset
        /// when a new request starts.
        /// </summary>
        public static int downloadInProgressCounter = 0;
        public static float getListTimeStamp = 0;
		
		public static void GetList()
		{
			if (dummyMode == true)
			{
				return;
			}
			// Example with a stuck download: calls one to four see counters 0 to 3 and only
			// increment. The fifth call sees 4 > 3 and runs DoneDownloadingMatchList, which clears
			// downloadInProgress, so the sixth call starts a new request. While the error alert is
			// showing, the counter is left alone.
			if (instance.downloadInProgress == true)
			{
				Debug.LogWarning("Warning: downloading is in progress ignorinng downloading matchlist.");
 
				if (errorGettingMatchListShown == false)
				{
					if (downloadInProgressCounter > 3)
					{
						Debug.LogError("Error downloading matchlist... timed out logic kicking in");
						instance.DoneDownloadingMatchList();
					}
					
					downloadInProgressCounter++;
				}
				else
				{
					Debug.LogWarning("ignoreed overwrite logic becourse we dont want to get too many error messages displayed at the same time");
				}
				
				return;
			}
			
			getListTimeStamp = Time.time;
			
			// The cached challenges are redrawn first, so a local change shows before the server
			// answers. isDirty stays set when nothing is cached yet.
			if (isDirty == true)
			{
				if (instance.currentShownChallenges != null)
				{
    	         	FillListViewWithListViewItems(instance.currentShownChallenges);
 					isDirty = false;
				}
			}
			downloadInProgressCounter = 0;
			instance.downloadInProgress = true;

			// On timeout, an empty list goes through the success handler. That clears the
			// in-progress flag, and the result is then handled as the server returning zero
			// challenges.
			var action = WorkerAction.CreateTimedOutCallback2_RetAction((challList) =>
			{
				Debug.Log("Match list returned #" + challList.Count + " it took " + (Time.time - getListTimeStamp) + " seconds to do this request");
				instance.DoneDownloadingMatchList();
				UpdateListWithChallenges(challList);
			},
			(cb) =>
			{ 
				Debug.Log("Timed out");
				cb(new List<Challenge>());
			});
			
			GameServerAPI.DoGetAllChallenges(action.intermediateCallback, (e)=>
			{
				// On error, downloadInProgress stays set until the user taps Retry, and the
				// shown-alert flag pauses GetList's stuck-download counter. Retry only clears the
				// flags; the next GetList call makes the new request.
				action.Die();
				
 				Debug.LogError("Error: downloading MatchList :" + e.message + " code = " + e.errorCode);
				errorGettingMatchListShown = true;
				GenericAlert.Show(string.Empty, Texts.CouldNotConnectToServer, "Retry", ()=>
				{
					errorGettingMatchListShown = false;
					instance.DoneDownloadingMatchList();
				});
			});
		}

		void DoneDownloadingMatchList()
		{
			// The listener is notified before the in-progress flag is cleared.
			if (onNotifyMatchListDownloadedDoneDeleg != null)
			{
				onNotifyMatchListDownloadedDoneDeleg();
			}
			downloadInProgress = false;
		}
        
        public static void UpdateChallengeInList(Challenge ch)
		{
			if (instance == null)
				return;
				
			if (instance.currentShownChallenges == null)
				return;
			
			if (instance.currentShownChallenges.Count == 0)
			{
				return;
			}
 			
			// Matching is by ChallengeId, and SingleOrDefault allows at most one cached challenge
			// with that id. The new challenge replaces the old one at the same index, the rows are
			// destroyed, and isDirty makes the next GetList redraw from the cache.
			var firstItem = instance.currentShownChallenges.SingleOrDefault(x => x.ChallengeId == ch.ChallengeId);
			if (firstItem == null)
				return;
				
			var indexNr = instance.currentShownChallenges.IndexOf(firstItem);
			
			instance.currentShownChallenges[indexNr] = ch;
			isDirty = true;
			ClearList();
		}
 
		public static int numberOfTimesWeUpdated = 0;
 
		static void UpdateListWithChallenges(List<Challenge> challList)
		{
			bool needsToUpdate = false;
			
			// Lists of the same length are compared position by position with Equals, so a change
			// in order alone also causes a rebuild. Lists of different lengths always cause one.
			if (challList.Count == instance.currentShownChallenges.Count)
			{
				for (int i = 0; i < challList.Count; i++)
				{
					if (challList[i].Equals(instance.currentShownChallenges[i]) == false)
					{
						needsToUpdate = true;
					}
				}
			}
			else
			{
				needsToUpdate = true;
			}
			
			if (needsRecreateNoMatterWhat)
			{
				Debug.LogWarning("recreate no matter what");
				needsToUpdate = true;
				needsRecreateNoMatterWhat = false;
			}
 			
			if (needsToUpdate == true)
			{
				numberOfTimesWeUpdated++;
				
 				instance.currentShownChallenges = challList;
				FillListViewWithListViewItems(challList);
			}
			else
			{
				// With no change, the listener is still told whether this counts as a first
				// result. An unchanged empty answer while the counter is 0 raises the counter to
				// 1, so it is reported as first.
				if ((numberOfTimesWeUpdated == 0) && (challList.Count == 0))
				{
					numberOfTimesWeUpdated++; 
				}
				if (OnWantToFillListWithItems != null)
				{
					OnWantToFillListWithItems(numberOfTimesWeUpdated == 1, challList.Count);
				}
			}
		}
		
		
		/// <summary>
		/// Optional hook called with (is first update, challenge count). In
		/// FillListViewWithListViewItems a false return cancels the rebuild; in the unchanged path
		/// of UpdateListWithChallenges its result is ignored.
		/// </summary>
		public static Func<bool, int, bool> OnWantToFillListWithItems = null;
		
		/// <summary>
		/// Builds no rows while the list is hidden, and has the next download rebuild them even when
		/// it returns the cached challenges.
		/// </summary>
		static void FillListViewWithListViewItems(List<Challenge> challList)
		{
			if (instance.isShown == false)
			{
				needsRecreateNoMatterWhat = true;
				return;
			}

			if (OnWantToFillListWithItems != null)
			{
				// On the rebuild path the counter has just been incremented, so <= 1 means this is
				// the first drawn result.
				bool shouldFillListWithItem = OnWantToFillListWithItems(numberOfTimesWeUpdated <= 1, challList.Count);
				
				if (shouldFillListWithItem == false)
					return;
			}
			
			
			float startTime = Time.time;
			
			Debug.Log("FillListViewWithListViewItems start");
			
			ClearList();
			
			instance.activeList = new List<MatchListElement>();
			
			int totalNumberOfItems = 0;
			float offset = 0;
			// The base height of 144 plus the summed row heights becomes the background height.
			float totalHeight = 144;
			
			
			foreach (var ch in challList)
			{
				// Section one: active matches where it is the player's turn.
				if (!ch.MyTurn || ch.State != ChallengeState.Active)
					continue; 
				var obj = CreateChallengePrefab(ref offset, totalNumberOfItems, ch, instance.activeMatchPrefab);
				instance.activeList.Add(obj);
				totalNumberOfItems++;
			}
			
			if (instance.activeList.Count > 0)
			{
				instance.activeList[0].SetAsTop();
				instance.activeList[instance.activeList.Count - 1].SetAsBottom();
			}
			
			
			
			int counter = 0;
			instance.waitingList = new List<MatchListElement>();
			foreach (var ch in challList)
			{
				// Section two: active matches waiting on the opponent.
				if (ch.MyTurn || ch.State != ChallengeState.Active)
					continue;
				if (counter == 0)
					totalNumberOfItems++;
				counter++;
				
				var obj = CreateChallengePrefab(ref offset, totalNumberOfItems, ch, instance.waitingMatchPrefab);
				
				instance.waitingList.Add(obj);
				totalNumberOfItems++;
			}
			
			if (instance.waitingList.Count > 0)
			{
				instance.waitingList[0].SetAsTop();
				instance.waitingList[instance.waitingList.Count - 1].SetAsBottom();
			}
			
			counter = 0;
			bool hasShowedAWinnderDialogThisTime = false;
			instance.completedList = new List<MatchListElement>();
			foreach (var ch in challList)
			{
				// Section three: every completed challenge, whoever's turn it is.
				if (ch.State != ChallengeState.Completed)
					continue;
				if (counter == 0)
					totalNumberOfItems++;
				counter++;
				if (hasShowedAWinnderDialogThisTime == false)
				{
					// ShowFinalScoreWithDataCheck is called for each completed challenge until its
					// first callback sets the flag.
					UIController.instance.ShowFinalScoreWithDataCheck(()=>
					{
						hasShowedAWinnderDialogThisTime = true;
					},()=>
					{
						//loading is done...
					}, ch);
				}
				var obj = CreateChallengePrefab(ref offset, totalNumberOfItems, ch, instance.completedMatchPrefab);
 				instance.completedList.Add(obj);
				totalNumberOfItems++;
			}

			if (instance.completedList.Count > 0)
			{
				instance.completedList[0].SetAsTop();
				instance.completedList[instance.completedList.Count - 1].SetAsBottom();
		 	}
			
			
			// Only the last row of the lowest non-empty section hides its divider, so the list
			// ends without a trailing line.
			if (instance.completedList.Count > 0)
			{
				instance.completedList[instance.completedList.Count - 1].SetDeviderActive(false);
			}
			else if (instance.waitingList.Count > 0)
			{
				instance.waitingList[instance.waitingList.Count - 1].SetDeviderActive(false);
			}
			else if (instance.activeList.Count > 0)
			{
				instance.activeList[instance.activeList.Count - 1].SetDeviderActive(false);
			}
			
			// Example: no rows with the welcome text active gives 144 + 140 = 284, the same height
			// ClearContent sets. Two rows 100 high would give 344 instead.
			if ((offset == 0) && (instance.welcomeTextActive == true))
			{
				offset = 140;
			}
			
			totalHeight = totalHeight + offset;
			instance.bg.height = (int)(totalHeight);

			Debug.Log("FillListViewWithListViewItems end took time = " + (Time.time - startTime));
		}
		
		public void SetWelcomeTextActive(bool _textActive)
		{
			
			welcomeTextActive = _textActive;
		}
		
		/// <summary>
		/// Row height comes from the prefab's ListItemDef. The row is placed at -offset and the
		/// offset grows by that height. Example: heights 80 and 96 place rows at y 0 and -80,
		/// leaving the offset at 176.
		/// </summary>
		static MatchListElement CreateChallengePrefab(ref float nextAvailableOffset, int counter, Challenge ch, GameObject prefab)
		{
			var go = GameObject.Instantiate(prefab) as GameObject;
			// Assigning transform.parent keeps the world position, so the local position and scale
			// are set right after.
			go.transform.parent = instance.transform;
			
			var def = prefab.GetComponent<ListItemDef>();
			var yPos = -nextAvailableOffset;
 			nextAvailableOffset += def.height;
			
			go.transform.localPosition = new Vector3(0, yPos, 0);
			go.transform.localScale = Vector3.one;
			
			var element = go.GetComponent<MatchListElement>();
			element.UpdateDataBasedOnChallenge(ch);
			element.SetAsMiddle();
			
			return element;
		}
	}
}
