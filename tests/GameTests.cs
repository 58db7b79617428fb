/*
 * Drives the game through Host exactly as typed lines would, then checks the scene, stored
 * preferences, the level timer, sounds and the list of ads shown. Preferences, ad settings, the
 * time scale and the scene are static, so the constructor resets them before each test and
 * parallel runs are turned off; each Host.Start then rebuilds a scene. Every wait runs whole
 * 0.02-second frames, so the times in the asserts are multiples of that.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

public class GameTests {

	/// <summary>
	/// "ads Finished" makes ads ready and finishing again after a test that changed them; the time
	/// scale returns to 1 because a paused test leaves it at 0.
	/// </summary>
	public GameTests () {
		PlayerPrefs.DeleteAll ();
		Host.Do ("ads Finished");
		Advertisement.shown.Clear ();
		Time.timeScale = 1f;
	}

	static void Do (params string[] lines) {
		foreach (var line in lines) {
			Host.Do (line);
		}
	}

	/// <summary>
	/// Find skips inactive objects, so null here also means the object is hidden, which the panel
	/// checks rely on.
	/// </summary>
	static T Get<T> (string name) where T : class => GameObject.Find (name)?.GetComponent<T> ();

	/// <summary>
	/// Single throws unless exactly one controller is active, so this works only in the gameplay
	/// scene.
	/// </summary>
	static float TimeLeft => Object.FindObjectsOfType<gameplayController> ().Single ().currentLevelTimer;

	static string Scene => SceneManager.GetActiveScene ().name;

	static int Pref (string key) => PlayerPrefs.GetInt (key);

	[Fact]
	public void BriefingOpensOnTheStoredLevel () {
		Host.Start (3, "Demo");
		Assert.NotNull (GameObject.Find ("level 3"));
		Assert.Null (GameObject.Find ("level 2"));
	}

	[Fact]
	public void BriefingTypesTheMissionThenDestroysItselfAndSkipStillLoads () {
		Host.Start (3, "Demo");
		// 0.12 seconds is six frames of 0.02.
		Do ("wait 0.12");
		Assert.Equal ("Mi", Get<Text> ("mission text").text);
		Do ("wait 5");
		Assert.Equal ("Mission 3: reach the exit in time.", Get<Text> ("mission text").text);
		Assert.True (Get<AudioSource> ("typing sound").mute);
		Assert.Null (GameObject.Find ("briefing"));
		Do ("call skip", "wait 0.1");
		Assert.Equal ("gameplay", Scene);
	}

	[Fact]
	public void SkipMutesTypingAndLoadsTheLevel () {
		Host.Start (2, "Demo");
		Do ("call skip", "wait 0.04");
		Assert.True (Get<AudioSource> ("typing sound").mute);
		Assert.Equal (1, Get<AudioSource> ("click sound").played);
		Assert.Equal (0.515f, Get<Image> ("loading panel").fillAmount, 3);
		Do ("wait 0.1");
		Assert.Equal ("gameplay", Scene);
	}

	[Fact]
	public void LevelStartBuildsTheStoredLevelWithItsFullTimeAndPlaysLevelOneForZero () {
		PlayerPrefs.SetInt ("somuexprefs", 1);
		Time.timeScale = 0f;
		// Level 0 and a time scale of 0 are set first, to show that a level start plays level 1,
		// restores normal time and clears the stored flag.
		Host.Start (0, "gameplay");
		Do ("wait 0.02");
		Assert.NotNull (GameObject.Find ("level 1(Clone)"));
		Assert.Equal (1, Pref ("letoloPrefs"));
		// Level 1's timer is 20 + 10 × 1 = 30 seconds.
		Assert.Equal (30f, TimeLeft, 1);
		Assert.True (Get<AudioSource> ("buzzer").mute);
		Assert.Equal (0, Pref ("somuexprefs"));
		Assert.Equal (1f, Time.timeScale);
		Do ("wait 2");
		Assert.NotNull (GameObject.Find ("tutorial 1"));
	}

	[Fact]
	public void TutorialRunsOnceThroughItsImagesOnLevelOne () {
		Host.Start (1, "gameplay");
		Do ("wait 2");
		var first = GameObject.Find ("tutorial 1");
		Do ("wait 4");
		Assert.Equal (1, first.GetComponent<Animation> ().played);
		Do ("wait 1");
		Assert.False (first.activeSelf);
		Assert.NotNull (GameObject.Find ("tutorial 2"));
		Do ("wait 12");
		Assert.DoesNotContain (Object.FindObjectsOfType<GameObject> (), o => o.name.StartsWith ("tutorial"));
	}

	[Fact]
	public void CountdownSoundsTheBuzzerThenLoses () {
		Host.Start (2, "gameplay");
		Do ("wait 20");
		// Level 2 has 40 seconds, so after 20 of them the timer image shows 20 / 40 = 0.5.
		Assert.Equal (0.5f, Get<Image> ("timer").fillAmount, 2);
		Do ("wait 15");
		// At 35 seconds, 5 remain and the buzzer is unmuted; the lose panel appears once all 40
		// have run.
		Assert.False (Get<AudioSource> ("buzzer").mute);
		Do ("wait 5.1");
		Assert.NotNull (GameObject.Find ("lose panel"));
		Assert.Equal (1, Pref ("somuexprefs"));
		Assert.Single (Advertisement.shown);
		var left = TimeLeft;
		Do ("wait 1");
		// After the loss the countdown stands still.
		Assert.Equal (left, TimeLeft);
	}

	[Fact]
	public void BuzzerStaysMutedWithTheSoundPreference () {
		Host.Start (1, "gameplay");
		Do ("pref soprefs 1", "wait 28");
		Assert.True (Get<AudioSource> ("buzzer").mute);
	}

	[Fact]
	public void AddingTimeAddsAFifthUpToTheFullTime () {
		Host.Start (3, "gameplay");
		Do ("wait 15", "call addingTime");
		// Level 3 has 50 seconds; after 15 of them 35 remain, and a fifth of 50 adds 10 to give
		// 45. The second call would reach 55 but stops at the full 50.
		Assert.Equal (45f, TimeLeft, 1);
		Do ("call addingTime");
		Assert.Equal (50f, TimeLeft);
	}

	[Fact]
	public void PauseStopsTimeUntilResume () {
		Host.Start (3, "gameplay");
		Do ("wait 1", "click pause", "wait 5");
		Assert.Equal (0f, Time.timeScale);
		Assert.NotNull (GameObject.Find ("pause panel"));
		// While paused, each frame's deltaTime is 0.02 × 0 = 0, so the clock holds at 50 − 1 = 49.
		Assert.Equal (49f, TimeLeft, 1);
		Assert.Single (Advertisement.shown);
		Do ("click resume", "wait 1");
		Assert.Null (GameObject.Find ("pause panel"));
		// One more second of normal time takes 49 down to 48.
		Assert.Equal (48f, TimeLeft, 1);
	}

	[Fact]
	public void NextStoresTheNextLevelAndLoadsTheBriefing () {
		Host.Start (10, "gameplay");
		Do ("click next", "wait 0.02");
		Assert.Equal (11, Pref ("letoloPrefs"));
		Assert.Equal (0.1585f, Get<Image> ("loading panel").fillAmount, 3);
		Assert.Equal (1, Get<AudioSource> ("click sound").played);
		Assert.Single (Advertisement.shown);
		Do ("wait 0.1");
		Assert.Equal ("Demo", Scene);
	}

	[Fact]
	public void ReplayAndHomeLoadTheirScenesAndNextWrapsFromEleven () {
		Host.Start (11, "gameplay");
		Do ("wait 1", "click replay", "wait 0.12");
		// Replay restarts level 11 with its full 20 + 10 × 11 = 130 seconds.
		Assert.Equal (130f, TimeLeft, 0);
		Do ("click home", "wait 0.1");
		Assert.Equal ("mainmenu", Scene);
		Assert.Equal (2, Advertisement.shown.Count);
		Host.Start (11, "gameplay");
		Do ("click next");
		// Next from level 11, the last, stores level 1.
		Assert.Equal (1, Pref ("letoloPrefs"));
	}

	[Fact]
	public void WinPaysUnlocksAndStopsTheCountdown () {
		PlayerPrefs.SetInt ("unloprefs", 2);
		Host.Start (2, "gameplay");
		Do ("wait 1", "call showWinpanel", "wait 1");
		Assert.Equal (1, Get<AudioSource> ("gameplay").played);
		Assert.Equal (3, Pref ("unloprefs"));
		// One win pays 100 coins.
		Assert.Equal (100, Pref ("coinsPrefs"));
		Assert.Single (Advertisement.shown);
		Assert.NotNull (GameObject.Find ("win panel"));
		// Level 2's 40 seconds, less the 1 second before the win, stay at 39 once the countdown
		// stops.
		Assert.Equal (39f, TimeLeft, 1);
	}

	[Fact]
	public void WinUnlocksOnlyFromTheNewestLevelUpToTenAndIsSilentWithTheSoundPreference () {
		PlayerPrefs.SetInt ("unloprefs", 5);
		Host.Start (2, "gameplay");
		Do ("pref soprefs 1", "call showWinpanel");
		// Unlocking advances only when the level played is the newest unlocked one: playing level
		// 2 with 5 unlocked leaves 5, and at 10 it stays 10.
		Assert.Equal (5, Pref ("unloprefs"));
		Assert.Equal (0, Get<AudioSource> ("gameplay").played);
		PlayerPrefs.SetInt ("unloprefs", 10);
		Host.Start (10, "gameplay");
		Do ("call showWinpanel");
		Assert.Equal (10, Pref ("unloprefs"));
		// Prefs are not reset between the two Starts, so the two wins add up to 200 coins.
		Assert.Equal (200, Pref ("coinsPrefs"));
	}

	[Fact]
	public void ReviveRestoresTheFullTimeOnlyWhenTheVideoFinishes () {
		Host.Start (1, "gameplay");
		Do ("wait 31");
		// Skipped, Failed and no ad ready each leave the player on the lose panel without a
		// revive.
		foreach (var answer in new[] { "Skipped", "Failed", "none" }) {
			Do ("ads " + answer, "click revive", "wait 1");
			Assert.NotNull (GameObject.Find ("lose panel"));
			Assert.Equal (0, Pref ("reviprefs"));
		}
		Assert.NotNull (GameObject.Find ("no video panel"));
		Do ("click closenovideo", "ads Finished", "click revive", "wait 1");
		Assert.Null (GameObject.Find ("no video panel"));
		Assert.Null (GameObject.Find ("lose panel"));
		Assert.Equal (0, Pref ("reviprefs"));
		// Level 1's full 30 seconds, less the second waited after reviving, gives 29.
		Assert.Equal (29f, TimeLeft, 1);
	}

	[Fact]
	public void FootstepsPlay () {
		Host.Start (1, "gameplay");
		Do ("call playfootstepsSound");
		Assert.Equal (1, Get<AudioSource> ("footsteps").played);
	}

	[Fact]
	public void AdsManagerShowsAnInterstitialOnlyWhenOneIsReady () {
		Host.Start (1, "gameplay");
		Do ("click pause", "ads none", "click pause");
		// The second pause finds no ad ready, so only the first ad is listed.
		Assert.Equal (new[] { "video" }, Advertisement.shown);
	}
}
