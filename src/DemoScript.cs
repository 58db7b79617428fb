/*
 * Runs the pre-level briefing scene. It shows the stored level's briefing entry, and the skip
 * button silences typing, shows the loading panel and loads gameplay asynchronously.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;

public class DemoScript : MonoBehaviour {

	private const string levelToLoadPreferences = "letoloPrefs";
	public GameObject[] levels;
	public GameObject loadingPanel;
	public GameObject buttonClickSound;

	AsyncOperation async; // Used to store a reference to the Async load

	public Image loadimg;

	public GameObject brefingTextGameObject;

	// Use this for initialization
	void Awake () {

		// Stored level numbers start at 1, so level 3 activates index 2.
		levels [PlayerPrefs.GetInt (levelToLoadPreferences) - 1].gameObject.SetActive (true);
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void skip(){

		// Any exception from stopping the typing sound is ignored, so skipping still loads the
		// scene.
		try{
			brefingTextGameObject.gameObject.GetComponent<brefingText> ().stopTypingSound ();
		}
		catch{

		}
		buttonClickSound.gameObject.GetComponent<AudioSource> ().Play ();
		loadingPanel.SetActive (true);
		StartCoroutine(LevelCoroutine("gameplay"));
	}


    IEnumerator LevelCoroutine(string levelToLoad)
    {
        async = SceneManager.LoadSceneAsync(levelToLoad);
        async.allowSceneActivation = true;

        float perc = 0.01f;

        while (!async.isDone)
        {
            yield return null;
            // Eases toward full each frame instead of reading real progress: 0.01 becomes 0.307,
            // then about 0.515.
            perc = Mathf.Lerp(perc, 1f, .3f);
            loadimg.fillAmount = perc;
        }
    }
}
