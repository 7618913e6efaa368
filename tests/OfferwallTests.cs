using TapjoyUnity;
using Xunit;

public class OfferwallTests : EngineTest {
	[Fact]
	public void OfferWallOpensAndEarnedCurrencyBecomesCoins() {
		BrinerexAdsManager ads = Launch();
		Until(() => ads.HasOfferwall());
		Frames(1);
		ads.ShowOffers();
		Assert.True(ads.ShowingAd);
		Assert.Equal(1, Count("Tapjoy: Offerwall shown"));
		Tapjoy.OnEarnedCurrency("Coins", 0);
		Tapjoy.OnEarnedCurrency("Coins", -3);
		Assert.Equal(0, Coins());
		Assert.True(ads.ShowingAd);
		Tapjoy.OnEarnedCurrency("Coins", 7);
		Assert.Equal(7, Coins());
		Assert.False(ads.ShowingAd);
	}
}
