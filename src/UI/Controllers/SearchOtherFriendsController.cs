/*
 * Drives the screen for searching the player's invitable Facebook friends by name. On activation
 * it clears the search text and runs a forced empty search, which shows results only if a list
 * from an earlier visit is still held. It then fetches the invitable list, and the last search
 * string is applied again once the list arrives. Searches are throttled to one per second. A
 * request made too early, or before any list is available, sets weNeedToDoASearch, and Update
 * retries it with the latest text. At most six matches are shown as rows under friendsParent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UI.ElementControllers;
using Helpers;
using TelleTor.GameServer;
using TelleTor.GameServer.Models;

namespace UI.Controllers
{

	public class SearchOtherFriendsController : NewGameBaseController {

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

		public Transform friendsParent;
		public Vector3 friendsParentStartPos;
		public int friendsCounter;
		public int friendsPlayingAmount;

		private readonly float listItemsOffsetX = 12.0f;

		public static SearchOtherFriendsController instance;

		/// <summary>
		/// Set to 50 at the start of each search result build. It is the y offset of the first
		/// result row.
		/// </summary>
		public float friendsOffset = 0.0f;

		public UIWidget scrollViewBackground;


		/// <summary>
		/// Set when a search could not run yet. Update checks it each frame and retries the search
		/// once a second has passed since timeLastSearch.
		/// </summary>
		public bool weNeedToDoASearch = false;
		public string strLastSearch;
		public float timeLastSearch = 0.0f;

		public UIInput searchInput;
		public FacebookFriendSearchElement searchElement;

		void Awake() {
			instance = this;
			friendsParentStartPos = friendsParent.transform.localPosition;
		}

		bool working;

		//Called by the UIController
		public override void OnActivating(System.Action onDone) {
			base.OnActivating(onDone);
			friendsParent.transform.localPosition = friendsParentStartPos;
			dragObject.gameObject.SetActive(true);
			friendsCounter = 0;

			Debug.Log("Fetching facebook friends..");
			// The search text is reset before the first OnSearchClicked, so the forced search
			// matches every name in any list still held.
			strLastSearch = string.Empty;
			searchInput.value = string.Empty;
			scrollViewBackground.gameObject.SetActive(false);
			OnSearchClicked(strLastSearch, true);

			// `working` is raised after that first search, because OnSearchClicked does nothing
			// while it is set.
			working = true;
			FacebookWrapper.instance.GetListOfFriendsInvitable((List<FacebookFriend> inv) => {
				friendsInvitable = inv;
				working = false;

				// Only a text entered during the fetch is searched again. With an empty string,
				// rows are not rebuilt here.
				if(!string.IsNullOrEmpty(strLastSearch)) {
					OnSearchClicked(strLastSearch, true);
				}
			}, () => {
				working = false;
				Debug.LogError("Error searching");
			});

			// The search element's submit callback is replaced on each activation, so there is
			// only one callback.
			searchElement.onSubmit = OnSearchClicked;
			searchInput.EnsureSelected();
		}

		public override void OnHiding (System.Action onDone) {
			base.OnHiding(onDone);
			dragObject.gameObject.SetActive(false);
		}

		GameObject CreateFacebookFriendElement(FacebookFriend fbf, float offset) {
			GameObject obj = Instantiate(prefabFacebookFriend) as GameObject;
			obj.transform.parent = friendsParent;
			obj.transform.localScale = Vector3.one;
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

			FacebookFriendSearchElement titleSearchElement = obj.GetComponent<FacebookFriendSearchElement>();
			// Submits from this row element run the same throttled OnSearchClicked.
			titleSearchElement.onSubmit = OnSearchClicked;
			return obj;
		}

		void UpdateFriendsInvitable(int maxAmount) {
			UpdateFriendsInvitableList(maxAmount, friendsInvitable);
		}

		void UpdateFriendsInvitableList(int maxAmount, List<FacebookFriend> list) {
			friendsCounter = friendsPlayingAmount;

			if(instantiatedInvitableFriends != null && instantiatedInvitableFriends.Count > 0) {
				foreach(GameObject gObj in instantiatedInvitableFriends) {
					Destroy(gObj);
				}
			}

			instantiatedInvitableFriends = new List<GameObject>();

			int counter = 0;
			Debug.Log("Updating friends invitable. " + list.Count);

			// Results start 50 units below the parent and each row adds 150. For example, six
			// matches end at 50 + 6*150 = 950, and that becomes the background height.
			friendsOffset = 50.0f;
			float offset = friendsOffset;

			GameObject lastAddedObject = null;

			foreach(FacebookFriend friend in list) {

				if(maxAmount > 0 && counter > maxAmount) break;
				
				GameObject friendObj = CreateFacebookFriendElement(friend, offset);
				lastAddedObject = friendObj;
				offset += 150.0f;

				instantiatedInvitableFriends.Add(friendObj);
				friendsCounter ++;
				counter ++;

				// With maxAmount 6 this stops after the sixth row. The earlier check on counter >
				// maxAmount is therefore never the one that ends the loop.
				if(counter >= maxAmount) break;
			}

			StartCoroutine(LoadFriendPictures(list));

			scrollViewBackground.height = (int)(offset);
			// The background is shown only when at least one row was built, so an empty search
			// leaves nothing visible.
			scrollViewBackground.gameObject.SetActive(counter > 0);

			//dissable the divider so that we dont see it 

			if(lastAddedObject!=null) {
				lastAddedObject.GetComponent<SearchOpponentListItem>().devider.gameObject.SetActive(false);
			}
		}

		IEnumerator LoadFriendPictures(List<FacebookFriend> list) {
			// Pictures are fetched one at a time for every match, including any beyond the six
			// rows built.
			foreach(FacebookFriend fbf in list) {
				yield return StartCoroutine(fbf.GetPicture());
			}
		}

		//Invoked from the facebook friend element when disabling or enabling button level changing colliders
		public static void OnFacebookClickedChangeColliders(bool enabled) {
			Panel.SetColliders(instance.GetComponent<UIPanel>(), enabled);
		}


		//Invoked from the facebook friend element when the challenge starts
		public static void OnFacebookChallengeStart(FacebookFriend friend) {
			// Unlike the playing-friends screen, this does not check or set `working`, and on
			// failure it only logs.
			DoStartNewGame(friend.id,
				() => { //success
					UIController.instance.GotoGameInfoScreen(false, false, false);
				}, 
				(Error e) => { //error
					Debug.LogError("Could not start the game vs that opponent: " + e.message);
				});
		}

		void OnSearchClicked(string searchString, bool force) {
			// The latest text is stored before any other check, so a deferred retry uses what was
			// typed last.
			strLastSearch = searchString;

			if(working) {
				Debug.LogError("Error we cannot change view data when working.");
				return;
			}
			// force skips the one second throttle. For example, with the last search at t=10.0,
			// typing at t=10.3 only sets weNeedToDoASearch, and Update runs it after t=11.0.
			if(force || Time.time - timeLastSearch > 1.0f) {
				if(friendsInvitable != null && friendsInvitable.Count > 0) {
					Debug.Log("Searching for: " + searchString);
					timeLastSearch = Time.time;
					// Matching is a case-insensitive substring test on the friend's name. For
					// example, "an" matches "Daniel" and "ANNA".
					friendsSearched = friendsInvitable.Where(x => x.name.ToLower().Contains(searchString.ToLower())).ToList();
					UpdateFriendsInvitableList(6, friendsSearched);
					weNeedToDoASearch = false;
					return;
				} 
			}
			// Reached when the search was throttled, or when the invitable list is null or empty.
			// In the empty case Update keeps retrying every frame until a list arrives.
			weNeedToDoASearch = true;
		}

		void Update() {
			if(weNeedToDoASearch) {
				if(Time.time - timeLastSearch > 1.0f) {
					OnSearchClicked(strLastSearch, false);
				}
			}
		}

		public static void ScrollSearchToTop() {
			// Moves the list up by the search row's distance below the parent's origin, so that
			// row lands where the list started.
			instance.friendsParent.localPosition = instance.friendsParentStartPos + new Vector3(0.0f, Mathf.Abs(instance.searchFieldObject.transform.localPosition.y), 0.0f);
		}

	}



}
