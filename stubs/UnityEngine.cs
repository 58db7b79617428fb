// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement), not Unity:
// only the members that the game's scripts and the example call, running the scripts as the engine
// does. Engine.Run and SceneManager.builders are the stand-in's own, for the host that plays Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {

	public class Object {

		/// <summary>
		/// Removal happens at once and only a GameObject is accepted; Unity's Object.Destroy takes
		/// any Object and delays the destruction until after the current Update loop.
		/// </summary>
		public static void Destroy (GameObject obj) {
			GameObject.scene.Remove (obj);
			obj.components.Clear ();
		}

		public static GameObject Instantiate (GameObject original) {
			var copy = new GameObject (original.name + "(Clone)") { activeSelf = original.activeSelf };
			foreach (var c in original.components) {
				// Each component is a shallow copy whose fields still point where the original's
				// do; Unity's Instantiate points references inside the copied hierarchy at the
				// copies.
				copy.Attach ((Component)c.MemberwiseClone ());
			}
			return copy;
		}

		public static T[] FindObjectsOfType<T> () where T : class {
			return GameObject.scene.Where (o => o.activeSelf).SelectMany (o => o.components.Prepend<object> (o)).OfType<T> ().ToArray ();
		}
	}

	public class GameObject : Object {

		internal static List<GameObject> scene = new ();
		internal List<Component> components = new ();
		public string name;
		public bool activeSelf = true;

		// A prefab is made with inScene false: it stays out of the scene until it is instantiated.
		public GameObject (string name, bool inScene = true) {
			this.name = name;
			if (inScene) {
				scene.Add (this);
			}
		}

		public GameObject gameObject => this;

		public T AddComponent<T> () where T : Component, new () => (T)Attach (new T ());

		internal Component Attach (Component c) {
			c.gameObject = this;
			components.Add (c);
			Wake ();
			return c;
		}

		public T GetComponent<T> () where T : class {
			return GetComponents<T> ().FirstOrDefault ();
		}

		public T[] GetComponents<T> () where T : class {
			return components.OfType<T> ().ToArray ();
		}

		public void SetActive (bool value) {
			activeSelf = value;
			Wake ();
		}

		// Awake goes once to each script of an active object in the scene, after the scene is built.
		internal void Wake () {
			if (activeSelf && scene.Contains (this) && !SceneManager.building) {
				foreach (var b in GetComponents<MonoBehaviour> ().Where (b => !b.awoken)) {
					b.awoken = true;
					b.SendMessage ("Awake");
				}
			}
		}

		public static GameObject Find (string name) => scene.Find (o => o.activeSelf && o.name == name);
	}

	public class Component : Object {

		public GameObject gameObject;

		public string name => gameObject.name;
	}

	public class MonoBehaviour : Component {

		internal bool awoken, started;

		internal bool destroyed => !GameObject.scene.Contains (gameObject);

		// Finds private messages too; what they throw is logged, and the frame goes on.
		public void SendMessage (string methodName, object value = null) {
			try {
				// Only this script is searched, and a missing method is silently ignored; Unity's
				// SendMessage tries every MonoBehaviour on the GameObject and by default logs an
				// error when none has the method.
				GetType ().GetMethod (methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke (this, value == null ? null : new[] { value });
			} catch (TargetInvocationException e) {
				Debug.LogError (methodName + ": " + e.InnerException.Message);
			}
		}

		public void Invoke (string methodName, float time) => InvokeRepeating (methodName, time, 0);

		public void InvokeRepeating (string methodName, float time, float repeatRate) {
			Engine.invokes.Add (new Engine.Call { target = this, method = methodName, due = Engine.now + time, repeat = repeatRate });
		}

		public void StartCoroutine (IEnumerator routine) {
			if (routine.MoveNext ()) {
				Engine.routines.Add ((this, routine));
			}
		}
	}

	// The stand-in's own: runs frames of a fixed length.
	public static class Engine {

		public const float frameLength = 0.02f;
		internal class Call { public MonoBehaviour target; public string method; public double due; public float repeat; }
		internal static List<Call> invokes = new ();
		internal static List<(MonoBehaviour, IEnumerator)> routines = new ();
		internal static AsyncOperation loading;
		internal static double now;

		public static void Run (float seconds) {
			for (int n = (int)Math.Round (seconds / frameLength); n > 0; n--) {
				Frame ();
			}
		}

		static void Frame () {
			Time.deltaTime = frameLength * Time.timeScale;
			now += Time.deltaTime;
			var scripts = Object.FindObjectsOfType<MonoBehaviour> ();
			foreach (var b in scripts.Where (b => !b.started)) {
				b.started = true;
				b.SendMessage ("Start");
			}
			foreach (var b in scripts.Where (b => !b.destroyed && b.gameObject.activeSelf)) {
				b.SendMessage ("Update");
			}
			for (Call c; (c = invokes.Where (i => i.due <= now + 0.0001).OrderBy (i => i.due).FirstOrDefault ()) != null;) {
				if (!c.target.destroyed) {
					c.target.SendMessage (c.method);
				}
				c.due += c.repeat;
				if (c.repeat == 0 || c.target.destroyed) {
					invokes.Remove (c);
				}
			}
			routines.RemoveAll (r => r.Item1.destroyed || !r.Item2.MoveNext ());
			if (loading != null && --loading.frames == 0) {
				loading.isDone = true;
				SceneManager.LoadScene (loading.sceneName);
			}
		}
	}

	public class AsyncOperation {
		/// <summary>
		/// This flag is ignored here, so the load finishes after five frames either way; in Unity,
		/// false holds the load back from completing.
		/// </summary>
		public bool allowSceneActivation;
		public bool isDone;
		internal string sceneName;
		internal int frames = 5;
	}

	public static class Time {
		public static float timeScale = 1f;
		public static float deltaTime;
	}

	public static class Mathf {
		public static float Lerp (float a, float b, float t) => a + (b - a) * Math.Clamp (t, 0f, 1f);
	}

	public static class PlayerPrefs {

		static Dictionary<string, int> ints = new ();

		public static int GetInt (string key) => ints.GetValueOrDefault (key);

		public static void SetInt (string key, int value) => ints[key] = value;

		public static void DeleteAll () => ints.Clear ();
	}

	public static class Debug {
		public static void Log (object message) => Console.WriteLine (message);

		public static void LogError (object message) => Console.WriteLine ("Error: " + message);
	}

	public class AudioSource : Component {
		public bool mute;
		public int played;

		public void Play () => played++;
	}

	public class Animation : Component {
		public int played;

		public void Play () => played++;
	}
}

namespace UnityEngine.UI {

	public class Image : Component {
		float fill = 1f;

		public float fillAmount { get { return fill; } set { fill = Math.Clamp (value, 0f, 1f); } }
	}

	public class Text : Component {
		public string text = "";
	}

	public class Button : Component {
	}
}

namespace UnityEngine.SceneManagement {

	public struct Scene {
		public string name;
	}

	public static class SceneManager {

		// The stand-in's own: what builds each scene, handed in by the host.
		public static Dictionary<string, Action> builders = new ();
		internal static bool building;
		static Scene active;

		public static Scene GetActiveScene () => active;

		public static AsyncOperation LoadSceneAsync (string sceneName) => Engine.loading = new AsyncOperation { sceneName = sceneName };

		public static void LoadScene (string sceneName) {
			GameObject.scene.ToList ().ForEach (Object.Destroy);
			Engine.invokes.Clear ();
			Engine.routines.Clear ();
			Engine.loading = null;
			active = new Scene { name = sceneName };
			building = true;
			builders[sceneName] ();
			building = false;
			GameObject.scene.ToList ().ForEach (o => o.Wake ());
		}
	}
}
