using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

public class ConfigTests : EngineTest {
	string CacheFile {
		get { return Path.Combine(Application.persistentDataPath, "ParseAdsService.json"); }
	}

	[Fact]
	public void TheAppsConfigIsDownloadedAndItsSignedCopyReadOnTheNextLaunch() {
		Launch();
		Until(() => TimeBetweenAds() == 0.1f);
		Quit();
		Launch(NoConfig);
		Assert.Equal(0.1f, TimeBetweenAds());
	}

	[Fact]
	public void ATamperedCopyIsNotRead() {
		Launch();
		Until(() => TimeBetweenAds() == 0.1f);
		Quit();
		// Changing one value in the cached file must fail the signature check, so nothing from it
		// is read.
		File.WriteAllText(CacheFile, File.ReadAllText(CacheFile).Replace("0.1", "0"));
		Launch(NoConfig);
		// -1 is the time between ads while no config has been read.
		Assert.Equal(-1f, TimeBetweenAds());
	}

	[Fact]
	public void AFailedDownloadFallsBackToTheDefault() {
		// An unknown identifier makes the download fail, so the bundled default.json with its 120
		// seconds applies.
		Application.identifier = "com.example.unknown";
		Launch();
		Until(() => TimeBetweenAds() == 120);
		Assert.Equal(1, Count("default.json"));
	}

	[Fact]
	public void AnAnswerAfterTheTimeOutIsIgnored() {
		Launch();
		// With a half-second time-out, the one-second frame expires the download before the answer
		// is processed; the late answer must neither apply nor be cached.
		ParseAdsService.GetInstance.timeOut = 0.5f;
		Frames(1);
		Frames(1, 1);
		Thread.Sleep(200);
		Frames(2);
		Assert.Equal(-1f, TimeBetweenAds());
		Assert.False(File.Exists(CacheFile));
	}

	[Fact]
	public void OnlyAResumeAfter15MinutesDownloadsAgain() {
		Launch();
		Until(() => TimeBetweenAds() == 0.1f);
		int downloads = Count("Fetching from");
		// Ten minutes is under the 15-minute limit, so no fetch; twenty is over it.
		Resume(10 * 60);
		Assert.Equal(downloads, Count("Fetching from"));
		Resume(20 * 60);
		Assert.Equal(downloads + 1, Count("Fetching from"));
	}

	// A resume, the last download having been that many seconds ago (the time is a float, to about
	// two minutes).
	void Resume(float secondsSinceDownload) {
		PlayerPrefs.SetFloat("ParseAdsServiceLastDownload", ParseAdsService.GetInstance.CurrentUnixTime() - secondsSinceDownload);
		EngineHost.Pause(true);
		EngineHost.Pause(false);
	}
}
