// Stand-in for the native plugin (Assets/Plugins/ContactNative) with the game's server and Facebook
// sign-in behind it. The server's data is read from a JSON file; each call is worked out from it, its
// answer reaches the receiver's static Instance on the next frame, and a console line says what it did.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Assets.Plugins.ContactNative
{
	public class ServerData
	{
		public string signedIn = "";
		public int pageSize = 5;
		public List<Player> players = new List<Player> ();
		public List<Message> gifts = new List<Message> (), requests = new List<Message> (), invites = new List<Message> ();
	}

	public class Player
	{
		public string id, name, avatar;
		public List<string> friends = new List<string> ();
		public Dictionary<string, Result> scores = new Dictionary<string, Result> ();
	}

	public class Result
	{
		public int score, star;
	}

	public class Message
	{
		public string from, to;
	}

	public static class ContactNative
	{
		internal static ServerData data;
		static string file, folder;

		internal static void Load (string path)
		{
			file = Path.GetFullPath (path);
			folder = Path.GetDirectoryName (file);
			data = JsonSerializer.Deserialize<ServerData> (File.ReadAllText (path), new JsonSerializerOptions { IncludeFields = true });
		}

		/// <summary>
		/// The device's connection: the data file's "online", read at each call, so that it can change while
		/// the game runs.
		/// </summary>
		static bool Online () =>
			!(JsonDocument.Parse (File.ReadAllText (file)).RootElement.TryGetProperty ("online", out JsonElement online) && online.ValueKind == JsonValueKind.False);

		internal static Player Find (string id) => data.players.Find (player => player.id == id);

		/// <summary>
		/// A file: URL of the avatar file beside the data file, empty where the player has none.
		/// </summary>
		internal static string AvatarUrl (Player player) =>
			string.IsNullOrEmpty (player.avatar) ? "" : new Uri (Path.Combine (folder, player.avatar)).AbsoluteUri;

		/// <summary>
		/// The player that the call is for (an empty id stands for the account signed in on the device),
		/// or null once the receiver is told that the device is offline or the sign-in failed.
		/// </summary>
		static Player SignIn (string call, string idUser, Func<MonoBehaviour> receiver)
		{
			bool online = Online ();
			Player player = online ? Find (string.IsNullOrEmpty (idUser) ? data.signedIn : idUser) : null;
			Console.WriteLine ("plugin: " + call + " for '" + idUser + "': " + (player != null ? player.id : online ? "sign-in failed" : "offline"));
			if (player == null) {
				Reply (receiver, online ? "failedToConnectFB" : "setNoInternetConnection", null);
			}
			return player;
		}

		static void Reply (Func<MonoBehaviour> receiver, string method, string json)
		{
			if (receiver != null) {
				PlayerLoop.replies.Add (() => {
					MonoBehaviour instance = receiver ();
					if (instance != null) {
						Behaviour.Call (instance, method, json);
					}
				});
			}
		}

		public static void getFriendFBHighScoreUnity (string idUser, string level)
		{
			Player me = SignIn ("getFriendFBHighScoreUnity", idUser, () => FBFriendsLeaderboard.Instance);
			if (me != null) {
				Reply (() => FBFriendsLeaderboard.Instance, "displayFacebookUser", Ranking (me, level, data.players.Where (player => player == me || me.friends.Contains (player.id))));
			}
		}

		public static void getGloblalPlayerHighScoreUnity (string idUser, string level)
		{
			Player me = SignIn ("getGloblalPlayerHighScoreUnity", idUser, () => GlobalLeaderboard.Instance);
			if (me != null) {
				Reply (() => GlobalLeaderboard.Instance, "displayFacebookUser", Ranking (me, level, data.players));
			}
		}

		/// <summary>
		/// The players by score on the level, best first: my_score is the player's entry, friends the top 10
		/// and the player's own entry last where the player ranks beyond 10.
		/// </summary>
		static string Ranking (Player me, string level, IEnumerable<Player> players)
		{
			Func<Player, Result> result = player => player.scores.GetValueOrDefault (level) ?? new Result ();
			List<Player> ranking = players.OrderByDescending (player => result (player).score).ToList ();
			Func<Player, object> entry = player => new {
				id = player.id, name = player.name, avatar = AvatarUrl (player),
				score = result (player).score, star = result (player).star, order_number = ranking.IndexOf (player) + 1
			};
			List<Player> top = ranking.Take (10).ToList ();
			if (!top.Contains (me)) {
				top.Add (me);
			}
			return JsonSerializer.Serialize (new { my_score = entry (me), friends = top.Select (entry) });
		}

		public static void getFBFriendToAskLifeByNextPageIdUnity (string idUser, string after) => FriendPage (idUser, after, true);

		public static void getFBFriendToAskLifeByPreviousPageIdUnity (string idUser, string before) => FriendPage (idUser, before, false);

		/// <summary>
		/// One page of the player's friends, paged as the Graph API pages them, with friend ids as cursors:
		/// the page after the cursor, or the one that ends before it; the first page for an empty cursor.
		/// </summary>
		static void FriendPage (string idUser, string cursor, bool next)
		{
			Player me = SignIn (next ? "getFBFriendToAskLifeByNextPageIdUnity" : "getFBFriendToAskLifeByPreviousPageIdUnity", idUser, () => ListAskFriendForLife.Instance);
			if (me == null) {
				return;
			}
			List<Player> friends = me.friends.Select (Find).Where (friend => friend != null).ToList ();
			int at = friends.FindIndex (friend => friend.id == cursor);
			int start = at < 0 ? 0 : next ? at + 1 : Math.Max (0, at - data.pageSize);
			int end = at < 0 || next ? Math.Min (friends.Count, start + data.pageSize) : at;
			List<Player> page = friends.GetRange (start, Math.Max (0, end - start));
			var paging = new Dictionary<string, object> {
				["cursors"] = new { before = page.FirstOrDefault ()?.id ?? "", after = page.LastOrDefault ()?.id ?? "" }
			};
			if (end < friends.Count) {
				paging ["next"] = "after=" + page.Last ().id;
			}
			if (start > 0) {
				paging ["previous"] = "before=" + page.First ().id;
			}
			var entries = page.Select (friend => new {
				id = friend.id, name = friend.name,
				picture = new { data = AvatarUrl (friend) == "" ? (object)new { } : new { url = AvatarUrl (friend) } }
			});
			Reply (() => ListAskFriendForLife.Instance, "displayFacebookUser", JsonSerializer.Serialize (new { data = entries, paging }));
		}

		public static void sendLifeFBRequestUnity (string idUser, string friendIds, string type) => Send ("life request", idUser, friendIds, data.requests);

		public static void sendInviteFBRequestUnity (string idUser, string friendIds) => Send ("invitation", idUser, friendIds, data.invites);

		static void Send (string what, string idUser, string friendIds, List<Message> messages)
		{
			Player me = SignIn ("send " + what, idUser, null);
			if (me != null) {
				foreach (string friend in friendIds.Split (',', StringSplitOptions.RemoveEmptyEntries)) {
					messages.Add (new Message { from = me.id, to = friend });
					Console.WriteLine ("plugin: " + what + " from " + me.id + " to " + friend);
				}
			}
		}

		/// <summary>
		/// Answers the friend's request with a gift of that type.
		/// </summary>
		public static void acceptFriendFBRequestUnity (string idUser, string type, string friendId)
		{
			Player me = SignIn ("acceptFriendFBRequestUnity", idUser, null);
			if (me != null && data.requests.RemoveAll (m => m.from == friendId && m.to == me.id) > 0) {
				data.gifts.Add (new Message { from = me.id, to = friendId });
				Console.WriteLine ("plugin: " + type + " sent from " + me.id + " to " + friendId);
			}
		}

		public static void markGiftReceivedFromFBUserUnity (string idUser, string type, string friendId)
		{
			Player me = SignIn ("markGiftReceivedFromFBUserUnity", idUser, null);
			if (me != null && data.gifts.RemoveAll (m => m.from == friendId && m.to == me.id) > 0) {
				Console.WriteLine ("plugin: " + type + " from " + friendId + " received by " + me.id);
			}
		}

		/// <summary>
		/// Its answer is for the level map, which this project doesn't hold: the console line is all.
		/// </summary>
		public static void getBestUserFBOnLevelMapUnity (string idUser, string type)
		{
			SignIn ("getBestUserFBOnLevelMapUnity (" + type + ")", idUser, null);
		}
	}
}
