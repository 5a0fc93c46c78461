/*
 * A message row whose sendAction either marks a life gift from idUser as received and adds one
 * life, or accepts idUser's life request. Any action, even an unknown name, then destroys the row.
 */
using UnityEngine;

using UnityEngine.UI;

public class ItemMessageFB : MonoBehaviour {
	public Text descMessageText;
	public string picUrl;
	public string idUser;
	public Image imgPic;
	public double timeRequest = 0;

	public void sendAction(string actionName){
		if (actionName == "AcceptLife") {
			Assets.Plugins.ContactNative.ContactNative.markGiftReceivedFromFBUserUnity (InitScript.Instance.meInfo.idUser, "life", idUser);
			InitScript.Instance.AddLife (1);
		} else if (actionName == "SendLife") {
			Assets.Plugins.ContactNative.ContactNative.acceptFriendFBRequestUnity (InitScript.Instance.meInfo.idUser, "life", idUser);
		}
		Destroy (gameObject);
	}
}
