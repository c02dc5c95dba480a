/*
 * Drives the screen that lists the player's Facebook friends who already play, so one can be
 * challenged. Each activation resets the scroll position, destroys rows from the previous visit
 * and asks FacebookWrapper for the friends who play. The reply is kept until the loading indicator
 * has shown for its minimum time, and then rows are stacked downward under friendsParent. The
 * `working` flag is set for the length of each request. While it is set, going back and starting a
 * second challenge are refused. The friend row elements reach this controller through the static
 * `instance`, which is set in Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UI.ElementControllers;
using Helpers;
using TelleTor.GameServer;
using TelleTor.GameServer.Models;

namespace UI.Controllers
{
	public class OpponentFacebookScreenController : NewGameBaseController {

		/// <summary>
		/// Friend data from the last fetch. Only friendsPlaying is filled in this class. The other
		/// two lists are only cleared here, or read by UpdateFriendsInvitable.
		/// </summary>
		List<FacebookFriend> friendsPlaying;
		List<FacebookFriend> friendsInvitable;
		List<FacebookFriend> friendsSearched;

		public GameObject prefabFacebookFriend;
		public GameObject prefabFriendTitle;
		public GameObject prefabFriendTitleWSearch;

		public List<GameObject>instantiatedPlayingFriends;
		public List<GameObject>instantiatedInvitableFriends;

		public GameObject searchFieldObject;

		public Transform dragObject;

		/// <summary>
		/// Parent transform of every row. Rows are placed at negative y offsets under it.
		/// friendsParentStartPos keeps its starting local position so each activation can scroll
		/// back to the top.
		/// </summary>
		public Transform friendsParent;
		public Vector3 friendsParentStartPos;
		/// <summary>
		/// Running count of rows that have been created. friendsPlayingAmount keeps the count after
		/// the playing section, so the invitable section can restart counting from there.
		/// </summary>
		public int friendsCounter;
		public int friendsPlayingAmount;

		private readonly float listItemsOffsetX = 12.0f;

		public static OpponentFacebookScreenController instance;

		/// <summary>
		/// Total height of the playing section, including the search row. Invitable rows start
		/// below it.
		/// </summary>
		public float friendsOffset = 0.0f;

		public UIWidget scrollViewBackground;

		public bool weNeedToDoASearch = false;
		public string strLastSearch;
		public float timeLastSearch = 0.0f;

		public GameObject loadingContainer;
		public LoadingIndicator loadingIndicator;

		bool working;

		void Awake() {
			instance = this;
			// The start position is captured once, before any scrolling, so that OnActivating can
			// restore it later.
			friendsParentStartPos = friendsParent.transform.localPosition;
		}

		//Called by the UIController
		public override void OnActivating(System.Action onDone) {
			base.OnActivating(onDone);
			friendsParent.transform.localPosition = friendsParentStartPos;
			dragObject.gameObject.SetActive(true);
			friendsCounter = 0;

			if(searchFieldObject != null) {
				Destroy(searchFieldObject);
				searchFieldObject = null;
			}

			// A non-null list means an earlier visit built rows. Those rows and lists are
			// discarded before the new fetch.
			if(friendsPlaying != null) {
				friendsPlaying.Clear();
				if(friendsInvitable != null) friendsInvitable.Clear();
				if(friendsSearched != null) friendsSearched.Clear();
				ClearFriendsPlaying();
			}

			Debug.Log("Fetching facebook friends..");

			loadingContainer.SetActive(true);
			loadingIndicator.Show();

			// Placeholder background height used while loading. UpdateFriendsPlaying replaces it
			// with the real list height.
			scrollViewBackground.height = 262;

			working = true;
			FacebookWrapper.instance.GetListOfFriendsPlaying((List<FacebookFriend>ply)  => {
				friendsPlaying = ply;

				// Waits until the spinner has been visible long enough before the list is built
				// and `working` is released.
				loadingIndicator.EnsureShowedAtLeastSomeTime(() => {
					loadingContainer.SetActive(false);
					UpdateFriendsPlaying();
					working = false;
				});
			}, () => {
				working = false;
				Debug.LogError("Error getting facebook list");
				// On failure the alert callback calls GoBack, which only proceeds now that
				// `working` is false again.
				GenericAlert.Show("Problem occured while getting friends", () => GoBack());
			});
		}

		public override void OnHiding (System.Action onDone) {
			base.OnHiding(onDone);
			dragObject.gameObject.SetActive(false);
		}

		GameObject CreateFacebookFriendElement(FacebookFriend fbf, float offset) {
			GameObject obj = Instantiate(prefabFacebookFriend) as GameObject;
			obj.transform.parent = friendsParent;
			obj.transform.localScale = Vector3.one;
			// Rows share the x inset and are placed downward by `offset`, because local y grows
			// upward.
			obj.transform.localPosition = Vector3.zero + new Vector3(listItemsOffsetX, -offset, 0.0f);
			obj.transform.localRotation = Quaternion.identity;
			
			FacebookFriendElement elem = obj.GetComponent<FacebookFriendElement>();
			elem.Init(fbf);
			return obj;
		}

		GameObject CreateTitleElement(string text, float offset) {
			GameObject obj = Instantiate(prefabFriendTitle) as GameObject;
			obj.transform.parent = friendsParent;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero + new Vector3(listItemsOffsetX, -offset, 0.0f);
			obj.transform.localRotation = Quaternion.identity;

			UILabel lbl = obj.GetComponentInChildren<UILabel>();
			lbl.text = text;
			return obj;
		}

		GameObject CreateTitleWSearchElement(float offset) {
			GameObject obj = Instantiate(prefabFriendTitleWSearch) as GameObject;
			obj.transform.parent = friendsParent;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero + new Vector3(listItemsOffsetX, -offset, 0.0f);
			obj.transform.localRotation = Quaternion.identity;


			// The search row's click is routed to OnSearchClickedEvent, which opens the separate
			// screen for searching other friends.
			NGUIButtonEventRouter router = obj.GetComponent<NGUIButtonEventRouter>();
			router.onClickedDelegate = OnSearchClickedEvent;

			return obj;
		}

		void ClearFriendsPlaying() {
			if(instantiatedPlayingFriends != null && instantiatedPlayingFriends.Count > 0) {
				foreach(GameObject gObj in instantiatedPlayingFriends) {
					Destroy(gObj);
				}
			}
			// A fresh list replaces the old one, so the destroyed objects are not referenced
			// again.
			instantiatedPlayingFriends = new List<GameObject>();

			if(searchFieldObject != null) {
				Destroy(searchFieldObject);
				searchFieldObject = null;
			}
		}

		void UpdateFriendsPlaying() {
			// Layout starts 40 units below the parent. Each row then adds its own ListItemDef
			// height. For example, say the title is 60 high, two friends are 150 each and the
			// search row is 80: the search row sits at 340, and friendsOffset becomes 480.
			float offset = 40.0f;

			ClearFriendsPlaying();

			Debug.Log("Updating friends playing.");

			// The "Friends who are playing" title appears only when at least one friend was
			// returned. The search row below is added even when the list is empty.
			if(friendsPlaying != null && friendsPlaying.Count > 0) {
				GameObject title = CreateTitleElement("Friends who are playing", offset);

				ListItemDef listItem = title.GetComponent<ListItemDef>();
				float frameHeight = listItem.height;
				offset += frameHeight;

				instantiatedPlayingFriends.Add(title);
				friendsCounter++;
			}

			foreach(FacebookFriend friend in friendsPlaying) {

				GameObject friendObj = CreateFacebookFriendElement(friend, offset);

				ListItemDef listItem = friendObj.GetComponent<ListItemDef>();
				float frameHeight = listItem.height;
				offset += frameHeight;

				instantiatedPlayingFriends.Add(friendObj);
				friendsCounter ++;
			}

			// Pictures are loaded after the rows exist, so each row's element can show its picture
			// once it arrives.
			StartCoroutine(LoadFriendPictures(friendsPlaying));


			searchFieldObject = CreateTitleWSearchElement(offset);
			ListItemDef listItemSearch = searchFieldObject.GetComponent<ListItemDef>();

			float frameHeightSearch = listItemSearch.height;
			offset += frameHeightSearch;
			instantiatedPlayingFriends.Add(searchFieldObject);
			friendsCounter++;

			friendsOffset = offset;
			// The scroll background is sized to the full content height, so dragging covers
			// exactly the built rows.
			scrollViewBackground.height = (int)friendsOffset;

			friendsPlayingAmount = friendsCounter;
		}

		void UpdateFriendsInvitable(int maxAmount) {
			UpdateFriendsInvitableList(maxAmount, friendsInvitable);
		}

		void UpdateFriendsInvitableList(int maxAmount, List<FacebookFriend> list) {
			// Counting restarts from the playing section, so rebuilding invitable rows does not
			// inflate friendsCounter.
			friendsCounter = friendsPlayingAmount;

			if(instantiatedInvitableFriends != null && instantiatedInvitableFriends.Count > 0) {
				foreach(GameObject gObj in instantiatedInvitableFriends) {
					Destroy(gObj);
				}
			}
			instantiatedInvitableFriends = new List<GameObject>();

			int counter = 0;
			Debug.Log("Updating friends invitable. " + list.Count);

			// Invitable rows continue below the playing section and the search row. Each takes a
			// fixed 150 units instead of reading its ListItemDef height.
			float offset = friendsOffset;

			foreach(FacebookFriend friend in list) {

				// At most maxAmount items are added; zero or less means no limit.
				if(maxAmount > 0 && counter >= maxAmount) break;

				
				GameObject friendObj = CreateFacebookFriendElement(friend, offset);
				offset += 150.0f;

				instantiatedInvitableFriends.Add(friendObj);
				friendsCounter ++;

				counter ++;
			}

			StartCoroutine(LoadFriendPictures(list));
		}

		IEnumerator LoadFriendPictures(List<FacebookFriend> list) {
			// Pictures are fetched one after another. Each GetPicture coroutine finishes before
			// the next starts, and the whole list is fetched even when fewer rows were shown.
			foreach(FacebookFriend fbf in list) {
				yield return StartCoroutine(fbf.GetPicture());
			}
		}

		//Invoked from the facebook friend element when disabling or enabling button level changing colliders
		public static void OnFacebookClickedChangeColliders(bool enabled) {
			// Turns on or off the colliders of the UIPanel on this controller's object, which is
			// found through the static instance.
			Panel.SetColliders(instance.GetComponent<UIPanel>(), enabled);
		}


		//Invoked from the facebook friend element when the challenge starts
		public static void OnFacebookChallengeStart(FacebookFriend friend) {
			OpponentFacebookScreenController opc = instance;
			if(opc == null) Debug.LogError("Error casting");

			if(opc.working) {
				Debug.LogError("Cannot start 2 requets at once");
				return;
			}

			// The friend's id is sent as the receiver's user name for the new game.
			string receiverUserName = friend.id;
			opc.working = true;

			// On success the game info screen opens. On failure an alert is shown, and dismissing
			// it returns to the main screen.
			DoStartNewGame(receiverUserName,
				() => { //success
					opc.working = false;
					UIController.instance.GotoGameInfoScreen(false, false, false);
				}, 
				(Error e) => { //error
					opc.working = false;
					Debug.LogError("Could not start the game vs that opponent: " + e.message);
					GenericAlert.Show("Could not start game", () => UIController.instance.BackToMain());
				});
		}

		void OnSearchClickedEvent() {
			UIController.instance.GotoSearchOtherFriendsScreen();
		}

		public void GoBack() {
			if(working) {
				Debug.LogError("Ignored going back becourse we are working right now");
				return;
			}
			UIController.instance.BackToMain();
		}

		public override System.Action GetLeftButtonDelegate()
		{
			// The left header button uses GoBack, so it is also blocked while a request is
			// running.
			return GoBack;
		}

	}
}
