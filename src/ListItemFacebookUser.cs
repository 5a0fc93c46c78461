using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of a leaderboard: name, rank, score, stars and picture.
/// </summary>
public class ListItemFacebookUser : MonoBehaviour {
	[HideInInspector] public string fId;
	[HideInInspector] public string picUrl;
	public Text txtName;
	public Text txtScore;
	public Text txtOrderNumber;
	public Image bgNumber;
	public Image imgPic;
	public GameObject[] stars;

	public void setScore (int score) {
		txtScore.text = score.ToString ();
	}

	public void setOrderNumber (string orderNumber) {
		txtOrderNumber.text = orderNumber;
	}

	/// <summary>
	/// Shows the first count stars and hides the rest.
	/// </summary>
	public void setStarCount (int count) {
		for (int i = 0; i < stars.Length; i++) {
			stars [i].SetActive (i < count);
		}
	}

	public void hideAllInfoExceptName () {
		foreach (Transform child in transform) {
			child.gameObject.SetActive (child == txtName.transform);
		}
	}
}
