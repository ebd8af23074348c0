// Stands in for Google Mobile Ads (GoogleMobileAds.Api): a load succeeds on the next frame; a show opens and closes at once, a rewarded ad paying before it closes.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public static class MobileAds
	{
		public static void Initialize(string appId) { }
	}

	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class Reward : EventArgs { }

	public class AdFailedToLoadEventArgs : EventArgs { }

	public class CustomNativeEventArgs : EventArgs { }

	// An ad is loaded from the frame after its load was asked for.
	public class InterstitialAd
	{
		private int loadFrame = -1;
		public event EventHandler<EventArgs> OnAdClosed;

		public InterstitialAd(string adUnitId) { }

		public void LoadAd(AdRequest request) { if (!IsLoaded()) loadFrame = Time.frameCount; }

		public bool IsLoaded() { return loadFrame >= 0 && Time.frameCount > loadFrame; }

		public void Show()
		{
			if (!IsLoaded()) return;
			loadFrame = -1;
			OnAdClosed?.Invoke(this, EventArgs.Empty);
		}
	}

	public class RewardBasedVideoAd
	{
		private static RewardBasedVideoAd instance;
		public static RewardBasedVideoAd Instance { get { return instance ?? (instance = new RewardBasedVideoAd()); } }
		private int loadFrame = -1;
		public event EventHandler<Reward> OnAdRewarded;
		public event EventHandler<EventArgs> OnAdClosed;

		public void LoadAd(AdRequest request, string adUnitId) { if (!IsLoaded()) loadFrame = Time.frameCount; }

		public bool IsLoaded() { return loadFrame >= 0 && Time.frameCount > loadFrame; }

		public void Show()
		{
			if (!IsLoaded()) return;
			loadFrame = -1;
			OnAdRewarded?.Invoke(this, new Reward());
			OnAdClosed?.Invoke(this, EventArgs.Empty);
		}
	}
}
