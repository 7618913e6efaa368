// Stand-in for the MoPub ad SDK: not MoPub and no network. Every answer comes on a later frame: a
// request for a non-empty ad unit loads and an empty one fails; an interstitial shows, then is
// dismissed; a rewarded video shows, sends its reward, then closes.
using System;
using UnityEngine;

public static class MoPub {
	// Host side: the reward of the rewarded ad unit, which the ad server would send.
	public static float rewardAmount = 1;

	public static void loadInterstitialPluginsForAdUnits(string[] adUnitIds) {}
	public static void initializeRewardedVideo() {}
	public static void loadRewardedVideoPluginsForAdUnits(string[] adUnitIds) {}

	public static void requestInterstitialAd(string adUnitId, string keywords) {
		Debug.Log("MoPub: requestInterstitialAd " + adUnitId);
		EngineHost.Later(() => {
			if (adUnitId.Length > 0) MoPubManager.onInterstitialLoadedEvent?.Invoke(adUnitId);
			else MoPubManager.onInterstitialFailedEvent?.Invoke("no ad unit id");
		});
	}

	public static void requestRewardedVideo(string adUnitId) {
		Debug.Log("MoPub: requestRewardedVideo " + adUnitId);
		EngineHost.Later(() => {
			if (adUnitId.Length > 0) MoPubManager.onRewardedVideoLoadedEvent?.Invoke(adUnitId);
			else MoPubManager.onRewardedVideoFailedEvent?.Invoke("no ad unit id");
		});
	}

	public static void showInterstitialAd(string adUnitId) {
		EngineHost.Later(() => {
			Debug.Log("MoPub: interstitial shown");
			MoPubManager.onInterstitialShownEvent?.Invoke(adUnitId);
			EngineHost.Later(() => MoPubManager.onInterstitialDismissedEvent?.Invoke(adUnitId));
		});
	}

	public static void showRewardedVideo(string adUnitId) {
		EngineHost.Later(() => {
			Debug.Log("MoPub: rewarded video shown");
			MoPubManager.onRewardedVideoShownEvent?.Invoke(adUnitId);
			EngineHost.Later(() => {
				MoPubManager.onRewardedVideoReceivedRewardEvent?.Invoke(new MoPubManager.RewardedVideoData { adUnitId = adUnitId, amount = rewardAmount });
				EngineHost.Later(() => MoPubManager.onRewardedVideoClosedEvent?.Invoke(adUnitId));
			});
		});
	}
}

public static class MoPubManager {
	public class RewardedVideoData {
		public string adUnitId;
		public float amount;
	}

	public static Action<string> onInterstitialLoadedEvent;
	public static Action<string> onInterstitialFailedEvent;
	public static Action<string> onInterstitialShownEvent;
	public static Action<string> onInterstitialClickedEvent;
	public static Action<string> onInterstitialDismissedEvent;
	public static Action<string> onRewardedVideoLoadedEvent;
	public static Action<string> onRewardedVideoFailedEvent;
	public static Action<string> onRewardedVideoExpiredEvent;
	public static Action<string> onRewardedVideoFailedToPlayEvent;
	public static Action<RewardedVideoData> onRewardedVideoReceivedRewardEvent;
	public static Action<string> onRewardedVideoClosedEvent;
	public static Action<string> onRewardedVideoShownEvent;
}
