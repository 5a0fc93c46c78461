// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI): only the members that the scripts, the
// scene stand-in and the example call, behaving as Unity's do. PlayerLoop stands in for Unity's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		internal virtual bool dead => false;

		// A destroyed object compares equal to null, as in Unity.
		public static bool operator == (Object a, Object b)
		{
			bool aNull = (object)a == null || a.dead, bNull = (object)b == null || b.dead;
			return aNull || bNull ? aNull && bNull : ReferenceEquals (a, b);
		}

		public static bool operator != (Object a, Object b) => !(a == b);

		public override bool Equals (object other) => ReferenceEquals (this, other);

		public override int GetHashCode () => base.GetHashCode ();

		/// <summary>
		/// Copies the object's whole hierarchy; fields that point into it point at the copies.
		/// </summary>
		public static T Instantiate<T> (T original) where T : Object
		{
			GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
			var map = new Dictionary<Object, Object> ();
			GameObject.hold++;
			GameObject copy = Copy (source, null, map);
			foreach (var pair in map) {
				if (pair.Key is Component from && !(from is Transform)) {
					CopyFields (from, pair.Value, map);
				}
			}
			copy.name = source.name + "(Clone)";
			GameObject.hold--;
			copy.Refresh ();
			return (T)map [original];
		}

		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation)
		{
			Object copy = Instantiate (original);
			Transform transform = (copy as GameObject ?? ((Component)copy).gameObject).transform;
			transform.position = position;
			transform.rotation = rotation;
			return copy;
		}

		static GameObject Copy (GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var copy = new GameObject (source.name);
			copy.SetActive (source.activeSelf);
			if (parent != null) {
				copy.transform.SetParent (parent, false);
			}
			map [source] = copy;
			map [source.transform] = copy.transform;
			CopyFields (source.transform, copy.transform, map);
			foreach (Component component in source.components.Skip (1)) {
				map [component] = copy.AddComponent (component.GetType ());
			}
			foreach (Transform child in source.transform) {
				Copy (child.gameObject, copy.transform, map);
			}
			return copy;
		}

		static void CopyFields (object from, object to, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo field in from.GetType ().GetFields (BindingFlags.Public | BindingFlags.Instance)) {
				object value = field.GetValue (from);
				if (value is Object[] array) {
					array = (Object[])array.Clone ();
					for (int i = 0; i < array.Length; i++) {
						array [i] = Remap (array [i], map);
					}
					value = array;
				} else if (value is Object reference) {
					value = Remap (reference, map);
				}
				field.SetValue (to, value);
			}
		}

		static Object Remap (Object reference, Dictionary<Object, Object> map) =>
			(object)reference != null && map.TryGetValue (reference, out Object copy) ? copy : reference;

		/// <summary>
		/// Takes effect at the end of the frame.
		/// </summary>
		public static void Destroy (Object obj)
		{
			// Only a GameObject is destroyed here, and OnDestroy is never called; Unity's Destroy
			// also removes a component passed to it and calls OnDestroy.
			if (obj is GameObject gameObject) {
				PlayerLoop.doomed.Add (gameObject);
			}
		}

		public static void DontDestroyOnLoad (Object target)
		{
			(target as GameObject ?? ((Component)target).gameObject).kept = true;
		}
	}

	public class GameObject : Object
	{
		internal static List<GameObject> roots = new List<GameObject> ();
		internal static int hold;
		internal List<Component> components = new List<Component> ();
		internal bool destroyed, kept;
		bool active = true;

		/// <summary>
		/// A new object is a root of the scene.
		/// </summary>
		public GameObject (string name)
		{
			this.name = name;
			// Every object here starts with a RectTransform, while Unity's new GameObject gets a
			// plain Transform.
			Attach (new RectTransform ());
			roots.Add (this);
		}

		internal override bool dead => destroyed;

		public GameObject gameObject => this;

		public Transform transform => (Transform)components [0];

		public bool activeSelf => active;

		public bool activeInHierarchy => active && !destroyed &&
			(transform.parent == null ? roots.Contains (this) : transform.parent.gameObject.activeInHierarchy);

		public void SetActive (bool value)
		{
			active = value;
			Refresh ();
		}

		public T GetComponent<T> () => components.OfType<T> ().FirstOrDefault ();

		public T AddComponent<T> () where T : Component => (T)AddComponent (typeof (T));

		internal Component AddComponent (Type type)
		{
			Component component = Attach ((Component)Activator.CreateInstance (type));
			Refresh ();
			return component;
		}

		Component Attach (Component component)
		{
			component.gameObject = this;
			components.Add (component);
			return component;
		}

		/// <summary>
		/// Matches the whole name only, while Unity's GameObject.Find reads a name holding '/' as a
		/// path.
		/// </summary>
		public static GameObject Find (string name) =>
			roots.SelectMany (root => root.transform.All ()).Select (t => t.gameObject)
				.FirstOrDefault (gameObject => gameObject.name == name && gameObject.activeInHierarchy);

		/// <summary>
		/// A method name that no component has is skipped silently, while Unity logs an error for a
		/// message with no receiver.
		/// </summary>
		public void SendMessage (string methodName, object value)
		{
			foreach (Component component in components.ToList ()) {
				Behaviour.Call (component, methodName, value);
			}
		}

		/// <summary>
		/// Runs Awake and OnEnable on what this change made active in the hierarchy.
		/// </summary>
		internal void Refresh ()
		{
			if (hold == 0) {
				foreach (Transform t in transform.All ()) {
					foreach (MonoBehaviour behaviour in t.gameObject.components.OfType<MonoBehaviour> ().ToList ()) {
						behaviour.Refresh ();
					}
				}
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform => gameObject.transform;

		internal override bool dead => gameObject.destroyed;

		public T GetComponent<T> () => gameObject.GetComponent<T> ();
	}

	public class Transform : Component, IEnumerable
	{
		public Vector3 position;
		public Quaternion rotation;
		internal List<Transform> children = new List<Transform> ();
		Transform parentTransform;

		public Transform parent => parentTransform;

		/// <summary>
		/// worldPositionStays is ignored here; Unity, given true, shifts the local position to keep
		/// the world position.
		/// </summary>
		public void SetParent (Transform parent, bool worldPositionStays)
		{
			if (parentTransform != null) {
				parentTransform.children.Remove (this);
			} else {
				GameObject.roots.Remove (gameObject);
			}
			parentTransform = parent;
			if (parent != null) {
				parent.children.Add (this);
			} else {
				GameObject.roots.Add (gameObject);
			}
			gameObject.Refresh ();
		}

		/// <summary>
		/// Finds a descendant by child names such as "A/B", inactive ones too.
		/// </summary>
		public Transform Find (string path)
		{
			Transform found = this;
			foreach (string name in path.Split ('/')) {
				found = found?.children.FirstOrDefault (child => child.gameObject.name == name);
			}
			return found;
		}

		public IEnumerator GetEnumerator () => children.ToList ().GetEnumerator ();

		internal List<Transform> All () => children.ToList ().SelectMany (child => child.All ()).Prepend (this).ToList ();
	}

	public class RectTransform : Transform
	{
		public Vector3 anchoredPosition3D;
		public Vector2 anchorMin, anchorMax, offsetMin, offsetMax;
	}

	public class Behaviour : Component
	{
		public bool enabled = true;

		/// <summary>
		/// Calls the method by name, its one argument converted to the parameter's type.
		/// </summary>
		internal static void Call (object target, string method, object argument)
		{
			MethodInfo info = target.GetType ().GetMethod (method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			if (info != null) {
				ParameterInfo[] parameters = info.GetParameters ();
				object[] arguments = parameters.Length == 0 ? null : new[] { Convert.ChangeType (argument, parameters [0].ParameterType) };
				info.Invoke (target, BindingFlags.DoNotWrapExceptions, null, arguments, null);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, live;

		internal void Refresh ()
		{
			bool was = live;
			live = gameObject.activeInHierarchy;
			// The enabled flag is not checked and OnDisable is never called here, while Unity
			// skips OnEnable and Start for a disabled behaviour and calls OnDisable on
			// deactivation.
			if (live && !was) {
				if (!awoken) {
					awoken = true;
					Call (this, "Awake", null);
				}
				Call (this, "OnEnable", null);
			}
		}

		/// <summary>
		/// Runs the routine to its first yield at once, and the rest as the frames go by.
		/// </summary>
		public void StartCoroutine (IEnumerator routine)
		{
			if (routine.MoveNext ()) {
				PlayerLoop.routines.Add (new PlayerLoop.Routine { owner = this, steps = routine, due = PlayerLoop.Due (routine.Current) });
			}
		}

		public void StopAllCoroutines () => PlayerLoop.routines.RemoveAll (routine => routine.owner == this);
	}

	/// <summary>
	/// Stands in for Unity's frame loop: each frame runs the pending Starts, the native plugin's replies,
	/// the coroutines whose wait is over, then the Destroys, and adds a fixed step of game time.
	/// </summary>
	internal static class PlayerLoop
	{
		internal class Routine
		{
			internal MonoBehaviour owner;
			internal IEnumerator steps;
			internal float due;
		}

		internal const float step = 0.125f;
		internal static float time;
		internal static List<Action> replies = new List<Action> ();
		internal static List<Routine> routines = new List<Routine> ();
		internal static List<GameObject> doomed = new List<GameObject> ();

		internal static float Due (object wait) => time + (wait is WaitForSeconds seconds ? seconds.seconds : 0f);

		internal static void Reset ()
		{
			GameObject.roots.Clear ();
			replies.Clear ();
			routines.Clear ();
			doomed.Clear ();
			time = 0f;
		}

		/// <summary>
		/// No Update or LateUpdate runs here, and game time moves by the fixed step, unlike Unity,
		/// whose frames call Update and advance by real elapsed time.
		/// </summary>
		internal static void Frame ()
		{
			time += step;
			List<Action> due = replies;
			replies = new List<Action> ();
			foreach (MonoBehaviour behaviour in GameObject.roots.ToList ().SelectMany (root => root.transform.All ())
					.SelectMany (t => t.gameObject.components.OfType<MonoBehaviour> ()).ToList ()) {
				if (behaviour.live && !behaviour.started && behaviour.gameObject.activeInHierarchy) {
					behaviour.started = true;
					Behaviour.Call (behaviour, "Start", null);
				}
			}
			foreach (Action reply in due) {
				reply ();
			}
			foreach (Routine routine in routines.ToList ()) {
				if (!routine.owner.gameObject.activeInHierarchy) {
					routines.Remove (routine);
				} else if (routine.steps.Current is WWW www ? www.isDone : time >= routine.due) {
					if (routine.steps.MoveNext ()) {
						routine.due = Due (routine.steps.Current);
					} else {
						routines.Remove (routine);
					}
				}
			}
			foreach (GameObject gameObject in doomed) {
				foreach (Transform t in gameObject.transform.All ()) {
					t.gameObject.destroyed = true;
				}
				if (gameObject.transform.parent != null) {
					gameObject.transform.parent.children.Remove (gameObject.transform);
				}
				GameObject.roots.Remove (gameObject);
			}
			doomed.Clear ();
		}
	}

	public class HideInInspector : Attribute
	{
	}

	public class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds (float seconds)
		{
			this.seconds = seconds;
		}
	}

	public class WWW : IDisposable
	{
		static HttpClient http = new HttpClient ();
		string url, failure;
		byte[] bytes;
		Task<byte[]> download;

		public WWW (string url)
		{
			this.url = url;
			try {
				if (url.StartsWith ("file:")) {
					bytes = File.ReadAllBytes (new Uri (url).LocalPath);
				} else {
					download = http.GetByteArrayAsync (url);
				}
			} catch (Exception e) {
				failure = e.Message;
			}
		}

		public bool isDone => download == null || download.IsCompleted;

		public string error => failure ?? (download != null && download.IsCompleted && !download.IsCompletedSuccessfully ? "download failed" : null);

		public Texture2D texture {
			get {
				byte[] data = bytes ?? download.Result;
				Func<int, int> header = at => data.Length >= at + 4 ? data [at] << 24 | data [at + 1] << 16 | data [at + 2] << 8 | data [at + 3] : 0;
				return new Texture2D { name = Path.GetFileNameWithoutExtension (url), width = header (16), height = header (20) };
			}
		}

		/// <summary>
		/// Lets go of the downloaded data.
		/// </summary>
		public void Dispose ()
		{
			bytes = null;
			download = null;
		}
	}

	public class Texture2D : Object
	{
		public int width, height;
	}

	public class Sprite : Object
	{
		/// <summary>
		/// The rect and pivot are ignored; Unity cuts the sprite from that rect of the texture.
		/// </summary>
		public static Sprite Create (Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { name = texture.name };
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect (float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2 (float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3 (float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	public struct Quaternion
	{
	}

	public static class Mathf
	{
		public static int Clamp (int value, int min, int max) => Math.Max (min, Math.Min (max, value));
	}

	public static class Resources
	{
		internal static Dictionary<string, Object> prefabs = new Dictionary<string, Object> ();

		public static Object Load (string path) => prefabs.GetValueOrDefault (path);
	}
}

namespace UnityEngine.UI
{
	public class Image : Behaviour
	{
		public Sprite sprite;

		/// <summary>
		/// An empty body here; Unity resizes the RectTransform to the sprite's pixel size.
		/// </summary>
		public void SetNativeSize ()
		{
		}
	}

	public class Text : Behaviour
	{
		public string text = "";
	}

	public class ScrollRect : Behaviour
	{
		public RectTransform content;
	}

	/// <summary>
	/// A button or toggle, with the handler that the scene binds to a tap: a method of target and its argument.
	/// </summary>
	public class Selectable : Behaviour
	{
		public Object target;
		public string method;
		public object argument;

		internal void Tap ()
		{
			if (gameObject.activeInHierarchy && enabled) {
				if (this is Toggle toggle) {
					toggle.isOn = !toggle.isOn;
				}
				Call (target, method, argument);
			}
		}
	}

	public class Button : Selectable
	{
	}

	public class Toggle : Selectable
	{
		/// <summary>
		/// Setting isOn fires nothing here, while Unity's Toggle.isOn setter raises onValueChanged.
		/// </summary>
		public bool isOn;
	}
}
