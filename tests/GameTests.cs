using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

public class GameTests {

	public GameTests () {
		PlayerPrefs.DeleteAll ();
		Advertisement.ready = true;
		Advertisement.result = ShowResult.Finished;
		Advertisement.shown.Clear ();
		Time.timeScale = 1f;
	}

	[Fact]
	public void AdsManagerShowsAnInterstitialOnlyWhenOneIsReady () {
		new GameObject ("ads").AddComponent<AdsManager> ();
		AdsManager.Instance.OnGameFail ();
		Assert.Equal (new[] { "video" }, Advertisement.shown);
		Advertisement.ready = false;
		AdsManager.Instance.OnHomeButton ();
		Assert.Single (Advertisement.shown);
	}
}
