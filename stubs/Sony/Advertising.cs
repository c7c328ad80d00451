// Stand-in for the publisher's ad wrapper: a rewarded video is ready (when the game's constants allow it) and watched to
// the end; a requested interstitial, once shown, closes at once and calls back.
using System;

namespace Sony
{
	public static class Advertising
	{
		private static Action s_OnInterstitialClosed;

		public static bool IsRewardedVideoReadyAndAllowed(AdReward reward)
		{
			return GameConstants.ints[reward == AdReward.LIVES ? "ADS_ALLOW_REWARDED_LIVES" : "ADS_ALLOW_REWARDED_SWAPS"] == 1;
		}

		public static void ShowRewardedVideo(Action onSuccess, Action onFail, AdReward reward)
		{
			onSuccess();
		}

		public static void RequestInterstitial(AdLocation location, Action onClosed)
		{
			s_OnInterstitialClosed = onClosed;
		}

		public static void ShowInterstitial()
		{
			Action onClosed = s_OnInterstitialClosed;
			s_OnInterstitialClosed = null;
			if (onClosed != null)
			{
				onClosed();
			}
		}
	}
}
