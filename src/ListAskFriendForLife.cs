/*
 * Shows a paged list of Facebook friends that the player can ask for lives or invite, with
 * per-friend ticks, select-all and deselect-all toggles, name search and next/previous paging.
 * Requests go out through ContactNative, and the reply arrives later as JSON in
 * displayFacebookUser, or as a call to failedToConnectFB or setNoInternetConnection.
 * displayFacebookUser rebuilds the rows, keys them by lower-case name for search, starts a picture
 * download per row and records the paging cursors that doNextItems and doPreviousItems send next.
 * The chosen friends' ids go to ContactNative when a request is sent, and the panel then hides
 * itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.MiniJSON;
using ObraNor;
using Assets.Plugins.ContactNative;

public class ListAskFriendForLife : MonoBehaviour
{
	public static ListAskFriendForLife Instance;
	/// <summary>
	/// Tracks the select-all toggle as Unchecked, Partial or Checked; ChangeToggleState keeps it in
	/// step with the row ticks.
	/// </summary>
	[HideInInspector] public ToggleState tglStateSlctAll = ToggleState.Unchecked;
	public ListItemInviteFB listItemFBUserRef;
	public GameObject listItemFBUserContainer;
	
	public GameObject toggleSelectAll;
	public GameObject toggleDeselectAll;
	public GameObject remindConnectFb;
	public GameObject noInternetConnection;
	public GameObject buttonSendRequest;
	public SkeletonAnimation loadingAnimation;
	public GameObject closeButton;
	public GameObject searchGroup;
	
	/// <summary>
	/// Rows currently on screen, in the order they were built; picture callbacks address rows by
	/// their position in this list.
	/// </summary>
	public List<ListItemInviteFB> listItemFBUser = new List<ListItemInviteFB>();
	/// <summary>
	/// Lower-case names of the rows on the page, in page order; doSearch filters this list and
	/// looks each match up in dictItemInviteFB.
	/// </summary>
	private List<string> listNameLower = new List<string> ();
	private Dictionary<string, ListItemInviteFB> dictItemInviteFB = new Dictionary<string, ListItemInviteFB> ();
	
	/// <summary>
	/// Counts pages moved from the first one; it is raised or lowered before a page request and
	/// moved back by the failure handlers.
	/// </summary>
	private int currentIndexPage;
	private bool isLoadDataFromConnectButton = false;
	
	/// <summary>
	/// Remembers which request is pending so the failure handlers know whether to undo a page step.
	/// </summary>
	private TypeConnectServer typeConnectServer;
	
	/// <summary>
	/// Paging cursors from the last reply; an empty string means there is no page in that
	/// direction.
	/// </summary>
	private string
		nextPage = string.Empty,
		previousPage = string.Empty;

	private delegate void LoadPictureCallback (Texture2D texture, int index);

	[HideInInspector]
	public enum ToggleState
	{
		Unchecked,
		Partial,
		Checked
	};
	
	[HideInInspector]
	public enum TypeConnectServer {
		FirstConnect,
		NextConnect,
		PreviousConnect,
		LoginConnect
	}
	
	void Start ()
	{
		Instance = this;
		getListFriendToInvite ();

	}

	/// <summary>
	/// Without a user id, only the reminder to connect Facebook is shown and nothing is requested.
	/// </summary>
	public void getListFriendToInvite ()
	{
		if(InitScript.Instance.meInfo.idUser != null && InitScript.Instance.meInfo.idUser != string.Empty) {
			ContactNative.getFBFriendToAskLifeByNextPageIdUnity(InitScript.Instance.meInfo.idUser, string.Empty);
			remindConnectFb.gameObject.SetActive (false);
			noInternetConnection.SetActive (false);
			removeComponentAndShowLoading ();
			typeConnectServer = TypeConnectServer.FirstConnect;
		} else {
			remindConnectFb.gameObject.SetActive (true);
			noInternetConnection.SetActive (false);
		}
	}
	
	private void removeComponentAndShowLoading() {
		foreach (Transform child in listItemFBUserContainer.transform) {
			Destroy (child.gameObject);
		}
		loadingAnimation.gameObject.SetActive (true);
	}
	public void displayFacebookUser (string jsonStr)
	{
		listItemFBUser.Clear();
		// Stopping coroutines first keeps picture downloads from the previous page from landing on
		// rows of the new one by index.
		StopAllCoroutines ();
		listNameLower.Clear ();
		dictItemInviteFB.Clear ();
		foreach (Transform child in this.listItemFBUserContainer.transform) {
			Destroy (child.gameObject);
		}


		// With a null or empty string the old rows are still cleared, but the loading animation
		// and buttons are left as they were.
		if (jsonStr != null && jsonStr != string.Empty) {
			Dictionary<string, object> dict = Json.Deserialize (jsonStr) as Dictionary<string, object>;
			
			List<object> listData = dict ["data"] as List<object>;		
			

			
			if (listData.Count > 0) {

				remindConnectFb.gameObject.SetActive (false);
				noInternetConnection.SetActive (false);
				loadingAnimation.gameObject.SetActive (false);
				toggleSelectAll.gameObject.SetActive (true);
				toggleDeselectAll.gameObject.SetActive (true);
				buttonSendRequest.gameObject.SetActive (true);
				searchGroup.SetActive (true);
				closeButton.gameObject.SetActive (true);
				setToggleToDefault();
				// index counts only accepted entries, so it matches the row's position in
				// listItemFBUser; for example, if the second of three entries is skipped, the
				// third gets index 1.
				int index = 0;
				for (int i = 0; i < listData.Count; i++) {
					string id = Convert.ToString (((Dictionary<string, object>)listData [i]) ["id"]);
					string name = Convert.ToString (((Dictionary<string, object>)listData [i]) ["name"]);
										
					Dictionary<string, object> pictureDict = ((Dictionary<string, object>)listData [i]) ["picture"] as Dictionary<string, object>;
					string pictureUrl = Util.DeserializePictureURLObject (pictureDict);
					// Entries with an empty name, a name already seen on this page in any letter
					// case, or no picture URL are skipped, so names stay unique keys for search.
					if(name != null && name.ToLower() != string.Empty && !dictItemInviteFB.ContainsKey(name.ToLower()) &&
					   pictureUrl != null && pictureUrl != string.Empty) {
						listNameLower.Add(name.ToLower());
						ListItemInviteFB listItemInviteFB = createListItemFBUser(id, name, pictureUrl);
						dictItemInviteFB.Add(name.ToLower(), listItemInviteFB);
						StartCoroutine(loadFBUserPicRoutine(pictureUrl,
					        new LoadPictureCallback(callBackLoadFBUserImage),
					        index));
						
						index++;
					}


				}
				Dictionary<string, object> pagingDict = dict ["paging"] as Dictionary<string, object>;
				Dictionary<string, object> cursorsDict = pagingDict ["cursors"] as Dictionary<string, object>;
				
				// A cursor is kept only when the matching next or previous link exists in the
				// paging data.
				if (pagingDict.ContainsKey ("next")) {
					nextPage = Convert.ToString (cursorsDict ["after"]);
				} else {
					nextPage = string.Empty;
				}
				
				if (pagingDict.ContainsKey ("previous")) {
					previousPage = Convert.ToString (cursorsDict ["before"]);
				} else {
					
					previousPage = string.Empty;
				}
				
				if (previousPage == null || previousPage == string.Empty) {
					transform.Find ("Image/Previous").gameObject.SetActive (false);
					transform.Find ("Image/PreviousInActive").gameObject.SetActive (true);
				}
				else {
					transform.Find ("Image/Previous").gameObject.SetActive (true);
					transform.Find ("Image/PreviousInActive").gameObject.SetActive (false);
				}
				
				if (nextPage == null || nextPage == string.Empty) {
					transform.Find ("Image/Next").gameObject.SetActive (false);
					transform.Find ("Image/NextInActive").gameObject.SetActive (true);
				} else {
					transform.Find ("Image/Next").gameObject.SetActive (true);
					transform.Find ("Image/NextInActive").gameObject.SetActive (false);
				}
				
				// Scrolls the list back to the top for each new page.
				transform.Find ("Image/ScrollViewInviteFB").gameObject.GetComponent<ScrollRect> ().content.anchoredPosition3D = new Vector3 (0f, 0f, 0f);

			} else {
				hideAllComponent();
			}
		}

		// After a load started by connectFacebook, one further ContactNative call is made with the
		// user id and "life"; clearing the flag makes later loads skip it.
		if (isLoadDataFromConnectButton) {
			ContactNative.getBestUserFBOnLevelMapUnity(InitScript.Instance.meInfo.idUser, "life");
			isLoadDataFromConnectButton = false;
		}
	}


	ListItemInviteFB createListItemFBUser (string id, string fName, string url = "")
	{				
		ListItemInviteFB item = Instantiate (listItemFBUserRef);
		item.fId = id;
		item.picUrl = url;
		item.txtName.text = fName;
		
		item.transform.SetParent (this.listItemFBUserContainer.transform, false);
		
		this.listItemFBUser.Add (item);
		
		return item;
	}
	
	/// <summary>
	/// Calls back only when the download reports no error; on an error nothing happens and the row
	/// keeps its current picture.
	/// </summary>
	IEnumerator loadFBUserPicRoutine (string url, LoadPictureCallback callback, int index)
	{
		using WWW www = new WWW (url);

		yield return www;
		

		
		if (string.IsNullOrEmpty (www.error)) {
			callback.Invoke (www.texture, index);
		} 
	}
	
	void callBackLoadFBUserImage (Texture2D texture2D, int index)
	{
		// A null texture starts the same download again for that row, with no limit on attempts.
		if (texture2D == null) {
			StartCoroutine(loadFBUserPicRoutine (listItemFBUser[index].picUrl,
			                                     new LoadPictureCallback(callBackLoadFBUserImage),
			                                     index));
		} else {
			// The sprite covers the whole texture with its pivot at the center.
			listItemFBUser [index].imgPic.sprite = Sprite.Create (texture2D, new Rect (0, 0, texture2D.width, texture2D.height), new Vector2 (0.5f, 0.5f));
		}

	}
	
	public void connectFacebook() {
		remindConnectFb.gameObject.SetActive (false);
		noInternetConnection.SetActive (false);
		loadingAnimation.gameObject.SetActive (true);
		ContactNative.getFBFriendToAskLifeByNextPageIdUnity(InitScript.Instance.meInfo.idUser, string.Empty);
		// displayFacebookUser reads this flag when the reply arrives.
		this.isLoadDataFromConnectButton = true;
		typeConnectServer = TypeConnectServer.FirstConnect;
	}
	
	void hideAllComponent() {
		remindConnectFb.gameObject.SetActive (false);
		noInternetConnection.SetActive (false);
		loadingAnimation.gameObject.SetActive (false);
		closeButton.gameObject.SetActive (true);
		searchGroup.SetActive (false);
		toggleSelectAll.gameObject.SetActive (false);
		toggleDeselectAll.gameObject.SetActive (false);
		buttonSendRequest.gameObject.SetActive (false);
		
		// Both the active and inactive paging buttons are hidden, unlike a loaded page where one
		// of each pair shows.
		transform.Find ("Image/Previous").gameObject.SetActive (false);
		transform.Find ("Image/PreviousInActive").gameObject.SetActive (false);
		
		transform.Find ("Image/Next").gameObject.SetActive (false);
		transform.Find ("Image/NextInActive").gameObject.SetActive (false);
	}

	public void failedToConnectFB() {
		hideAllComponent ();
		remindConnectFb.gameObject.SetActive (true);

		// Undoes the page step of the failed request: on page 3 a failed next goes back to 2 and a
		// failed previous goes forward again; first and login requests leave the counter alone.
		if (typeConnectServer == TypeConnectServer.NextConnect) {
			currentIndexPage--;
			if(currentIndexPage < 0) {
				currentIndexPage = 0;
			}
		} else if (typeConnectServer == TypeConnectServer.PreviousConnect) {
			currentIndexPage++;
		}
	}
	
	/// <summary>
	/// Same undo of the page step as failedToConnectFB, but shows the no-connection notice instead
	/// of the Facebook reminder.
	/// </summary>
	public void setNoInternetConnection() {
		hideAllComponent ();
		noInternetConnection.SetActive (true);

		if (typeConnectServer == TypeConnectServer.NextConnect) {
			currentIndexPage--;
			if(currentIndexPage < 0) {
				currentIndexPage = 0;
			}
		} else if (typeConnectServer == TypeConnectServer.PreviousConnect) {
			currentIndexPage++;
		}
	}

	public void sendLifeRequest() {
		string selectedFriendIds = string.Empty;

		foreach (ListItemInviteFB item in this.listItemFBUser) {
			if (item.tglBtn.isOn == true) {							
				// Each selected id is followed by a comma, so two picks give "a,b," and none gives
				// an empty string, which is still sent.
				selectedFriendIds += item.fId + ",";				
			
			}
		}
		
		ContactNative.sendLifeFBRequestUnity(InitScript.Instance.meInfo.idUser, selectedFriendIds, "life");

		gameObject.SetActive (false);
	}
	
	
	public void sendRequestFB() {
		string selectedFriendIds = string.Empty;
		
		foreach (ListItemInviteFB item in this.listItemFBUser) {
			if (item.tglBtn.isOn == true) {							
				selectedFriendIds += item.fId + ",";				
			
			}
		}
		
		// Same comma list as sendLifeRequest, sent as an invite instead of a life request.
		ContactNative.sendInviteFBRequestUnity(InitScript.Instance.meInfo.idUser, selectedFriendIds);
		
		gameObject.SetActive (false);
	}
	
	public void doSearch() {
		string searchText = transform.Find ("Image/SearchGroup/InputField/Text").gameObject.GetComponent<Text> ().text;

		// The dictionary holds the last item built for each name, so a new item takes its tick;
		// the names that the search leaves out keep theirs on destroyed objects.
		listItemFBUser.Clear();
		StopAllCoroutines ();
		foreach (Transform child in this.listItemFBUserContainer.transform) {
			Destroy (child.gameObject);
		}
		// Matching is a case-insensitive substring test on the lower-case names, so an empty
		// search shows every row again.
		List<string> filterName = listNameLower.FindAll (s => s.Contains (searchText.ToLower()));
	

		for (int i = 0; i < filterName.Count; i++) {
			string name = filterName [i];


			ListItemInviteFB listItemInviteFB = null;
			
			if (dictItemInviteFB.TryGetValue (name, out listItemInviteFB) && listItemInviteFB.txtName.text != null && listItemInviteFB.txtName.text != string.Empty) {
				ListItemInviteFB item = createListItemFBUser(listItemInviteFB.fId, listItemInviteFB.txtName.text, listItemInviteFB.picUrl);
				// Copies the old row's tick onto both the real and the fake toggle of the new one.
				item.tglBtn.isOn = item.tglBtnFake.isOn = listItemInviteFB.tglBtn.isOn;
				dictItemInviteFB [name] = item;
				// The picture callback gets i, the position in the filtered list.
				StartCoroutine(loadFBUserPicRoutine(listItemInviteFB.picUrl,
				                                    new LoadPictureCallback(callBackLoadFBUserImage),
				                                    i));
			} 
		}
	}
	
	public void doNextItems() {
		if (InitScript.Instance.meInfo.idUser != null && InitScript.Instance.meInfo.idUser != string.Empty) {
			currentIndexPage ++;
			typeConnectServer = TypeConnectServer.NextConnect;
			removeComponentAndShowLoading ();
			// Sends the after cursor from the last reply; the counter is raised before the reply,
			// so a failure lowers it again.
			ContactNative.getFBFriendToAskLifeByNextPageIdUnity (InitScript.Instance.meInfo.idUser, nextPage);
		}
	
	}
	
	public void doPreviousItems() {
		if (InitScript.Instance.meInfo.idUser != null && InitScript.Instance.meInfo.idUser != string.Empty) {
			currentIndexPage --;
			typeConnectServer = TypeConnectServer.PreviousConnect;
			removeComponentAndShowLoading ();

			// Back at the first page, an empty cursor is sent instead of the before cursor, asking
			// for the first page again; the counter is clamped at zero only after the request is
			// sent.
			if (currentIndexPage == 0) {
				ContactNative.getFBFriendToAskLifeByPreviousPageIdUnity (InitScript.Instance.meInfo.idUser, string.Empty);
			} else {
				ContactNative.getFBFriendToAskLifeByPreviousPageIdUnity (InitScript.Instance.meInfo.idUser, previousPage);
			}
			
			if (currentIndexPage < 0) {
				currentIndexPage = 0;
			}

		}
	}
	
	private void setToggleToDefault() {
		// Each loaded page starts with select-all on, deselect-all off and the search text
		// cleared; the rows' own ticks are not touched here.
		toggleSelectAll.gameObject.GetComponent<Toggle> ().isOn = true;
		tglStateSlctAll = ToggleState.Checked;
		toggleDeselectAll.gameObject.GetComponent<Toggle> ().isOn = false;

		transform.Find ("Image/SearchGroup/InputField/Text").gameObject.GetComponent<Text> ().text = string.Empty;
	}
	
	public void TglSelectAllClickHandler ()
	{
		// Unchecked or Partial ticks every row and turns deselect-all off; Checked clears every
		// row.
		switch (tglStateSlctAll) {
		case ToggleState.Unchecked:
		case ToggleState.Partial:
			foreach (ListItemInviteFB item in this.listItemFBUser) {
				item.tglBtn.isOn = true;
				item.tglBtnFake.isOn = true;
                
			}
			tglStateSlctAll = ToggleState.Checked;
			ChangeToggleState (ToggleState.Checked);
			toggleDeselectAll.gameObject.GetComponent<Toggle> ().isOn = false;
			break;
		case ToggleState.Checked:
			foreach (ListItemInviteFB item in this.listItemFBUser) {
				item.tglBtn.isOn = false;
				item.tglBtnFake.isOn = false;
			}
			ChangeToggleState (ToggleState.Unchecked);
            
			break;
		}
	}
	
	public void TglDeSelectAllClickHandler ()
	{
		// Acts only when the deselect-all toggle has just turned on; turning it off changes
		// nothing.
		if (toggleDeselectAll.gameObject.GetComponent<Toggle> ().isOn == true) {
			toggleSelectAll.gameObject.GetComponent<Toggle> ().isOn = false;
			foreach (ListItemInviteFB item in this.listItemFBUser) {
				item.tglBtn.isOn = false;
				item.tglBtnFake.isOn = false;
			}
			ChangeToggleState (ToggleState.Unchecked);
		}
		
	}
	
	public void ChangeToggleState (ToggleState state)
	{
		switch (state) {
		case ToggleState.Unchecked:
			tglStateSlctAll = state;
		
			break;
		// Partial is resolved from the rows: a mix keeps Partial with select-all off, all ticked
		// becomes Checked, all unticked becomes Unchecked, and an empty list leaves the state
		// unchanged.
		case ToggleState.Partial:
			bool tglChecked = false;
			bool tglUnChecked = false;
			
			foreach (ListItemInviteFB item in this.listItemFBUser) {
				if (item.tglBtn.isOn == true) {
					tglChecked = true;
				} else {
					tglUnChecked = true;
				}
			}
			if (tglChecked == true && tglUnChecked == true) {
				tglStateSlctAll = state;
				toggleSelectAll.gameObject.GetComponent<Toggle> ().isOn = false;
			} else if (tglChecked == true && tglUnChecked == false) {
				ChangeToggleState (ToggleState.Checked);
				toggleSelectAll.gameObject.GetComponent<Toggle> ().isOn = true;
			} else if (tglChecked == false && tglUnChecked == true) {
				ChangeToggleState (ToggleState.Unchecked);
				toggleSelectAll.gameObject.GetComponent<Toggle> ().isOn = false;
			}
			break;
		case ToggleState.Checked:
			
			tglStateSlctAll = state;
          
			break;
		}
		
	}
}
