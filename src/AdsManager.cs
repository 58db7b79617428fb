using UnityEngine;
using UnityEngine.Advertisements;

public class AdsManager : MonoBehaviour {

	public static AdsManager Instance;

	// Sits on the gameplay scene's object "ads"; each game event shows an interstitial when one is ready.
	void Awake () {

		Instance = this;
	}

	public void OnHomeButton(){

		if (Advertisement.IsReady ("video")) {
			Advertisement.Show ("video");
		}
	}

	public void OnReplayButton(){

		if (Advertisement.IsReady ("video")) {
			Advertisement.Show ("video");
		}
	}

	public void OnGamePause(){

		if (Advertisement.IsReady ("video")) {
			Advertisement.Show ("video");
		}
	}

	public void OnNextButton(){

		if (Advertisement.IsReady ("video")) {
			Advertisement.Show ("video");
		}
	}

	public void OnGameComplete(){

		if (Advertisement.IsReady ("video")) {
			Advertisement.Show ("video");
		}
	}

	public void OnGameFail(){

		if (Advertisement.IsReady ("video")) {
			Advertisement.Show ("video");
		}
	}
}
