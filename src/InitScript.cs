using UnityEngine;

/// <summary>
/// Holds the player's profile and lives, and the two tab views of the leaderboard popup.
/// </summary>
public class InitScript : MonoBehaviour {

	public static InitScript Instance;
	public UserInfo meInfo = new UserInfo ();
	[HideInInspector] public GameObject viewFacebookUser;
	[HideInInspector] public GameObject viewGlobalPlayer;
	public int lives;

	void Awake () {
		Instance = this;
	}

	public void AddLife (int count) {
		lives += count;
	}
}

/// <summary>
/// The player's social account and their result on the current level.
/// </summary>
public class UserInfo {
	public string idUser;
	public string urlAvatar;
	public string name;
	public int score;
	public int star;
	public int orderNumber;
}
