// The example plays Unity's part: it builds the scenes "Demo", "gameplay" and "mainmenu" in code, as
// Unity reads them from scene files, runs frames and turns typed lines into clicks and calls.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public static class Host {

	/// <summary>
	/// Level numbers 1 to 11; each builder makes one level object, mission line, timer or prefab
	/// per number from this array.
	/// </summary>
	static int[] levels = Enumerable.Range (1, 11).ToArray ();

	public static void Main (string[] args) {
		// The invariant culture makes "wait 0.12" parse with a dot and makes fill amounts print
		// with one, whatever the machine's locale.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Start (int.Parse (args[0]), "Demo");
		Show ();
		for (string line; (line = Console.ReadLine ()) != null;) {
			Do (line);
			Show ();
		}
	}

	// Stores the level to load, as the main menu would, and loads the scene.
	public static void Start (int level, string scene) {
		// Builders are registered on every Start, so a test can call Start without going through
		// Main; the main menu builds an empty scene.
		SceneManager.builders["Demo"] = BuildDemo;
		SceneManager.builders["gameplay"] = BuildGameplay;
		SceneManager.builders["mainmenu"] = () => { };
		// The level is stored before the load, so the new scene's scripts can read it when they
		// wake and start.
		PlayerPrefs.SetInt ("letoloPrefs", level);
		SceneManager.LoadScene (scene);
	}

	public static void Do (string line) {
		// The two padding dots make w[1] and w[2] exist for short lines: "wait" alone becomes
		// "wait . .", whose "." fails to parse, so the line falls to the default case.
		var w = (line + " . .").Split (' ', StringSplitOptions.RemoveEmptyEntries);
		// Only scripts on active objects in the scene are found, so controller and called are null
		// in a scene that lacks them.
		var scripts = Object.FindObjectsOfType<MonoBehaviour> ();
		var controller = scripts.OfType<gameplayController> ().FirstOrDefault ();
		// GetMethod with no parameter types finds only public parameterless methods, so "call"
		// reaches public methods only, although SendMessage would also find private ones.
		var called = scripts.FirstOrDefault (s => s.GetType ().GetMethod (w[1], Type.EmptyTypes) != null);
		switch (w[0]) {
		case "wait" when float.TryParse (w[1], out var seconds):
			Engine.Run (seconds);
			break;
		case "click" when controller != null:
			// "click pause" hands the controller a Button on a new object named "pause"; that
			// object is kept out of the scene, so it is never shown or woken.
			controller.SendMessage ("gamePlayButtonClicks", new GameObject (w[1], false).AddComponent<Button> ());
			break;
		case "call" when called != null:
			called.SendMessage (w[1]);
			break;
		case "pref" when int.TryParse (w[2], out var value):
			PlayerPrefs.SetInt (w[1], value);
			break;
		// "ads none" makes no ad ready and leaves result as it was; a ShowResult name such as
		// "Skipped" becomes the result of the next ad and makes ads ready; any other word falls to
		// the default case, and the failed parse leaves result at Failed.
		case "ads" when w[1] == "none" || Enum.TryParse (w[1], out Advertisement.result):
			Advertisement.ready = w[1] != "none";
			break;
		default:
			Console.WriteLine ("cannot do here: " + line);
			break;
		}
	}

	// What a player would see: the scene and the stored state, then each active object.
	static void Show () {
		Console.WriteLine ("scene {0} | time scale {1} | level {2} | unlocked {3} | coins {4} | ads shown {5}", SceneManager.GetActiveScene ().name, Time.timeScale, PlayerPrefs.GetInt ("letoloPrefs"), PlayerPrefs.GetInt ("unloprefs"), PlayerPrefs.GetInt ("coinsPrefs"), Advertisement.shown.Count);
		foreach (var o in Object.FindObjectsOfType<GameObject> ()) {
			// An object without components would print as "name: "; TrimEnd cuts that down to the
			// name alone.
			Console.WriteLine (("  " + o.name + ": " + string.Join (", ", o.GetComponents<Component> ().Select (Describe))).TrimEnd (' ', ':'));
		}
	}

	static string Describe (Component c) => c switch {
		Text t => "text \"" + t.text + "\"",
		Image i => "fill " + i.fillAmount.ToString ("0.###"),
		AudioSource a => "sound" + (a.played > 0 ? " played " + a.played + "x" : "") + (a.mute ? " muted" : ""),
		Animation a => a.played > 0 ? "animation played" : "animation",
		_ => c.GetType ().Name
	};

	/// <summary>
	/// The object joins the scene at once; an inactive one is not woken until SetActive turns it
	/// on.
	/// </summary>
	static GameObject Make (string name, bool active = true) => new GameObject (name) { activeSelf = active };

	static GameObject With<T> (GameObject o) where T : Component, new () {
		o.AddComponent<T> ();
		return o;
	}

	/// <summary>
	/// An Image starts full, so the bar is emptied before a script fills it.
	/// </summary>
	static Image LoadingBar (GameObject panel) {
		var bar = panel.AddComponent<Image> ();
		bar.fillAmount = 0;
		return bar;
	}

	static void BuildDemo () {
		var demo = Make ("briefing scene").AddComponent<DemoScript> ();
		demo.levels = levels.Select (n => Make ("level " + n, false)).ToArray ();
		var briefing = Make ("briefing").AddComponent<brefingText> ();
		briefing.MissionStatements = levels.Select (n => "Mission " + n + ": reach the exit in time.").ToArray ();
		briefing.brefingTextGameObject = Make ("mission text").AddComponent<Text> ();
		briefing.typingsound = With<AudioSource> (Make ("typing sound"));
		demo.brefingTextGameObject = briefing.gameObject;
		demo.buttonClickSound = With<AudioSource> (Make ("click sound"));
		demo.loadimg = LoadingBar (demo.loadingPanel = Make ("loading panel", false));
	}

	static void BuildGameplay () {
		var game = With<AudioSource> (Make ("gameplay")).AddComponent<gameplayController> ();
		// These prefabs stay out of the scene; only their instantiated "(Clone)" copies appear in
		// it.
		game.levelsPrefabs = levels.Select (n => new GameObject ("level " + n, false)).ToArray ();
		// Each level gets 20 seconds plus 10 per level number: level 1 has 30, level 3 has 50 and
		// level 11 has 130.
		game.levelTimers = levels.Select (n => 20f + 10 * n).ToArray ();
		game.timerImage = Make ("timer").AddComponent<Image> ();
		game.tutorialImages = levels.Take (3).Select (n => With<Animation> (Make ("tutorial " + n, false))).ToArray ();
		game.winPanelGameobject = Make ("win panel", false);
		game.losePanelGameobject = Make ("lose panel", false);
		game.pausePanelGameobject = Make ("pause panel", false);
		game.novideoPanelGameobject = Make ("no video panel", false);
		game.loadimg = LoadingBar (game.loadingPanel = Make ("loading panel", false));
		game.buttonClickSound = With<AudioSource> (Make ("click sound"));
		game.buzzerSound = With<AudioSource> (Make ("buzzer"));
		game.footstepsAudioGameobject = With<AudioSource> (Make ("footsteps"));
		With<AdsManager> (Make ("ads"));
	}
}
