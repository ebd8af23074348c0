/*
 * Shows mobile ads and runs a follow-up action after each one. Interstitial and video ads use
 * their own InterstitialAd objects, and rewarded ads use the shared RewardBasedVideoAd. ShowAd
 * stores one pending action. HandleAdClosed requests the next ad of the closed kind and then runs
 * that action or shows the helmet message. A reward adds helmets in the prefs and recounts them
 * through CloudController.
 */
using System;
using GoogleMobileAds.Api;

public class AdsController
{
	public enum AdType
	{
		INTERSTICIAL,
		VIDEO,
		REWARDED
	}

	public static AdsController instance = null;

	public static AdsController Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new AdsController();
			}
			return instance;
		}
	}

	private InterstitialAd interstitialAd;
	private InterstitialAd videoAd;
	private Action actionAfterAd = null;
	private bool rewardPaid = false;

	/// <summary>
	/// The first use of Instance initializes the SDK with MainFile's ids and routes the close
	/// events of all three ad kinds to one handler.
	/// </summary>
	private AdsController()
	{
		MobileAds.Initialize(MainFile.Instance.app_id);
		interstitialAd = new InterstitialAd(MainFile.Instance.interstitialAd_id);
		interstitialAd.OnAdClosed += HandleAdClosed;
		videoAd = new InterstitialAd(MainFile.Instance.videoAd_id);
		videoAd.OnAdClosed += HandleAdClosed;
		RewardBasedVideoAd.Instance.OnAdRewarded += HandleAdRewarded;
		RewardBasedVideoAd.Instance.OnAdClosed += HandleAdClosed;
	}

	private InterstitialAd GetAd(AdType type)
	{
		// Only VIDEO picks videoAd; callers branch off REWARDED before calling this.
		return type == AdType.VIDEO ? videoAd : interstitialAd;
	}

	public void LoadAd(AdType type)
	{
		AdRequest request = new AdRequest.Builder().Build();
		if (type == AdType.REWARDED)
		{
			RewardBasedVideoAd.Instance.LoadAd(request, MainFile.Instance.rewardedVideoAd_id);
		}
		else
		{
			GetAd(type).LoadAd(request);
		}
	}

	public bool IsRewardedVideoLoaded()
	{
		return RewardBasedVideoAd.Instance.IsLoaded();
	}

	public bool IsPossibleToShowAd(AdType type)
	{
		if (type == AdType.REWARDED)
		{
			return IsRewardedVideoLoaded();
		}
		// Non-rewarded ads need ads enabled, no remove-ads purchase and a loaded ad; rewarded ads
		// skip both flags.
		return MainFile.Instance.withAd && !JKPlayerPrefs.Instance.GetBool(Constants.HAS_REMOVE_ADS) && GetAd(type).IsLoaded();
	}

	// actionAfter runs once the ad has closed, or at once when there is nothing to show.
	public void ShowAd(AdType type, Action actionAfter)
	{
		if (!IsPossibleToShowAd(type))
		{
			if (actionAfter != null)
			{
				actionAfter();
			}
			return;
		}
		// The action is stored before Show because the close event can fire inside Show itself, as
		// it does in the stub.
		actionAfterAd = actionAfter;
		if (type == AdType.REWARDED)
		{
			RewardBasedVideoAd.Instance.Show();
		}
		else
		{
			GetAd(type).Show();
		}
	}

	private void HandleAdRewarded(object sender, Reward reward)
	{
		rewardPaid = true;
		// The got-helmets counter grows by REWARDED_VIDEO_HELMETS, and HandleCloudHelmetsSync then
		// recomputes the total and syncs.
		JKPlayerPrefs.Instance.SetInt(Constants.GOT_HELMETS_KEY, JKPlayerPrefs.Instance.GetInt(Constants.GOT_HELMETS_KEY) + Constants.REWARDED_VIDEO_HELMETS);
		CloudController.Instance.HandleCloudHelmetsSync();
		JKPlayerPrefs.Instance.SetString(Constants.LAST_TIME_REWARDED_VIDEO_KEY, DateTime.Now.ToBinary().ToString());
		JKPlayerPrefs.Instance.Save();
	}

	// A paid rewarded ad in the menu ends in the helmet message (its box resumes the menu); otherwise actionAfter runs.
	// The next ad of the closed one's type is asked for at once.
	private void HandleAdClosed(object sender, EventArgs args)
	{
		// The sender tells the kind: videoAd gives VIDEO, interstitialAd gives INTERSTICIAL, and
		// any other sender gives REWARDED.
		LoadAd(sender == videoAd ? AdType.VIDEO : sender == interstitialAd ? AdType.INTERSTICIAL : AdType.REWARDED);
		Action actionAfter = actionAfterAd;
		bool paid = rewardPaid;
		// The state is cleared before anything runs, so an action that shows another ad starts
		// with no stale action or reward.
		actionAfterAd = null;
		rewardPaid = false;
		// A paid reward with no menu present falls through to actionAfter instead.
		if (paid && MainMenuController.Instance != null)
		{
			MainMenuController.Instance.ShowMessageThatPlayerGotOneHelmet();
			MainMenuController.Instance.rewardedVideoButtonController.UpdateButton();
		}
		else if (actionAfter != null)
		{
			actionAfter();
		}
	}
}
