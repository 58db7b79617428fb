using UnityEngine;
using UnityEngine.Advertisements;

public class AdsManager : MonoBehaviour {

	public static AdsManager Instance;

	// Sits on the gameplay scene's object "ads"; each game event shows an interstitial when one is ready.
	void Awake () {

		Instance = this;
	}

	public void OnHomeButton(){

		ShowInterstitial ();
	}

	public void OnReplayButton(){

		ShowInterstitial ();
	}

	public void OnGamePause(){

		ShowInterstitial ();
	}

	public void OnNextButton(){

		ShowInterstitial ();
	}

	public void OnGameComplete(){

		ShowInterstitial ();
	}

	public void OnGameFail(){

		ShowInterstitial ();
	}

	void ShowInterstitial(){

		if (Advertisement.IsReady ("video")) {
			Advertisement.Show ("video");
		}
	}
}
