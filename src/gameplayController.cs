/*
 * Runs a gameplay level: it spawns the stored level's prefab, counts that level's timer down into
 * a fill image, and ends in a win or lose panel. A shared flag stops the countdown once either
 * panel shows, and a finished revive video clears it again. Clicked button names route the pause,
 * resume, replay, home, next and revive actions. Scene changes go through an asynchronous load
 * with an eased progress bar. Level number, unlocked levels, coins, sound and revive state live in
 * PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;

public class gameplayController : MonoBehaviour {

	private const string soundMusicExitPreference = "somuexprefs";
	private const string levelToLoadPreferences = "letoloPrefs";
	private const string unlockedLevelsPreferences = "unloprefs";
	private const string coinsPreferences = "coinsPrefs";
	private const string rewardedVideoPrefs = "reviprefs";
	private const string soundPreference = "soprefs";

	public GameObject buttonClickSound;
	public GameObject buzzerSound;

	public GameObject loadingPanel;
	public GameObject winPanelGameobject;
	public GameObject losePanelGameobject;
	public GameObject pausePanelGameobject;

	public GameObject novideoPanelGameobject;

	/// <summary>
	/// Set when the win or lose panel shows; while true, Update skips the countdown.
	/// </summary>
	bool winLoseChecker;

	public GameObject[] levelsPrefabs;
		
	public Image timerImage;

	public float[] levelTimers;
	public float currentLevelTimer;
	public float timeCalculator;

	public GameObject[] tutorialImages;
	int tutorialindex;

	public GameObject footstepsAudioGameobject;

	GameObject adsGameObject;

	AsyncOperation async; // Used to store a reference to the Async load

	public Image loadimg;

	void Awake()
	{
		// An unset level number reads as 0 and is treated as level 1 before it is used as an
		// index.
		if (PlayerPrefs.GetInt (levelToLoadPreferences) == 0) {

			PlayerPrefs.SetInt (levelToLoadPreferences, 1);
		}

		Instantiate (levelsPrefabs[PlayerPrefs.GetInt(levelToLoadPreferences)-1]);


		if (PlayerPrefs.GetInt (levelToLoadPreferences) == 1) {
			
			// The tutorial chain runs only on level 1: each image shows, animates 4 s later, hides
			// 1 s after that, and the next follows until all have shown.
			Invoke ("showTutorial", 2f);
		}

	}

	void showTutorial(){
		
		tutorialImages [tutorialindex].SetActive (true);

		Invoke ("playAnimationTutorial", 4f);
	}

	void playAnimationTutorial(){

		tutorialImages [tutorialindex].gameObject.GetComponent<Animation> ().Play ();
		Invoke ("playNextTutorial", 1f);
	}

	void playNextTutorial(){

		tutorialImages [tutorialindex].SetActive (false);
		tutorialindex++;
		if (tutorialindex < tutorialImages.Length ) {
			
			showTutorial ();
		}

	}

	void Start () {

		// Marks play as running; showing the win or lose panel sets it to 1.
		PlayerPrefs.SetInt (soundMusicExitPreference, 0);
		adsGameObject = GameObject.Find ("ads");
		Time.timeScale = 1f;

		currentLevelTimer=levelTimers[PlayerPrefs.GetInt(levelToLoadPreferences)-1];

		buzzerSound.gameObject.GetComponent<AudioSource> ().mute = true;

	}

	// Update is called once per frame
	void Update () {

		if (!winLoseChecker) {

			handlingTimer ();
		}
	}

	void handlingTimer(){

		currentLevelTimer -= Time.deltaTime;
		timeCalculator = (currentLevelTimer / levelTimers [PlayerPrefs.GetInt (levelToLoadPreferences) - 1]);
		timerImage.fillAmount = timeCalculator;

		// Compares the fraction of time left: on a 60 s level the buzzer unmutes under 9 s, but
		// only when the sound preference is 0.
		if (timeCalculator < 0.15) {

			if (PlayerPrefs.GetInt (soundPreference) == 0) {
				buzzerSound.gameObject.GetComponent<AudioSource> ().mute = false;
			}
		} else {
			buzzerSound.gameObject.GetComponent<AudioSource> ().mute = true; 
		}

		// Reaching zero shows the lose panel, which sets winLoseChecker and so ends further
		// countdown calls.
		if (timeCalculator <= 0) {

			showLosepanel ();

		}
	}

	public void addingTime(){
		// Adds a fifth of the full time, capped at the full time: a 60 s level with 50 s left
		// gains 12 s, then is capped to 60.
		currentLevelTimer += levelTimers[PlayerPrefs.GetInt(levelToLoadPreferences)-1] / 5;
		if(currentLevelTimer > levelTimers[PlayerPrefs.GetInt(levelToLoadPreferences)-1] ){
			currentLevelTimer = levelTimers [PlayerPrefs.GetInt (levelToLoadPreferences) - 1];
		}
	}

	public void gamePlayButtonClicks(Button button){

		buttonClickSound.gameObject.GetComponent<AudioSource> ().Play ();

		// Actions are chosen by the clicked button's GameObject name; any other name only plays
		// the click sound.
		switch (button.name) 
		{
		case "home":

				AdsManager.Instance.OnHomeButton();
				loadingPanel.SetActive (true);
                // Time scale is reset before loading so a paused game does not carry a frozen
                // clock into the next scene.
                Time.timeScale = 1f;
                StartCoroutine(LevelCoroutine("mainmenu"));
			break;

		case "replay":

				AdsManager.Instance.OnReplayButton();
				loadingPanel.SetActive (true);
                Time.timeScale = 1f;
                StartCoroutine(LevelCoroutine(SceneManager.GetActiveScene().name));
			break;

		case "pause":
			AdsManager.Instance.OnGamePause();
			Time.timeScale = 0f;
			pausePanelGameobject.SetActive (true);
			break;

		case "resume":
			Time.timeScale = 1f;
			pausePanelGameobject.SetActive (false);

			break;

		case "revive":

			// Flags that a revive was requested; HandleShowResult restores the level only while
			// this is 1, and every ad outcome clears it.
			PlayerPrefs.SetInt (rewardedVideoPrefs, 1);
			playUnityRewardedVideo ();

			break;

		case "closenovideo":

			novideoPanelGameobject.SetActive (false);
			break;


		case "next":
				AdsManager.Instance.OnNextButton();
				loadingPanel.SetActive (true);
                Time.timeScale = 1f;

                // Level numbers up to 10 advance by one and any higher value wraps to 1; the Demo
                // scene then briefs the new level.
                if (PlayerPrefs.GetInt (levelToLoadPreferences) <= 10) {

					PlayerPrefs.SetInt (levelToLoadPreferences, PlayerPrefs.GetInt (levelToLoadPreferences) + 1);


				} else {

					PlayerPrefs.SetInt (levelToLoadPreferences, 1);

				}
				StartCoroutine(LevelCoroutine("Demo"));
			break;

		}
	}


	public void playvictorysound(){
		
			if (PlayerPrefs.GetInt (soundPreference) == 0) {

				gameObject.GetComponent<AudioSource> ().Play ();
			}
	}

	public void playfootstepsSound(){

		footstepsAudioGameobject.gameObject.GetComponent<AudioSource> ().Play ();
	}

    public void showWinpanel (){

		playvictorysound ();
			winLoseChecker = true;
			PlayerPrefs.SetInt (soundMusicExitPreference, 1);

        AdsManager.Instance.OnGameComplete();

        // Unlocks one more level only when the beaten level is the highest unlocked one and fewer
        // than 10 are unlocked; every win also adds 100 coins.
        if ((PlayerPrefs.GetInt (unlockedLevelsPreferences) == PlayerPrefs.GetInt (levelToLoadPreferences))&& PlayerPrefs.GetInt(unlockedLevelsPreferences) <10) {

				PlayerPrefs.SetInt (unlockedLevelsPreferences, PlayerPrefs.GetInt (unlockedLevelsPreferences) + 1);
			}

		PlayerPrefs.SetInt (coinsPreferences, PlayerPrefs.GetInt (coinsPreferences) + 100);

			winPanelGameobject.SetActive (true);

	}

	public void showLosepanel(){

		PlayerPrefs.SetInt (soundMusicExitPreference, 1);
		winLoseChecker = true;

        AdsManager.Instance.OnGameFail();

        losePanelGameobject.SetActive (true);

	}

	public void playUnityRewardedVideo(){

		// Without a ready rewarded video, the no-video panel shows and the revive flag is cleared
		// at once.
		if (Advertisement.IsReady("rewardedVideo")) {

			var options = new ShowOptions { resultCallback = HandleShowResult };
			Advertisement.Show("rewardedVideo", options);

		} else {

			novideoPanelGameobject.SetActive (true);

			PlayerPrefs.SetInt (rewardedVideoPrefs, 0);
		}
			
	}


    IEnumerator LevelCoroutine(string levelToLoad)
    {
        async = SceneManager.LoadSceneAsync(levelToLoad);
        async.allowSceneActivation = true;

        float perc = 0.01f;

        while (!async.isDone)
        {
            yield return null;
            // Eased fill rather than real progress: starting from 0.01, the first frame gives
            // 0.1585.
            perc = Mathf.Lerp(perc, 1f, .15f);
            loadimg.fillAmount = perc;
        }
    }

	void HandleShowResult(ShowResult result)
	{
		switch (result)
		{
		case ShowResult.Finished:
			Debug.Log("The ad was successfully shown.");

			if (PlayerPrefs.GetInt (rewardedVideoPrefs) == 1) {

				PlayerPrefs.SetInt (soundMusicExitPreference, 0);


				winLoseChecker = false;
				losePanelGameobject.SetActive (false);

				Time.timeScale = 1f;

				// A finished revive video hides the lose panel, refills the full level time and
				// lets Update resume the countdown.
				currentLevelTimer = levelTimers [PlayerPrefs.GetInt (levelToLoadPreferences) - 1];

			}
			PlayerPrefs.SetInt (rewardedVideoPrefs, 0);

			break;
		case ShowResult.Skipped:
			Debug.Log("The ad was skipped before reaching the end.");
			PlayerPrefs.SetInt (rewardedVideoPrefs, 0);
			break;
		case ShowResult.Failed:
			Debug.LogError("The ad failed to be shown.");
			PlayerPrefs.SetInt (rewardedVideoPrefs, 0);
			break;
		}
	}

}
