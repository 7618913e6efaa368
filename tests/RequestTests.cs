using System.Collections;
using UnityEngine;
using Xunit;

public class RequestTests : EngineTest {
	/// <summary>
	/// Counts the phone interstitial requests in the log.
	/// </summary>
	const string Request = "MoPub: requestInterstitialAd placeholder-interstitial-phone";

	[Fact]
	public void AnInterstitialShowsAndDismissalTellsListenersAndRequestsTheNext() {
		bool dismissed = false;
		// The event is static, so the listener is added before Launch.
		BrinerexInterstitialManager.interstitialDismissed += () => dismissed = true;
		BrinerexAdsManager ads = Launch();
		Until(() => ads.HasInterstitial());
		IEnumerator show = ads.ShowInterstitialSync();
		// Runs the coroutine by hand until it ends.
		Until(() => !show.MoveNext());
		Assert.True(dismissed);
		Assert.Equal(1, Count("MoPub: interstitial shown"));
		Until(() => ads.HasInterstitial());
		// One request at launch and one after the dismissal.
		Assert.Equal(2, Count(Request));
	}

	[Fact]
	public void OnlyOneRequestIsOutstandingAndAnUnaskedLoadIsIgnored() {
		Launch();
		BrinerexInterstitialManager interstitials = BrinerexInterstitialManager.instance;
		Until(() => interstitials.HasInterstitial());
		// Asking while an ad is loaded sends nothing, and the show does not request either, so the
		// load that follows arrives unasked and must not count.
		interstitials.RequestInterstitial();
		interstitials.ShowInterstitial();
		interstitials.onInterstitialLoaded("placeholder-interstitial-phone");
		Assert.False(interstitials.HasInterstitial());
		// Only the first of these is sent, as one request is outstanding: two in all with the
		// launch request.
		interstitials.RequestInterstitial();
		interstitials.RequestInterstitial();
		Assert.Equal(2, Count(Request));

		BrinerexVideoManager videos = BrinerexVideoManager.instance;
		Until(() => videos.HasVideo());
		// Videos keep the same rule: no request while loaded, an unasked load ignored, one request
		// outstanding.
		videos.RequestVideo();
		videos.ShowVideo();
		videos.OnRewardedLoaded("placeholder-rewarded");
		Assert.False(videos.HasVideo());
		videos.RequestVideo();
		videos.RequestVideo();
		Assert.Equal(2, Count("MoPub: requestRewardedVideo"));
	}

	[Fact]
	public void AFailureIsRetriedAfter30Seconds() {
		Launch();
		Until(() => BrinerexVideoManager.instance.HasVideo() && BrinerexInterstitialManager.instance.HasInterstitial());
		// A failed load, an expiry and a failure to play are each retried after 30 seconds.
		Retried(() => BrinerexInterstitialManager.instance.onInterstitialFailed("error"), Request);
		Retried(() => BrinerexVideoManager.instance.OnRewardedFailed("error"), "MoPub: requestRewardedVideo");
		Retried(() => BrinerexVideoManager.instance.OnRewardedExpired("expired"), "MoPub: requestRewardedVideo");
		Retried(() => BrinerexVideoManager.instance.OnRewardedFailedToPlay("error"), "MoPub: requestRewardedVideo");
	}

	void Retried(System.Action fail, string request) {
		int before = Count(request);
		fail();
		// 29 seconds send nothing; 2 more, 31 in all, send exactly one request.
		Frames(1, 29);
		Assert.Equal(before, Count(request));
		Frames(1, 2);
		Assert.Equal(before + 1, Count(request));
		Frames(1);
	}

	[Fact]
	public void AnalyticsAreLoggedOnlyWhenTheNetworkIsReachable() {
		Application.internetReachability = NetworkReachability.NotReachable;
		BrinerexAdsManager ads = Launch();
		// Offline, ads still load but nothing reaches Yerdy.
		Until(() => ads.HasInterstitial() && ads.IsVideoAvailable());
		Assert.Equal(0, Count("Yerdy"));
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		ads.ShowInterstitial();
		ads.ShowVideo();
		Until(() => ads.HasInterstitial() && ads.IsVideoAvailable());
		// One request and one fill each for the interstitial and the video reloaded after showing.
		Assert.Equal(2, Count("Yerdy: ad request"));
		Assert.Equal(2, Count("Yerdy: ad fill"));
	}
}
