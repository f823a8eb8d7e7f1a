// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.EventSystems): it is no engine and
// draws nothing. It keeps the scene's objects and sends Unity's messages; the host (example/) plays the
// rest through Host, Input, Screen and LayerMask.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using UnityEngine.EventSystems;

namespace UnityEngine
{
#pragma warning disable 660, 661
	public class Object
	{
		internal bool destroyed;

		// As in Unity, a destroyed object compares equal to null.
		public static bool operator == (Object a, Object b)
		{
			bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
			return aNull || bNull ? aNull == bNull : ReferenceEquals (a, b);
		}

		public static bool operator != (Object a, Object b) => !(a == b);
	}
#pragma warning restore 660, 661

	public class GameObject : Object
	{
		public string name;
		public int layer;
		public Transform transform;
		internal List<Component> components = new List<Component> ();
		bool active = true;

		public GameObject (string name)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			Host.roots.Add (transform);
		}

		public bool activeSelf => active;

		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive (bool value)
		{
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy) {
				Host.Broadcast (transform, value);
			}
		}

		public T GetComponent<T> () => components.OfType<T> ().FirstOrDefault ();

		public T AddComponent<T> () where T : Component => (T) AddComponent (typeof (T));

		public Component AddComponent (Type type)
		{
			foreach (RequireComponent require in type.GetCustomAttributes<RequireComponent> (true)) {
				if (!components.Any (require.m_Type0.IsInstanceOfType)) {
					AddComponent (require.m_Type0);
				}
			}
			Component component = (Component) Activator.CreateInstance (type);
			component.gameObject = this;
			components.Add (component);
			if (activeInHierarchy && component is MonoBehaviour behaviour) {
				Host.Enable (behaviour, true);
			}
			return component;
		}

		// A path with '/' is looked up from a root object, a plain name anywhere; active objects only.
		public static GameObject Find (string name)
		{
			string[] parts = name.Split ('/', 2);
			Transform found = parts.Length > 1
				? Host.roots.FirstOrDefault (t => t.gameObject.name == parts [0])?.Find (parts [1])
				: Host.All (Host.roots).FirstOrDefault (t => t.gameObject.name == name && t.gameObject.activeInHierarchy);
			return found != null && found.gameObject.activeInHierarchy ? found.gameObject : null;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform => gameObject.transform;

		public T GetComponent<T> () => gameObject.GetComponent<T> ();
	}

	public class Transform : Component
	{
		Transform parentTransform;
		internal List<Transform> children = new List<Transform> ();

		public Transform parent {
			get { return parentTransform; }
			set {
				(parentTransform == null ? Host.roots : parentTransform.children).Remove (this);
				parentTransform = value;
				(value == null ? Host.roots : value.children).Add (this);
			}
		}

		public Transform Find (string path)
		{
			Transform found = this;
			foreach (string name in path.Split ('/')) {
				found = found?.children.FirstOrDefault (t => t.gameObject.name == name);
			}
			return found;
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, live, started;

		// Runs to the first yield at once; Host.Frame steps it after that.
		public void StartCoroutine (IEnumerator routine)
		{
			Host.Step (routine);
		}

		public static void print (object message)
		{
			Debug.Log (message);
		}
	}

	public class Camera : Behaviour
	{
		public int cullingMask = -1;
	}

	/// <summary>
	/// The host's part: frames, taps and unloading the scene.
	/// </summary>
	public static class Host
	{
		internal static List<Transform> roots = new List<Transform> ();
		static List<IEnumerator> coroutines = new List<IEnumerator> ();

		internal static IEnumerable<Transform> All (List<Transform> level) => level.ToList ().SelectMany (t => All (t.children).Prepend (t));

		static List<MonoBehaviour> Behaviours () => All (roots).SelectMany (t => t.gameObject.components).OfType<MonoBehaviour> ().ToList ();

		public static void Frame ()
		{
			List<MonoBehaviour> behaviours = Behaviours ();
			// Only Start and Update are sent here; Unity also sends LateUpdate every frame.
			foreach (MonoBehaviour behaviour in behaviours.Where (b => b.live && b.enabled && !b.started)) {
				behaviour.started = true;
				Send (behaviour, "Start");
			}
			foreach (MonoBehaviour behaviour in behaviours.Where (b => b.live && b.enabled && b.started)) {
				Send (behaviour, "Update");
			}
			foreach (IEnumerator routine in coroutines.ToList ()) {
				Step (routine);
			}
			Input.keysDown.Clear ();
		}

		public static bool Tap (string name)
		{
			GameObject target = GameObject.Find (name);
			if (target == null) {
				return false;
			}
			// Only EventTrigger components on the named object itself get the click; Unity's event
			// system raycasts a screen point and passes the click up the parents to the first
			// object that handles it.
			foreach (EventTrigger trigger in target.components.OfType<EventTrigger> ().ToList ()) {
				Guard (() => trigger.OnPointerClick (new PointerEventData ()));
			}
			return true;
		}

		public static void Unload ()
		{
			// No OnDisable is sent before OnDestroy here; Unity sends OnDisable to enabled scripts
			// before OnDestroy when a scene unloads.
			foreach (MonoBehaviour behaviour in Behaviours ().Where (b => b.awoken)) {
				Send (behaviour, "OnDestroy");
			}
			foreach (Transform t in All (roots).ToList ()) {
				t.destroyed = t.gameObject.destroyed = true;
				t.gameObject.components.ForEach (c => c.destroyed = true);
			}
			roots.Clear ();
			coroutines.Clear ();
		}

		internal static void Broadcast (Transform t, bool enable)
		{
			foreach (MonoBehaviour behaviour in t.gameObject.components.OfType<MonoBehaviour> ().ToList ()) {
				Enable (behaviour, enable);
			}
			foreach (Transform child in t.children.Where (c => c.gameObject.activeSelf).ToList ()) {
				Broadcast (child, enable);
			}
		}

		internal static void Enable (MonoBehaviour behaviour, bool enable)
		{
			if (behaviour.live == enable) {
				return;
			}
			behaviour.live = enable;
			if (enable && !behaviour.awoken) {
				behaviour.awoken = true;
				Send (behaviour, "Awake");
			}
			if (behaviour.enabled) {
				Send (behaviour, enable ? "OnEnable" : "OnDisable");
			}
		}

		internal static void Step (IEnumerator routine)
		{
			coroutines.Remove (routine);
			Guard (() => {
				// The yielded value is never read, so every yield, WaitForEndOfFrame included,
				// resumes at the next Frame; Unity resumes WaitForEndOfFrame at the end of the
				// same frame, after rendering.
				if (routine.MoveNext ()) {
					coroutines.Add (routine);
				}
			});
		}

		static void Send (MonoBehaviour behaviour, string message)
		{
			MethodInfo method = behaviour.GetType ().GetMethod (message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
			if (method != null) {
				Guard (() => method.Invoke (behaviour, BindingFlags.DoNotWrapExceptions, null, null, null));
			}
		}

		// As Unity does, an exception in a script is logged and the frame goes on.
		static void Guard (Action action)
		{
			try {
				action ();
			} catch (Exception e) {
				Debug.LogError (e);
			}
		}
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		public TextureFormat format;
		Color[] pixels;

		public Texture2D (int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			this.width = width;
			this.height = height;
			format = textureFormat;
			pixels = new Color[width * height];
		}

		public Color GetPixel (int x, int y) => pixels [y * width + x];

		public void SetPixel (int x, int y, Color color) => pixels [y * width + x] = color;

		public Color[] GetPixels () => (Color[]) pixels.Clone ();

		public void SetPixels (Color[] colors) => colors.CopyTo (pixels, 0);

		/// <summary>
		/// Does nothing here, as the pixels live only in this array; Unity's Apply uploads the
		/// changed pixels to the GPU.
		/// </summary>
		public void Apply ()
		{
		}

		// No renderer: the screen reads black.
		public void ReadPixels (Rect source, int destX, int destY)
		{
			// source.x and source.y are ignored, unlike Unity, which reads the given rectangle of
			// the screen.
			for (int y = 0; y < (int) source.height; y++) {
				for (int x = 0; x < (int) source.width; x++) {
					SetPixel (destX + x, destY + y, new Color (0, 0, 0, 1));
				}
			}
		}

		public byte[] EncodeToPNG ()
		{
			using Image<Rgba32> image = new Image<Rgba32> (width, height);
			for (int y = 0; y < height; y++) {
				for (int x = 0; x < width; x++) {
					Color c = GetPixel (x, y);
					image [x, height - 1 - y] = new Rgba32 (c.r, c.g, c.b, c.a);
				}
			}
			MemoryStream stream = new MemoryStream ();
			image.SaveAsPng (stream);
			return stream.ToArray ();
		}
	}

	public enum TextureFormat
	{
		RGB24 = 3,
		ARGB32 = 5
	}

	/// <summary>
	/// Equality is the record's exact float comparison; Unity's Color == counts nearly equal
	/// colours as equal.
	/// </summary>
	public record struct Color (float r, float g, float b, float a)
	{
		public static Color operator * (Color c, float f) => new Color (c.r * f, c.g * f, c.b * f, c.a * f);

		public static Color operator + (Color a, Color b) => new Color (a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);
	}

	public record struct Vector2 (float x, float y);

	public record struct Rect (float x, float y, float width, float height);

	public static class Screen
	{
		public static int width, height;
	}

	public enum KeyCode
	{
		G = 103
	}

	public static class Input
	{
		public static HashSet<KeyCode> keysDown = new HashSet<KeyCode> ();

		public static bool GetKeyDown (KeyCode key) => keysDown.Contains (key);
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, int> ints = new Dictionary<string, int> ();

		/// <summary>
		/// Kept in memory for this process only; Unity's PlayerPrefs keeps values on disk between
		/// runs.
		/// </summary>
		public static int GetInt (string key, int defaultValue) => ints.GetValueOrDefault (key, defaultValue);

		public static void SetInt (string key, int value) => ints [key] = value;
	}

	public static class LayerMask
	{
		// Unity's built-in "UI" layer; the host adds the project's user layers.
		public static Dictionary<string, int> layers = new Dictionary<string, int> { { "UI", 5 } };

		public static int NameToLayer (string layerName) => layers.GetValueOrDefault (layerName, -1);
	}

	public static class Debug
	{
		public static void Log (object message) => Console.WriteLine (message);

		public static void LogError (object message) => Console.WriteLine ("Error: " + message);
	}

	public static class Application
	{
		public static string persistentDataPath => Directory.CreateDirectory (Path.Combine (Path.GetTempPath (), "FenbeLio")).FullName;
	}

	public class WaitForEndOfFrame
	{
	}

	[AttributeUsage (AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type m_Type0;

		public RequireComponent (Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}
	}

	public class SerializeField : Attribute
	{
	}

	public class HideInInspector : Attribute
	{
	}

	// No phone: a Java class or object is only its name, and a call is printed.
	public class AndroidJavaObject
	{
		protected string name;

		public AndroidJavaObject (string className)
		{
			name = className;
		}

		public override string ToString () => name;
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass (string className) : base (className)
		{
		}

		public T GetStatic<T> (string fieldName) => (T) (object) new AndroidJavaObject (name + "." + fieldName);

		public void CallStatic (string methodName, params object[] args)
		{
			Debug.Log ("Android: " + name + "." + methodName + " (" + string.Join (", ", args) + ")");
		}
	}
}

namespace UnityEngine.UI
{
	public class InputField : MonoBehaviour
	{
		public string text = string.Empty;
	}

	public class Text : MonoBehaviour
	{
		public string text;
	}

	public class RawImage : MonoBehaviour
	{
		public Texture texture;
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
	}

	public class EventTrigger : MonoBehaviour
	{
		/// <summary>
		/// Does nothing in this stub; Unity's EventTrigger runs the entries registered in its
		/// triggers list for PointerClick.
		/// </summary>
		public virtual void OnPointerClick (PointerEventData eventData)
		{
		}
	}
}
