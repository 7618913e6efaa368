using UnityEngine;
using Xunit;

public class GatingTests : EngineTest {
	[Fact]
	public void AdsShowFromTheSecondLaunchOnceTheConfigAllows() {
		BrinerexAdsManager ads = Launch();
		Until(() => TimeBetweenAds() == 0.1f);
		// The first launch never shows ads, even once the config allows them.
		Assert.False(ads.ShouldShowAds());
		Quit();
		ads = Launch();
		Frames(2);
		Assert.True(ads.ShouldShowAds());
	}

	[Fact]
	public void TooLittleTimeTheNoAdsPurchaseAndNoNetworkEachSayNo() {
		Launch();
		Quit();
		BrinerexAdsManager ads = Launch();
		Until(() => ads.HasInterstitial() && TimeBetweenAds() == 0.1f);
		Assert.True(ads.ShouldShowAds());
		// The no-ads purchase is read from KeychainPrefs on every check.
		KeychainPrefs.SetInt(InventoryManager.NO_ADS_PURCHASED_KEY, 1);
		Assert.False(ads.ShouldShowAds());
		KeychainPrefs.SetInt(InventoryManager.NO_ADS_PURCHASED_KEY, 0);
		Application.internetReachability = NetworkReachability.NotReachable;
		Assert.False(ads.ShouldShowAds());
		Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
		ads.ShowInterstitial();
		// Right after an interstitial, the 0.1-second gap from the config must pass; two frames
		// cover it.
		Assert.False(ads.ShouldShowAds());
		Frames(2);
		Assert.True(ads.ShouldShowAds());
	}

	[Fact]
	public void WithoutAConfigTheDefaultsHold() {
		Launch(NoConfig);
		Quit();
		BrinerexAdsManager ads = Launch(NoConfig);
		// Without a config the gap is 120 seconds: 119 is too soon, 120 is enough.
		Frames(1, 119);
		Assert.False(ads.ShouldShowAds());
		Frames(1, 1);
		Assert.True(ads.ShouldShowAds());
	}

	[Fact]
	public void OnlyAResumeAfterMoreThan15MinutesCountsALaunch() {
		BrinerexAdsManager ads = Launch(NoConfig);
		Frames(1);
		EngineHost.Pause(true);
		// A 14-minute pause does not count as a new launch; the 16-minute one does, and that
		// second launch allows ads.
		Frames(1, 14 * 60);
		EngineHost.Pause(false);
		Assert.False(ads.ShouldShowAds());
		EngineHost.Pause(true);
		Frames(1, 16 * 60);
		EngineHost.Pause(false);
		Assert.True(ads.ShouldShowAds());
	}
}
