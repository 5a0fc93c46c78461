using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using Assets.Plugins.ContactNative;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// Starts the example on the server data of a case and types its commands, as a player would.
/// </summary>
static class World
{
	internal static StringWriter console;
	static string file;

	internal static Player Player (string id, string name, int score = 0, int star = 0, params string[] friends) => new Player {
		id = id, name = name, avatar = id + ".png", friends = friends.ToList (),
		scores = { ["level_1"] = new Result { score = score, star = star } }
	};

	/// <summary>
	/// Writes the data with an avatar file for each player, builds the scene and runs its first frame;
	/// idUser, where given, is the id that the game already knows.
	/// </summary>
	internal static ServerData Start (ServerData data, string idUser = null)
	{
		string folder = Directory.CreateTempSubdirectory ().FullName;
		foreach (Player player in data.players.Where (p => !string.IsNullOrEmpty (p.avatar))) {
			File.WriteAllBytes (Path.Combine (folder, player.avatar), new byte[8]);
		}
		file = Path.Combine (folder, "data.json");
		File.WriteAllText (file, JsonSerializer.Serialize (data, new JsonSerializerOptions { IncludeFields = true }));
		Console.SetOut (console = new StringWriter ());
		Scene.Build (file);
		PlayerLoop.Frame ();
		InitScript.Instance.meInfo.idUser = idUser;
		return ContactNative.data;
	}

	/// <summary>
	/// Takes the device on or off line, in the data file that the plugin reads.
	/// </summary>
	internal static void Online (bool online) => File.WriteAllText (file, "{\"online\": " + (online ? "true" : "false") + "}");

	internal static string Run (params string[] lines)
	{
		var output = new StringWriter ();
		foreach (string line in lines) {
			Program.Run (line, output);
		}
		return output.ToString ();
	}

	internal static GameObject Object (string path) => Program.Find (path)?.gameObject;

	internal static bool Shown (string path) => Object (path)?.activeInHierarchy == true;

	internal static int Calls (string call) => console.ToString ().Split (call).Length - 1;

	internal static string[] Texts (string path) =>
		Object (path).transform.All ().Where (t => t.gameObject.activeInHierarchy && t.GetComponent<Text> () != null)
			.Select (t => t.GetComponent<Text> ().text).ToArray ();
}
