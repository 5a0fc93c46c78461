// Stand-in for the scene and prefabs that the Unity editor holds: it builds the objects under the names
// that the scripts look up, sets the fields as the Inspector would (children named as the fields, blank
// placeholder sprites named as the fields) and binds each button and toggle to its handler.
using System;
using System.Linq;
using System.Reflection;
using Assets.Plugins.ContactNative;
using UnityEngine;
using UnityEngine.UI;

internal static class Scene
{
	internal static void Build (string dataPath)
	{
		PlayerLoop.Reset ();
		ContactNative.Load (dataPath);
		GameObject[] roots = new[] { "InitScript", "LevelManager", "TargetHolder", "CanvasGlobal" }.Select (name => Add (null, name, false)).ToArray ();
		roots [0].AddComponent<InitScript> ();
		roots [1].AddComponent<LevelManager> ().currentLevel = 1;
		roots [2].AddComponent<TargetHolder> ();
		Transform canvas = roots [3].transform;

		GameObject leaderboardRow = Prefab ("ListItemFacebookUser");
		leaderboardRow.AddComponent<Image> ();
		var leaderboardItem = Wire (leaderboardRow.AddComponent<ListItemFacebookUser> ());
		leaderboardItem.stars = Enumerable.Range (1, 3).Select (i => Add (leaderboardRow.transform, "star" + i)).ToArray ();
		LeaderboardView<FBFriendsLeaderboard> ("Prefabs/ScrollViewFBUser", leaderboardItem);
		LeaderboardView<GlobalLeaderboard> ("Prefabs/ScrollViewGlobalUser", leaderboardItem);

		GameObject popup = Add (canvas, "PopupLeaderboard", false);
		var manager = popup.AddComponent<LeaderBoardManager> ();
		Transform image = Add (popup.transform, "Image").transform;
		foreach (var (button, tab) in new[] { ("ButtonFBFriend", "facebook_user"), ("ButtonFBFriendActive", "facebook_user"),
				("ButtonGloblePlayers", "global_user"), ("ButtonGloblePlayersActive", "global_user"), ("ButtonInviteFB", "invite_user") }) {
			Bind<Button> (Add (image, button), manager, "switchLeaderBoard", tab).enabled = false;
		}
		Bind<Button> (Add (image, "Close", false), popup, "SetActive", false);
		Add (image, "ScrollViewFBUserContainer");

		GameObject inviteRow = Prefab ("ListItemInviteFB");
		var inviteItem = Wire (inviteRow.AddComponent<ListItemInviteFB> ());
		Bind<Toggle> (inviteItem.tglBtn.gameObject, inviteItem, "TglBtnClickHandler").isOn = true;
		inviteItem.tglBtnFake.isOn = true;
		FriendList (canvas, "PopupInviteFriend", "sendRequestFB", inviteItem);
		FriendList (canvas, "PopupAskFriendForLife", "sendLifeRequest", inviteItem);

		Transform messages = Add (canvas, "PopupMessages", false).transform;
		foreach (var (kind, list, action) in new[] { ("GiftFrom_", ContactNative.data.gifts, "AcceptLife"), ("RequestFrom_", ContactNative.data.requests, "SendLife") }) {
			foreach (Message message in list.Where (m => m.to == ContactNative.data.signedIn)) {
				GameObject row = Add (messages, kind + message.from);
				var item = Wire (row.AddComponent<ItemMessageFB> ());
				Player friend = ContactNative.Find (message.from);
				item.idUser = message.from;
				item.picUrl = ContactNative.AvatarUrl (friend);
				item.descMessageText.text = friend.name + (action == "AcceptLife" ? " sent you a life" : " asks you for a life");
				Bind<Button> (Add (row.transform, action), item, "sendAction", action);
			}
		}

		GameObject tutorialPage = Add (canvas, "Tutorial", false);
		var tutorial = Wire (tutorialPage.AddComponent<Tutorial> ());
		tutorial.image.sprite = tutorial.sprites [0];
		Bind<Button> (Add (tutorialPage.transform, "Next"), tutorial, "Next");
		Bind<Button> (Add (tutorialPage.transform, "Back"), tutorial, "Back");
		Wire (Add (canvas, "Reward", false).AddComponent<Reward> ());

		foreach (GameObject root in roots) {
			root.SetActive (true);
		}
	}

	static void LeaderboardView<T> (string path, ListItemFacebookUser row) where T : MonoBehaviour
	{
		GameObject view = Prefab (path.Substring ("Prefabs/".Length));
		T leaderboard = Wire (view.AddComponent<T> (), row);
		foreach (string hidden in new[] { "remindConnectFb", "noInternetConnection", "loadingAnimation" }) {
			view.transform.Find (hidden).gameObject.SetActive (false);
		}
		Bind<Button> (view.transform.Find ("remindConnectFb").gameObject, leaderboard, "connectFacebook");
		Resources.prefabs [path] = view;
	}

	static void FriendList (Transform canvas, string name, string send, ListItemInviteFB row)
	{
		GameObject popup = Add (canvas, name, false);
		var list = popup.AddComponent<ListAskFriendForLife> ();
		Transform image = Add (popup.transform, "Image").transform;
		foreach (string arrow in new[] { "Previous", "PreviousInActive", "Next", "NextInActive" }) {
			Add (image, arrow, false);
		}
		GameObject scroll = Add (image, "ScrollViewInviteFB");
		scroll.AddComponent<ScrollRect> ().content = (RectTransform)Add (scroll.transform, "listItemFBUserContainer").transform;
		GameObject search = Add (image, "SearchGroup", false);
		Add (Add (search.transform, "InputField").transform, "Text").AddComponent<Text> ();
		Wire (list, row);
		foreach (GameObject hidden in new[] { list.toggleSelectAll, list.toggleDeselectAll, list.remindConnectFb, list.noInternetConnection,
				list.buttonSendRequest, list.loadingAnimation.gameObject, list.closeButton }) {
			hidden.SetActive (false);
		}
		Bind<Button> (image.Find ("Previous").gameObject, list, "doPreviousItems");
		Bind<Button> (image.Find ("Next").gameObject, list, "doNextItems");
		Bind<Button> (Add (search.transform, "Search"), list, "doSearch");
		Bind<Toggle> (list.toggleSelectAll, list, "TglSelectAllClickHandler");
		Bind<Toggle> (list.toggleDeselectAll, list, "TglDeSelectAllClickHandler");
		Bind<Button> (list.buttonSendRequest, list, send);
		Bind<Button> (list.remindConnectFb, list, "connectFacebook");
		Bind<Button> (list.closeButton, popup, "SetActive", false);
	}

	static GameObject Add (Transform parent, string name, bool active = true)
	{
		var gameObject = new GameObject (name);
		gameObject.SetActive (active);
		if (parent != null) {
			gameObject.transform.SetParent (parent, false);
		}
		return gameObject;
	}

	/// <summary>
	/// An object outside the scene, as a prefab is: nothing runs on it.
	/// </summary>
	static GameObject Prefab (string name)
	{
		GameObject prefab = Add (null, name);
		GameObject.roots.Remove (prefab);
		return prefab;
	}

	/// <summary>
	/// Unity's Button and Toggle reach their handlers through onClick and onValueChanged events;
	/// here a tap calls the one bound method by name with its argument.
	/// </summary>
	static T Bind<T> (GameObject gameObject, UnityEngine.Object target, string method, object argument = null) where T : Selectable
	{
		T selectable = gameObject.GetComponent<T> () ?? gameObject.AddComponent<T> ();
		selectable.target = target;
		selectable.method = method;
		selectable.argument = argument;
		return selectable;
	}

	/// <summary>
	/// Sets the component's public fields as the Inspector would: sprites are blank placeholders named as
	/// the field, a field of a prefab's type takes that prefab, and any other object is the descendant
	/// named as the field (any case), made where there is none.
	/// </summary>
	static T Wire<T> (T component, params UnityEngine.Object[] prefabs) where T : Component
	{
		foreach (FieldInfo field in component.GetType ().GetFields (BindingFlags.Public | BindingFlags.Instance)) {
			Type type = field.FieldType;
			if (type == typeof (Sprite)) {
				field.SetValue (component, new Sprite { name = field.Name });
			} else if (type == typeof (Sprite[])) {
				field.SetValue (component, Enumerable.Range (0, 3).Select (i => new Sprite { name = field.Name + i }).ToArray ());
			} else if (prefabs.FirstOrDefault (type.IsInstanceOfType) is UnityEngine.Object prefab) {
				field.SetValue (component, prefab);
			} else if (type == typeof (GameObject) || type.IsSubclassOf (typeof (Component))) {
				GameObject child = component.transform.All ().FirstOrDefault (t => string.Equals (t.gameObject.name, field.Name, StringComparison.OrdinalIgnoreCase))?.gameObject
					?? Add (component.transform, field.Name);
				field.SetValue (component, type == typeof (GameObject) ? child : child.components.FirstOrDefault (type.IsInstanceOfType) ?? child.AddComponent (type));
			}
		}
		return component;
	}
}
