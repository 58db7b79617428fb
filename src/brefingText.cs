/*
 * Types the current level's mission statement into a UI text one character every 0.05 seconds,
 * then mutes the typing sound and destroys its own GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class brefingText : MonoBehaviour {

	private const string levelToLoadPreferences = "letoloPrefs";

	public string[] MissionStatements;
	string brefingtext;


	public Text brefingTextGameObject;

	string typedText;
	int i;

	public GameObject typingsound;


    // Use this for initialization
    void Start () {

		// Level numbers start at 1, so level 2 reads index 1.
		brefingtext = MissionStatements [PlayerPrefs.GetInt (levelToLoadPreferences) - 1];

		InvokeRepeating ("getBrefingStringText", 0.05f, 0.05f);


	}
	
	
	// Update is called once per frame
	void Update () {
		
	}

	public void stopTypingSound(){

		typingsound.gameObject.GetComponent<AudioSource> ().mute = true;
	}

	public void getBrefingStringText(){

		// Each call adds one character, so a 40-character statement finishes after about two
		// seconds.
		if (i < brefingtext.Length) {

			typedText += brefingtext [i];

			i++;


			brefingTextGameObject.text = typedText;
		} else {
			typingsound.gameObject.GetComponent<AudioSource> ().mute = true;
			Destroy (this.gameObject);
		}
	}
}
