using UnityEngine;
using Xunit;

public class ApiKeysTests : EngineTest {
	[Fact]
	public void TheKeysAssetIsLoadedFromResources() {
		// The asset is read through the singleton at first use, so no Launch is needed before
		// asking for a unit.
		Assert.Equal("placeholder-rewarded", ApiKeys.Instance.MOPUB_REWARDED_ID(Screen.currentResolution));
	}

	[Fact]
	public void AScreenWideForItsDpiTakesTheTabletUnits() {
		bool isTablet;
		// 1456 px at 320 dpi is 4.55 inches and gets the tablet units; 1455 px gets the phone
		// units.
		Screen.dpi = 320;
		Screen.width = 1456;
		Assert.Equal("placeholder-interstitial-tablet", ApiKeys.Instance.MOPUB_INTERSTITIAL_ID(Screen.currentResolution));
		Assert.Equal("placeholder-leaderboard-tablet", ApiKeys.Instance.MOPUB_BANNER_ID(Screen.currentResolution, out isTablet));
		Assert.True(isTablet);
		Screen.width = 1455;
		Assert.Equal("placeholder-interstitial-phone", ApiKeys.Instance.MOPUB_INTERSTITIAL_ID(Screen.currentResolution));
		Assert.Equal("placeholder-banner-phone", ApiKeys.Instance.MOPUB_BANNER_ID(Screen.currentResolution, out isTablet));
		Assert.False(isTablet);
	}
}
