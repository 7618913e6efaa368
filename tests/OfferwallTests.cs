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
		// Zero and negative amounts add no coins and leave the wall marked as showing.
		Tapjoy.OnEarnedCurrency("Coins", 0);
		Tapjoy.OnEarnedCurrency("Coins", -3);
		Assert.Equal(0, Coins());
		Assert.True(ads.ShowingAd);
		Tapjoy.OnEarnedCurrency("Coins", 7);
		Assert.Equal(7, Coins());
		Assert.False(ads.ShowingAd);
		// With the handler cleared, earned currency no longer reaches the coins.
		BrinerexOfferwallManager.earnedCurrency = null;
		Tapjoy.OnEarnedCurrency("Coins", 4);
		Assert.Equal(7, Coins());
	}

	[Fact]
	public void TheWallNeedsAConnectionAndReadyContent() {
		BrinerexAdsManager ads = Launch();
		Assert.False(ads.HasOfferwall());
		Until(() => Tapjoy.IsConnected);
		Assert.False(ads.HasOfferwall());
		// Connecting requests content twice, but it is only ready a frame later.
		Assert.Equal(2, Count("Tapjoy: Offerwall content requested"));
		Frames(1);
		Assert.True(ads.HasOfferwall());
		ads.ShowOffers();
		// The wall does not open on the frame it became available.
		Assert.Equal(0, Count("Tapjoy: Offerwall shown"));
		Assert.False(ads.ShowingAd);
		Frames(1);
		ads.ShowOffers();
		Assert.Equal(1, Count("Tapjoy: Offerwall shown"));
		// Showing the wall requests fresh content.
		Assert.Equal(3, Count("Tapjoy: Offerwall content requested"));
		// Closed without earning.
		Until(() => !ads.ShowingAd);
	}

	[Fact]
	public void TheBalanceIsAwardedAndSpent() {
		// A balance already held is turned into coins at launch and spent down to zero.
		Tapjoy.balance = 5;
		Launch();
		Until(() => Tapjoy.balance == 0);
		Assert.Equal(5, Coins());
	}
}
