using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the friend list: name, picture and the tick that selects the friend.
/// </summary>
public class ListItemInviteFB : MonoBehaviour {
	[HideInInspector] public string fId;
	[HideInInspector] public string picUrl;
	public Text txtName;
	public Image imgPic;
	public Toggle tglBtn;
	public Toggle tglBtnFake;

	/// <summary>
	/// A tick on one row can leave the list partly selected, so the select-all state is worked out again.
	/// </summary>
	public void TglBtnClickHandler () {
		tglBtnFake.isOn = tglBtn.isOn;
		ListAskFriendForLife.Instance.ChangeToggleState (ListAskFriendForLife.ToggleState.Partial);
	}
}
