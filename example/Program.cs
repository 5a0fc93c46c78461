// The start: does Unity's part for the scripts. Loads the server data, builds the scene, runs a frame,
// then takes one command a line from standard input and runs two seconds of frames after each.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
	static void Main (string[] args)
	{
		Scene.Build (args.Length > 0 ? args [0] : Path.Combine (AppContext.BaseDirectory, "players.json"));
		PlayerLoop.Frame ();
		for (string line; (line = Console.ReadLine ()) != null;) {
			Run (line, Console.Out);
		}
	}

	/// <summary>
	/// open PATH, close PATH, tap PATH, type PATH TEXT, send PATH METHOD [ARG], show [PATH].
	/// </summary>
	internal static void Run (string line, TextWriter output)
	{
		string[] words = line.Trim ().Split (' ', 3);
		Transform target = Find (words.Length > 1 ? words [1] : "");
		if (words [0] == "show" && words.Length == 1) {
			foreach (GameObject root in GameObject.roots.ToArray ()) {
				Show (root.transform, "", output);
			}
		} else if (target == null) {
			output.WriteLine ("no object at " + (words.Length > 1 ? words [1] : "(no path)"));
			return;
		} else if (words [0] == "open" || words [0] == "close") {
			target.gameObject.SetActive (words [0] == "open");
		} else if (words [0] == "tap") {
			target.GetComponent<Selectable> ()?.Tap ();
		} else if (words [0] == "type") {
			target.GetComponent<Text> ().text = words.Length > 2 ? words [2] : "";
		} else if (words [0] == "send" && words.Length > 2) {
			string[] call = words [2].Split (' ', 2);
			target.gameObject.SendMessage (call [0], call.Length > 1 ? call [1] : null);
		} else if (words [0] == "show") {
			Show (target, "", output);
		} else {
			output.WriteLine ("commands: open PATH, close PATH, tap PATH, type PATH TEXT, send PATH METHOD [ARG], show [PATH]");
			return;
		}
		for (float end = PlayerLoop.time + 2f; PlayerLoop.time < end;) {
			PlayerLoop.Frame ();
		}
	}

	/// <summary>
	/// The object at a path from a scene root, such as CanvasGlobal/PopupLeaderboard/Image.
	/// </summary>
	internal static Transform Find (string path)
	{
		string[] parts = path.Split ('/', 2);
		GameObject root = GameObject.roots.Find (r => r.name == parts [0]);
		return root == null || parts.Length == 1 ? root?.transform : root.transform.Find (parts [1]);
	}

	static void Show (Transform transform, string indent, TextWriter output)
	{
		GameObject gameObject = transform.gameObject;
		if (!gameObject.activeSelf) {
			return;
		}
		string line = indent + gameObject.name + (gameObject.kept ? " (kept on load)" : "");
		foreach (Component component in gameObject.components) {
			line += component switch {
				Text text => " \"" + text.text + "\"",
				Image image => " [" + image.sprite?.name + "]",
				Toggle toggle => toggle.isOn ? " (on)" : " (off)",
				Button button when !button.enabled => " (disabled)",
				InitScript init => " lives " + init.lives,
				_ => ""
			};
		}
		output.WriteLine (line);
		foreach (Transform child in transform) {
			Show (child, indent + "  ", output);
		}
	}
}
