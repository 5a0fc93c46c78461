/*
 * Builds the global leaderboard list for the current level, following the same request-and-parse
 * flow as FBFriendsLeaderboard but asking the ContactNative plugin for global player scores
 * through getGloblalPlayerHighScoreUnity. The reply passed to displayFacebookUser updates
 * InitScript's meInfo from my_score and turns each friends entry into a row. Avatars load in
 * coroutines and land by slot in listItemFBUser. Panels for the connect reminder, loading and no
 * internet are switched as the request starts, succeeds or fails.
 */
using UnityEngine;
using System;

using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Facebook.MiniJSON;
using GameSlyce;

public class GlobalLeaderboard : MonoBehaviour {
	/// <summary>
	/// Assigned in Start, so it stays null until a GlobalLeaderboard has started.
	/// </summary>
	public static GlobalLeaderboard Instance;
	public ListItemFacebookUser listItemFBUserRef;
	public GameObject listItemFBUserContainer;
	public GameObject remindConnectFb;
	public GameObject noInternetConnection;
	public SkeletonAnimation loadingAnimation;

	public Sprite bg_rect_name_1;
	public Sprite bg_rect_name_2;
	public Sprite bg_rect_name_3;
	public Sprite bg_rect_name_4;

	public Sprite circle_order_number_1;
	public Sprite circle_order_number_2;
	public Sprite circle_order_number_3;
	public Sprite circle_order_number_4;

	/// <summary>
	/// Slot 0 holds the player's row and slot i + 1 holds the entry at position i in friends.
	/// Dotted separators are not stored.
	/// </summary>
	List<ListItemFacebookUser> listItemFBUser = new List<ListItemFacebookUser>();

	private delegate void LoadPictureCallback (Texture2D texture, int index);

	[HideInInspector]
	public bool isLoadedData = false;
	/// <summary>
	/// Makes the first displayFacebookUser after connectFacebook also request
	/// getBestUserFBOnLevelMapUnity with "life".
	/// </summary>
	private bool isLoadDataFromConnectButton = false;

	// Use this for initialization
	void Start () {
		Instance = this;
		getGlobalPlayerHighScores ();
	}

	public void getGlobalPlayerHighScores(){
		// Needs a non-empty user id; otherwise only the connect reminder is shown and nothing is
		// requested.
		if (InitScript.Instance.meInfo.idUser != null && InitScript.Instance.meInfo.idUser != string.Empty) {
			//call plugin function		
			Assets.Plugins.ContactNative.ContactNative.getGloblalPlayerHighScoreUnity (InitScript.Instance.meInfo.idUser, "level_" + LevelManager.Instance.currentLevel);

			remindConnectFb.gameObject.SetActive (false);
			loadingAnimation.gameObject.SetActive (true);
			noInternetConnection.SetActive (false);

		}else{
			//Show Connect Button
			remindConnectFb.gameObject.SetActive (true);
		}
	}

	public void checkToHideLoginButton(){
		// Hides just the reminder once an id exists, leaving the loading and no-internet panels
		// alone.
		if (InitScript.Instance.meInfo.idUser != null && InitScript.Instance.meInfo.idUser != string.Empty) {
			remindConnectFb.gameObject.SetActive (false);
		}
	}

	public void displayFacebookUser(string jsonStr){
		// Only the first reply that builds rows counts. Later calls return here, which also skips
		// the follow-up request at the end.
		if (listItemFBUser.Count > 0) {
			return;
		}
		// A null string, or a value that isn't a JSON object, skips the whole block, so the
		// panels, the buttons and isLoadedData stay untouched.
		if (jsonStr != null && Json.Deserialize(jsonStr) is Dictionary<string, object> dict) {
			isLoadedData = true;

			remindConnectFb.gameObject.SetActive (false);
			loadingAnimation.gameObject.SetActive (false);
			noInternetConnection.SetActive (false);

			setActiveButton(true);
			// Close is looked up next to the parent, under the grandparent, and is optional.
			if (this.gameObject.transform.parent.transform.parent.transform.Find ("Close") != null) {
				this.gameObject.transform.parent.transform.parent.transform.Find ("Close").gameObject.SetActive (true);
			}

			// The object must hold my_score and friends, each with the keys read below, or this
			// throws.
			// my score
			Dictionary<string, object> MyScore = dict ["my_score"] as Dictionary<string, object>; 

			InitScript.Instance.meInfo.idUser = System.Convert.ToString(MyScore["id"]);
			InitScript.Instance.meInfo.urlAvatar = System.Convert.ToString(MyScore["avatar"]);
			InitScript.Instance.meInfo.name = System.Convert.ToString(MyScore["name"]);
			string temp = System.Convert.ToString(MyScore["score"]);
			InitScript.Instance.meInfo.score = Util.convertStringToInt(temp);

			temp = System.Convert.ToString(MyScore["star"]);
			InitScript.Instance.meInfo.star = Util.convertStringToInt(temp);

			temp = System.Convert.ToString(MyScore["order_number"]);
			InitScript.Instance.meInfo.orderNumber = Util.convertStringToInt(temp);

			// Row -1 is the player. createListItemFBUser reads its rank from meInfo.orderNumber,
			// which is why that field is set just above.
			createListItemFBUser(InitScript.Instance.meInfo.idUser, "(You) " + InitScript.Instance.meInfo.name, -1, InitScript.Instance.meInfo.score,InitScript.Instance.meInfo.star, InitScript.Instance.meInfo.urlAvatar);
			StartCoroutine(loadFBUserPicRoutine(InitScript.Instance.meInfo.urlAvatar, callBackLoadFBUserImage, 0));


			// data array
			List<object> list = dict ["friends"] as List<object>; 

			for (int i = 0; i < list.Count; i++) {

				string item_id = System.Convert.ToString (((Dictionary<string, object>)list [i]) ["id"]);
				string item_name = System.Convert.ToString (((Dictionary<string, object>)list [i]) ["name"]);
				string item_url = System.Convert.ToString (((Dictionary<string, object>)list [i]) ["avatar"]);

				temp = System.Convert.ToString (((Dictionary<string, object>)list [i]) ["order_number"]);
				int item_order = Util.convertStringToInt(temp);

				temp = System.Convert.ToString (((Dictionary<string, object>)list [i]) ["score"]);
				int item_score = Util.convertStringToInt(temp);

				temp = System.Convert.ToString (((Dictionary<string, object>)list [i]) ["star"]);
				int item_star = Util.convertStringToInt(temp);

				// When the final entry ranks above 10, a dotted row is added ahead of it: ranks 1,
				// 2, 3, 240 give 1, 2, 3, dots, 240. The dotted row isn't stored, so index i + 1
				// still names this entry's slot.
				if (i == list.Count - 1 && item_order > 10) {
					createListItemFBUser(string.Empty, string.Empty, item_order, item_score, item_star, item_url);
				}

				createListItemFBUser(item_id, item_name, item_order, item_score, item_star, item_url);
				StartCoroutine(loadFBUserPicRoutine(item_url, callBackLoadFBUserImage, (i + 1)));
			}
		} 
		// Also runs when parsing failed, as long as the list was still empty.
		if (isLoadDataFromConnectButton == true) {
			Assets.Plugins.ContactNative.ContactNative.getBestUserFBOnLevelMapUnity (InitScript.Instance.meInfo.idUser, "life");
			isLoadDataFromConnectButton = false;
		}
	}

	private void createListItemFBUser(string id, string fName, int numOrder, int score, int starCount, string url = ""){
		ListItemFacebookUser item = Instantiate(listItemFBUserRef);

		// An empty id and an empty name together build only the dotted row: its info is hidden, it
		// is parented, and it is never added to listItemFBUser.
		if(id == string.Empty && fName == string.Empty){
			item.hideAllInfoExceptName ();
			item.transform.SetParent(listItemFBUserContainer.transform, false);
			item.txtName.text = ".................................";
			return;
		}

		item.fId = id;
		item.picUrl = url;
		// Only rank 1 gets the "(No.1) " prefix before its name.
		if (numOrder == 1) {
			item.txtName.text = "(No." + numOrder + ") " + fName;
		} else {
			item.txtName.text = fName;
		}
		switch (numOrder) {
		case -1:
			item.gameObject.GetComponent<Image> ().sprite = bg_rect_name_3;
			item.bgNumber.sprite = circle_order_number_3;
			break;
		case 1:
			item.gameObject.GetComponent<Image> ().sprite = bg_rect_name_2;
			item.bgNumber.sprite = circle_order_number_2;
			break;
		case 2:
			item.gameObject.GetComponent<Image> ().sprite = bg_rect_name_4;
			item.bgNumber.sprite = circle_order_number_4;
			break;
		case 3:
			item.gameObject.GetComponent<Image> ().sprite = bg_rect_name_4;
			item.bgNumber.sprite = circle_order_number_4;
			break;

		default:
			item.gameObject.GetComponent<Image> ().sprite = bg_rect_name_1;
			item.bgNumber.sprite = circle_order_number_1;
			break;
		}

		// With worldPositionStays false, the row keeps the prefab's local layout inside the
		// container.
		item.transform.SetParent(listItemFBUserContainer.transform, false);

		item.setStarCount (starCount);
		item.setScore (score);

		// Above 99 the rank shows as, for example, "120." with the badge hidden; 99 and below show
		// as plain digits on the badge.
		if (numOrder == -1) {
			if (InitScript.Instance.meInfo.orderNumber > 99) {
				item.setOrderNumber(InitScript.Instance.meInfo.orderNumber + ".");
				item.bgNumber.gameObject.SetActive(false);
			} else {
				item.setOrderNumber(InitScript.Instance.meInfo.orderNumber + "");
			}
		} else {
			if (numOrder > 99) {
				item.setOrderNumber(numOrder + ".");
				item.bgNumber.gameObject.SetActive(false);
			} else {
				item.setOrderNumber(numOrder + "");
			}
		}


		listItemFBUser.Add (item);
	}

	/// <summary>
	/// The WWW is disposed when the coroutine ends. Any error means the callback isn't called.
	/// </summary>
	IEnumerator loadFBUserPicRoutine (string url, LoadPictureCallback callback, int index)
	{
		using WWW www = new WWW (url);
		yield return www;
		if (string.IsNullOrEmpty (www.error)) {
			callback (www.texture, index);
		}
	}

	void callBackLoadFBUserImage (Texture2D texture2D, int index)
	{
		// A null texture triggers a fresh download of the same row's picUrl. index must be inside
		// listItemFBUser.
		if (texture2D == null) {
			StartCoroutine(loadFBUserPicRoutine(listItemFBUser[index].picUrl, callBackLoadFBUserImage, index));
			return;
		}
		listItemFBUser [index].imgPic.sprite = Sprite.Create (texture2D, new Rect (0, 0, texture2D.width, texture2D.height), new Vector2(0.5f,0.5f));
	}

	void setActiveButton(bool isActive){
		// Find is dereferenced directly for these four tabs, so each must exist under the
		// grandparent. The remaining buttons are optional.
		transform.parent.parent.Find("ButtonFBFriend").gameObject.GetComponent<Button> ().enabled = isActive;
		transform.parent.parent.Find("ButtonFBFriendActive").gameObject.GetComponent<Button> ().enabled = isActive;
		transform.parent.parent.Find("ButtonGloblePlayers").gameObject.GetComponent<Button> ().enabled = isActive;
		transform.parent.parent.Find("ButtonGloblePlayersActive").gameObject.GetComponent<Button> ().enabled = isActive;
		if(transform.parent.parent.Find("ButtonInviteFB") != null){
			transform.parent.parent.Find("ButtonInviteFB").gameObject.GetComponent<Button> ().enabled = isActive;
		}

		if(transform.parent.parent.Find("Play") != null){
			transform.parent.parent.Find("Play").gameObject.GetComponent<Button> ().enabled = isActive;
		}
		if (transform.parent.parent.Find ("Boost1") != null) {
			transform.parent.parent.Find ("Boost1").gameObject.GetComponent<Button> ().enabled = isActive;
		}
		if (transform.parent.parent.Find ("Boost2") != null) {
			transform.parent.parent.Find ("Boost2").gameObject.GetComponent<Button> ().enabled = isActive;
		}
		if (transform.parent.parent.Find ("Boost3") != null) {
			transform.parent.parent.Find ("Boost3").gameObject.GetComponent<Button> ().enabled = isActive;
		}
	}

	/// <summary>
	/// Sends the request without checking the user id, and flags the follow-up request for the next
	/// display.
	/// </summary>
	public void connectFacebook(){
		remindConnectFb.gameObject.SetActive (false);
		loadingAnimation.gameObject.SetActive (true);
		noInternetConnection.SetActive (false);
		Assets.Plugins.ContactNative.ContactNative.getGloblalPlayerHighScoreUnity (InitScript.Instance.meInfo.idUser, "level_" + LevelManager.Instance.currentLevel);
		isLoadDataFromConnectButton = true;
	}

	/// <summary>
	/// Goes back to the reminder with the other two panels hidden. setNoInternetConnection does the
	/// reverse and shows only the no-internet panel.
	/// </summary>
	public void failedToConnectFB(){
		remindConnectFb.gameObject.SetActive (true);
		loadingAnimation.gameObject.SetActive (false);
		noInternetConnection.SetActive (false);
	}

	public void setNoInternetConnection(){
		noInternetConnection.SetActive (true);
		remindConnectFb.gameObject.SetActive (false);
		loadingAnimation.gameObject.SetActive (false);
	}
}
