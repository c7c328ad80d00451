// Stand-in for the publisher's ad wrapper: a rewarded video is ready and watched to the end; an interstitial closes at once.
using System;

namespace Sony
{
	public static class Advertising
	{
		public static bool IsRewardedVideoReadyAndAllowed(AdReward reward) { return true; }
		public static void ShowRewardedVideo(Action onSuccess, Action onFail, AdReward reward) { onSuccess(); }
		public static void RequestInterstitial(AdLocation location, Action onClosed) { }
		public static void ShowInterstitial() { }
	}
}
