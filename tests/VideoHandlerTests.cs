/*
 * Checks AbstractVideoHandler through a small subclass whose platform and key flags the tests set
 * directly. One test expects CanBeUsed only when both flags are true, and expects ShowVideo to
 * reach the NonRewardedVideoFinishedPlaying callback. The other expects LogAvailability to drop an
 * identical message repeated within a second.
 */
using UnityEngine;
using Xunit;

public class VideoHandlerTests : EngineTest {
	class Handler : AbstractVideoHandler {
		public bool supported, keys;
		public override bool SupportedOnCurrentPlatform { get { return supported; } }
		public override bool ApiKeysConfigured { get { return keys; } }
		public override bool HasVideos() { return false; }
		public override void ShowVideo() { FinishedNonRewardedVideo(); }
		public override void RequestVideo() {}
		/// <summary>
		/// Public wrapper so the test can call the protected LogAvailability.
		/// </summary>
		public void Availability(string message) { LogAvailability(message); }
	}

	[Fact]
	public void HandlerIsUsableWithPlatformAndKeysAndReportsNonRewardedFinish() {
		Handler handler = new GameObject("Handler").AddComponent<Handler>();
		handler.supported = true;
		Assert.False(handler.CanBeUsed);
		handler.keys = true;
		Assert.True(handler.CanBeUsed);
		handler.supported = false;
		Assert.False(handler.CanBeUsed);
		bool finished = false;
		handler.NonRewardedVideoFinishedPlaying = () => finished = true;
		handler.ShowVideo();
		Assert.True(finished);
	}

	[Fact]
	public void RepeatedAvailabilityIsLoggedOnceWithinASecond() {
		Handler handler = new GameObject("Handler").AddComponent<Handler>();
		handler.Availability("no videos");
		// The repeat comes half a second later, inside the one-second window, so "no videos" is
		// expected once.
		Frames(1, 0.5f);
		handler.Availability("no videos");
		Assert.Equal(1, Count("no videos"));
		handler.Availability("ready");
		// After 1.5 seconds the window has passed, so the second "ready" is logged too, for a
		// count of 2.
		Frames(1, 1.5f);
		handler.Availability("ready");
		Assert.Equal(2, Count("ready"));
	}
}
