/*
 * Shows an interstitial ad and then loads the scene in levelToLoadAfterAd. Both statics must be
 * set before this scene opens.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class InterstitialAdScene : MonoBehaviour
{
	static public string levelToLoadAfterAd;
	static public AdsController.AdType adToShow;

	// Use this for initialization
	void Awake ()
	{
		Debug.Log("Open interstitial ad scene");
		GameManager.gameState = GameState.AD_SHOWING;

		// The ad is skipped for the levels whose names end in "1-1", "1-2" and "1-3", or when the
		// controller refuses. Availability is checked for the interstitial type, but adToShow is
		// what is shown.
		if (levelToLoadAfterAd != MainFile.Instance.prefixLevel + "1-1" &&
				levelToLoadAfterAd != MainFile.Instance.prefixLevel + "1-2" &&
				levelToLoadAfterAd != MainFile.Instance.prefixLevel + "1-3" &&
				AdsController.instance.IsPossibleToShowAd(AdsController.AdType.INTERSTICIAL))
		{
			AdsController.Instance.ShowAd(adToShow, AfterAdShown);
		}
		else
		{
			LoadLevel();
		}
	}

	/// <summary>
	/// Passed to ShowAd as the callback, so the level loads only after the ad finishes.
	/// </summary>
	void AfterAdShown()
	{
		Debug.Log("Start level sfter ads");
		LoadLevel();
	}
	
	void LoadLevel()
	{
		SceneManager.LoadScene(levelToLoadAfterAd);
	}
}
