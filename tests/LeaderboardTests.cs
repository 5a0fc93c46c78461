using System.Linq;
using Assets.Plugins.ContactNative;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LeaderboardTests
{
	const string Popup = "CanvasGlobal/PopupLeaderboard";
	const string Friends = Popup + "/Image/ScrollViewFBUserContainer/ScrollViewFBUser(Clone)";
	const string Global = Popup + "/Image/ScrollViewFBUserContainer/ScrollViewGlobalUser(Clone)";

	/// <summary>
	/// Each row as "name rank score stars style picture": style is the digits of the row's and circle's
	/// sprites, a rank ending in ! has its circle hidden; a dotted row is its name alone.
	/// </summary>
	static string[] Rows (string view) =>
		World.Object (view + "/listItemFBUserContainer").transform.Cast<Transform> ().Select (t => t.GetComponent<ListItemFacebookUser> ())
			.Select (row => !row.txtScore.gameObject.activeSelf ? row.txtName.text : string.Join (" ", row.txtName.text,
				row.txtOrderNumber.text + (row.bgNumber.gameObject.activeSelf ? "" : "!"), row.txtScore.text, row.stars.Count (star => star.activeSelf),
				row.GetComponent<Image> ().sprite.name [^1..] + row.bgNumber.sprite.name [^1..], row.imgPic.sprite?.name)).ToArray ();

	static ServerData FourFriends (string signedIn = "me") => new ServerData {
		signedIn = signedIn,
		players = { World.Player ("me", "Me", 50, 1, "a", "b", "c", "d"), World.Player ("a", "Ann", 100, 3), World.Player ("b", "Bob", 80, 2),
			World.Player ("c", "Cid", 60, 2), World.Player ("d", "Dee", 40, 0), World.Player ("x", "Xan", 999, 3) }
	};

	static readonly string[] FourFriendsRows = {
		"(You) Me 4 50 1 33 me", "(No.1) Ann 1 100 3 22 a", "Bob 2 80 2 44 b", "Cid 3 60 2 44 c", "Me 4 50 1 11 me", "Dee 5 40 0 11 d"
	};

	[Fact]
	public void FriendsTabShowsTheRankedRowsOfAKnownId ()
	{
		World.Start (FourFriends (), "me");
		World.Run ("open " + Popup);
		Assert.Equal (FourFriendsRows, Rows (Friends));
		Assert.True (World.Shown (Popup + "/Image/Close"));
		Assert.All (new[] { "ButtonFBFriend", "ButtonFBFriendActive", "ButtonGloblePlayers", "ButtonGloblePlayersActive", "ButtonInviteFB" },
			button => Assert.True (World.Object (Popup + "/Image/" + button).GetComponent<Button> ().enabled));
	}

	[Theory]
	[InlineData ("ButtonFBFriend", Friends)]
	[InlineData ("ButtonGloblePlayersActive", Global)]
	public void APlayerBeyondTenComesLastAfterADottedRowAndRanksOver99ShowADotAndNoCircle (string tab, string view)
	{
		string[] ids = Enumerable.Range (1, 100).Select (i => "p" + i).ToArray ();
		var data = new ServerData { players = { World.Player ("me", "Me", 0, 0, ids) } };
		data.players.AddRange (ids.Select ((id, i) => World.Player (id, id.ToUpper (), 999 - i, 2)));
		World.Start (data, "me");
		World.Run ("open " + Popup, "tap " + Popup + "/Image/" + tab);
		string[] rows = Rows (view);
		Assert.Equal (new[] { "(You) Me 101.! 0 0 33 me", "(No.1) P1 1 999 2 22 p1", "P2 2 998 2 44 p2" }, rows.Take (3));
		Assert.Equal (new[] { "P10 10 990 2 11 p10", ".................................", "Me 101.! 0 0 11 me" }, rows.Skip (10));
	}

	[Theory]
	[InlineData ("ButtonFBFriend", Friends, "getFriendFBHighScores")]
	[InlineData ("ButtonGloblePlayersActive", Global, "getGlobalPlayerHighScores")]
	public void OnlyTheFirstResultBuildsTheRows (string tab, string view, string request)
	{
		World.Start (FourFriends (), "me");
		World.Run ("open " + Popup, "tap " + Popup + "/Image/" + tab);
		string[] rows = Rows (view);
		World.Run ("send " + view + " " + request);
		Assert.Equal (rows, Rows (view));
	}

	[Fact]
	public void ConnectSignsInFillsTheRowsAndTheProfileAndAsksForTheLevelMap ()
	{
		World.Start (FourFriends ());
		World.Run ("open " + Popup);
		Assert.True (World.Shown (Friends + "/remindConnectFb"));
		Assert.Equal (0, World.Calls ("getFriendFBHighScoreUnity"));
		Assert.False (World.Object (Popup + "/Image/ButtonGloblePlayersActive").GetComponent<Button> ().enabled);

		World.Run ("tap " + Friends + "/remindConnectFb");
		Assert.Equal (FourFriendsRows, Rows (Friends));
		UserInfo me = InitScript.Instance.meInfo;
		Assert.Equal (("me", "Me", 50, 1, 4), (me.idUser, me.name, me.score, me.star, me.orderNumber));
		Assert.EndsWith ("/me.png", me.urlAvatar);
		Assert.Equal (1, World.Calls ("getBestUserFBOnLevelMapUnity"));
	}

	[Fact]
	public void RefusedSignInBringsThePromptBackAndOfflineShowsTheNotice ()
	{
		World.Start (FourFriends (""));
		World.Run ("open " + Popup, "tap " + Friends + "/remindConnectFb");
		Assert.True (World.Shown (Friends + "/remindConnectFb"));
		Assert.False (World.Shown (Friends + "/loadingAnimation"));
		Assert.Empty (Rows (Friends));

		World.Start (FourFriends ());
		World.Online (false);
		World.Run ("open " + Popup, "tap " + Friends + "/remindConnectFb");
		Assert.True (World.Shown (Friends + "/noInternetConnection"));
		Assert.False (World.Shown (Friends + "/remindConnectFb"));
		Assert.False (World.Shown (Friends + "/loadingAnimation"));
	}

	[Fact]
	public void GlobalTabIsBuiltOncePerOpeningAndFriendsTabIsReused ()
	{
		World.Start (FourFriends (), "me");
		World.Run ("open " + Popup, "tap " + Popup + "/Image/ButtonGloblePlayersActive");
		GameObject global = World.Object (Global);
		Assert.False (World.Shown (Friends));
		Assert.Equal ("(No.1) Xan 1 999 3 22 x", Rows (Global) [1]);

		World.Run ("tap " + Popup + "/Image/ButtonFBFriendActive");
		Assert.True (World.Shown (Friends));
		Assert.False (World.Shown (Global));
		World.Run ("tap " + Popup + "/Image/ButtonGloblePlayersActive");
		Assert.Same (global, World.Object (Global));
		Assert.Equal ((1, 1), (World.Calls ("getFriendFBHighScoreUnity"), World.Calls ("getGloblalPlayerHighScoreUnity")));

		World.Run ("close " + Popup, "open " + Popup, "tap " + Popup + "/Image/ButtonGloblePlayersActive");
		Assert.True (global == null);
		Assert.NotSame (global, World.Object (Global));
		Assert.Equal ((2, 2), (World.Calls ("getFriendFBHighScoreUnity"), World.Calls ("getGloblalPlayerHighScoreUnity")));
		Assert.Single (World.Object (Popup + "/Image/ScrollViewFBUserContainer").transform.Cast<Transform> (), t => t.gameObject.activeSelf);
	}

	[Fact]
	public void ReloadCheckRequestsAVisibleTabThatHasNotLoaded ()
	{
		World.Start (FourFriends (), "me");
		World.Online (false);
		World.Run ("open " + Popup);
		Assert.True (World.Shown (Friends + "/noInternetConnection"));

		World.Online (true);
		World.Run ("send " + Popup + " checkTabToReloadData");
		Assert.Equal (FourFriendsRows, Rows (Friends));
		World.Run ("send " + Popup + " checkTabToReloadData");
		Assert.Equal (2, World.Calls ("getFriendFBHighScoreUnity"));
	}

	[Fact]
	public void InviteTabOpensTheInvitePopup ()
	{
		World.Start (FourFriends (), "me");
		World.Run ("open " + Popup, "tap " + Popup + "/Image/ButtonInviteFB");
		Assert.True (World.Shown ("CanvasGlobal/PopupInviteFriend"));
	}
}
