/*
 * Switches a leaderboard panel between a Facebook-friends tab and a global tab, and opens an
 * invite popup for a third choice. The scroll views are kept on InitScript.Instance. The
 * FBFriendsLeaderboard and GlobalLeaderboard singletons decide whether a view must be built from a
 * prefab or only shown again. Each enable starts from a clean state on the friends tab.
 * checkTabToReloadData can be called later to retry loading a visible tab that has no data yet.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LeaderBoardManager : MonoBehaviour {

	/// <summary>
	/// Set on each enable, so it points at the most recently enabled manager.
	/// </summary>
	public static LeaderBoardManager Instance;
	/// <summary>
	/// Holds the last name passed to switchLeaderBoard, including invite_user, which leaves the tab
	/// views and buttons as they were.
	/// </summary>
	[HideInInspector] public string selectedTabName;

	void OnEnable () {
		
		Instance = this;
		// Clearing both singletons and destroying the old views makes switchLeaderBoard below take
		// its instantiate branch, so the friends view is built fresh each time the panel opens;
		// the global view is only built when that tab is chosen.
		FBFriendsLeaderboard.Instance = null;
		GlobalLeaderboard.Instance = null;
		Destroy (InitScript.Instance.viewFacebookUser);
		Destroy (InitScript.Instance.viewGlobalPlayer);
		switchLeaderBoard ("facebook_user");
	}
	
	public void checkTabToReloadData () {
		StartCoroutine (checkTabToReloadDataImpl ());
	}

	private IEnumerator checkTabToReloadDataImpl () {
		// After a one second wait, only a view that exists, is active and reports no loaded data
		// gets its scores requested again; hidden tabs are left for switchLeaderBoard to load when
		// shown.
		yield return new WaitForSeconds (1f);
		if (InitScript.Instance.viewFacebookUser != null && InitScript.Instance.viewFacebookUser.activeSelf && FBFriendsLeaderboard.Instance != null && !FBFriendsLeaderboard.Instance.isLoadedData) {
			FBFriendsLeaderboard.Instance.getFriendFBHighScores ();
		}
		if (InitScript.Instance.viewGlobalPlayer != null && InitScript.Instance.viewGlobalPlayer.activeSelf && GlobalLeaderboard.Instance != null && !GlobalLeaderboard.Instance.isLoadedData) {
			GlobalLeaderboard.Instance.getGlobalPlayerHighScores ();
		}
	}

	public void switchLeaderBoard(string leaderboardName) {

		selectedTabName = leaderboardName;

		// A name other than the three handled here only changes selectedTabName.
		if(leaderboardName == "facebook_user") {
			if(InitScript.Instance.viewGlobalPlayer != null) {
				InitScript.Instance.viewGlobalPlayer.SetActive(false);
			}
			// A null singleton is read as having no friends view yet; otherwise the existing view
			// is shown and scores are fetched only if nothing was loaded, else it just rechecks
			// its login button.
			if(FBFriendsLeaderboard.Instance == null) {
				InitScript.Instance.viewFacebookUser = Instantiate(Resources.Load("Prefabs/ScrollViewFBUser"), transform.position, transform.rotation) as GameObject;
				InitScript.Instance.viewFacebookUser.transform.SetParent (transform.Find("Image").transform.Find ("ScrollViewFBUserContainer"), false);
				ObraNor.Util.setRectTranform (InitScript.Instance.viewFacebookUser.GetComponent<RectTransform> (), 0f, 0f, 0f, 0f);
			}
			else {
				if(InitScript.Instance.viewGlobalPlayer != null) {
					InitScript.Instance.viewGlobalPlayer.SetActive(false);
				}
				if(InitScript.Instance.viewFacebookUser != null) {
					InitScript.Instance.viewFacebookUser.SetActive(true);
				} 
				if(!FBFriendsLeaderboard.Instance.isLoadedData) {
					FBFriendsLeaderboard.Instance.getFriendFBHighScores ();
				} else {
					FBFriendsLeaderboard.Instance.checkToHideLoginButton ();
				}
			}

			// One object of each button pair is shown and the other hidden, and the global branch
			// sets all four the other way round.
			gameObject.transform.Find ("Image/ButtonFBFriend").gameObject.SetActive (true);
			gameObject.transform.Find ("Image/ButtonFBFriendActive").gameObject.SetActive (false);
			
			gameObject.transform.Find("Image/ButtonGloblePlayers").gameObject.SetActive(false);
			gameObject.transform.Find("Image/ButtonGloblePlayersActive").gameObject.SetActive(true);
		} else if (leaderboardName == "global_user") {
			if(InitScript.Instance.viewFacebookUser != null) {
				InitScript.Instance.viewFacebookUser.SetActive(false);
			}
			if(GlobalLeaderboard.Instance == null) {
				InitScript.Instance.viewGlobalPlayer = Instantiate(Resources.Load("Prefabs/ScrollViewGlobalUser"), transform.position, transform.rotation) as GameObject;
				// The global view goes into the same container as the friends view, which is why
				// the other view is deactivated first.
				InitScript.Instance.viewGlobalPlayer.transform.SetParent (transform.Find("Image").transform.Find ("ScrollViewFBUserContainer"), false);
				ObraNor.Util.setRectTranform (InitScript.Instance.viewGlobalPlayer.GetComponent<RectTransform> (), 0f, 0f, 0f, 0f);
			} else {
				if(InitScript.Instance.viewGlobalPlayer != null) {
					InitScript.Instance.viewGlobalPlayer.SetActive(true);
				}
				if(InitScript.Instance.viewFacebookUser != null) {
					InitScript.Instance.viewFacebookUser.SetActive(false);
				}
				if(!GlobalLeaderboard.Instance.isLoadedData) {
					GlobalLeaderboard.Instance.getGlobalPlayerHighScores();
				} else {
					GlobalLeaderboard.Instance.checkToHideLoginButton ();
				}
			}
			gameObject.transform.Find ("Image/ButtonFBFriend").gameObject.SetActive (false);
			gameObject.transform.Find ("Image/ButtonFBFriendActive").gameObject.SetActive (true);
			
			gameObject.transform.Find("Image/ButtonGloblePlayers").gameObject.SetActive(true);
			gameObject.transform.Find("Image/ButtonGloblePlayersActive").gameObject.SetActive(false);
		} else if (leaderboardName == "invite_user") {
			// The popup is looked up by name on each call, so the scene needs an object named
			// CanvasGlobal with a child named PopupInviteFriend.
			GameObject _CanvasGlobal = GameObject.Find ("CanvasGlobal");
			GameObject popupInviteFriend = _CanvasGlobal.transform.Find ("PopupInviteFriend").gameObject;
			popupInviteFriend.SetActive (true);
		}
	}


}
