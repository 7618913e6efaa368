/*
 * Launches the ads manager, waits until a video is available, then shows a rewarded or
 * resurrection video and checks coins, ShowingAd and the static BrinerexVideoManager events.
 * MoPub.rewardAmount is set before Launch to choose the reward each video grants.
 */
using Xunit;

public class VideoTests : EngineTest {
	[Fact]
	public void ARewardedVideoAddsItsRewardRoundedUpAsCoins() {
		// 2.3 is expected to be rounded up to 3 coins.
		MoPub.rewardAmount = 2.3f;
		BrinerexAdsManager ads = Launch();
		Until(() => ads.IsVideoAvailable());
		ads.ShowVideo();
		Assert.True(ads.ShowingAd);
		Until(() => !ads.ShowingAd);
		Assert.Equal(3, Coins());
	}

	[Fact]
	public void ARewardIsAtLeastOneAndACloseWithoutRewardIsACancel() {
		// Even a reward of 0 is expected to give 1 coin.
		MoPub.rewardAmount = 0;
		bool cancelled = false;
		BrinerexVideoManager.videoCancelled += () => cancelled = true;
		BrinerexAdsManager ads = Launch();
		Until(() => ads.IsVideoAvailable());
		ads.ShowVideo();
		Until(() => !ads.ShowingAd);
		Assert.Equal(1, Coins());
		Until(() => ads.IsVideoAvailable());
		ads.ShowVideo();
		// Closing before any reward counts as a cancel, so coins stay at 1.
		BrinerexVideoManager.instance.OnRewardedClosed("placeholder-rewarded");
		Assert.True(cancelled);
		Assert.False(ads.ShowingAd);
		Assert.Equal(1, Coins());
	}

	[Fact]
	public void AResurrectionVideoReportsOne() {
		// A resurrection reports 1 whatever the amount, here 5, and adds no coins.
		MoPub.rewardAmount = 5;
		int revived = 0;
		BrinerexVideoManager.resurrectCompleted += awarded => revived = awarded;
		BrinerexAdsManager ads = Launch();
		Until(() => ads.IsVideoAvailable());
		ads.ShowResurrectVideo();
		Until(() => revived != 0);
		Assert.Equal(1, revived);
		Assert.Equal(0, Coins());
		Assert.False(ads.ShowingAd);
	}

	[Fact]
	public void AResurrectionCancelsWithoutRewardAndNeverLeaksIntoTheNextPlay() {
		int revived = 0, completed = 0;
		bool cancelled = false;
		BrinerexVideoManager.resurrectCompleted += awarded => revived = awarded;
		BrinerexVideoManager.resurrectCancelled += () => cancelled = true;
		BrinerexVideoManager.videoCompleted += awarded => completed = awarded;
		BrinerexAdsManager ads = Launch();
		BrinerexVideoManager videos = BrinerexVideoManager.instance;
		Until(() => ads.IsVideoAvailable());
		ads.ShowResurrectVideo();
		videos.OnRewardedClosed("placeholder-rewarded");
		Assert.True(cancelled);
		Assert.False(ads.ShowingAd);
		// No video is loaded now.
		videos.ShowResurrectionVideo();
		// The video's own reward and close now come after the revive was closed.
		Until(() => completed != 0);
		videos.ShowResurrectionVideo();
		videos.OnRewardedExpired("placeholder-rewarded");
		completed = 0;
		// Time passes so a fresh video can load for the next play.
		Frames(1, 30);
		Until(() => ads.IsVideoAvailable());
		ads.ShowVideo();
		Until(() => completed != 0);
		// The earlier resurrection's late reward must not reach resurrectCompleted.
		Assert.Equal(0, revived);
	}
}
