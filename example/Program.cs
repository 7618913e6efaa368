// The start: does the engine's part (a scene's objects and the player loop, on the stand-ins in
// stubs/) and the game's part (asking for each kind of ad) for the ad module.
using System;
using System.Collections;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program {
	public const string AppID = "com.example.adsdemo";

	// The ad config server's files, copied beside the program from stubs/adconfig.
	public static string ConfigURL {
		get { return new Uri(Path.Combine(AppContext.BaseDirectory, "adconfig", "AdConfig") + "/").AbsoluteUri; }
	}

	// The objects that the game's scene holds.
	public static void LoadScene(string configURL) {
		new GameObject("InventoryManager").AddComponent<InventoryManager>();
		new GameObject("ParseAdsService").AddComponent<ParseAdsService>().baseURL = configURL;
		new GameObject("BrinerexAdsManager").AddComponent<BrinerexAdsManager>();
		new GameObject("BrinerexInterstitialManager").AddComponent<BrinerexInterstitialManager>();
		new GameObject("BrinerexVideoManager").AddComponent<BrinerexVideoManager>();
		new GameObject("BrinerexOfferwallManager").AddComponent<BrinerexOfferwallManager>();
	}

	// Steps frames in real time, 30 a second, until done says so.
	static void Frames(Func<bool> done) {
		for (int i = 0; !done(); i++) {
			if (i == 300) throw new TimeoutException("nothing happened for 10 seconds");
			Thread.Sleep(33);
			EngineHost.Step(1 / 30f);
		}
	}

	public static int Main() {
		Application.persistentDataPath = Path.Combine(AppContext.BaseDirectory, "playerdata");
		Application.identifier = AppID;
		Screen.width = 1080;
		Screen.dpi = 420;
		MoPub.rewardAmount = 2.5f;
		bool configRead = false, revived = false, wallClosed = false;
		BrinerexVideoManager.resurrectCompleted += awarded => { revived = true; Console.WriteLine("Game: resurrected (" + awarded + ")"); };
		BrinerexVideoManager.resurrectCancelled += () => { revived = true; Console.WriteLine("Game: resurrection cancelled"); };
		TapjoyUnity.TJPlacement.OnContentDismiss += placement => wallClosed = true;

		LoadScene(ConfigURL);
		ParseAdsService.SettingsChangedEvent += () => configRead = true;
		BrinerexAdsManager ads = BrinerexAdsManager.Instance;
		Frames(() => configRead && ads.HasInterstitial() && ads.IsVideoAvailable() && ads.HasOfferwall());
		ParseAdsService config = ParseAdsService.GetInstance;
		Console.WriteLine("Game: ad config read: launchesBeforeAds " + config.GetSetting(0, new string[] { "InterstitialSettings", "launchesBeforeAds" })
			+ ", timeBetweenAds " + config.GetSetting(0f, new string[] { "InterstitialSettings", "timeBetweenAds" }));
		Console.WriteLine("Game: ShouldShowAds: " + ads.ShouldShowAds());

		IEnumerator interstitial = ads.ShowInterstitialSync();
		Frames(() => !interstitial.MoveNext());
		Console.WriteLine("Game: interstitial closed");

		ads.ShowVideo();
		Frames(() => !ads.ShowingAd);
		Frames(() => ads.IsVideoAvailable());
		ads.ShowResurrectVideo();
		Frames(() => revived);

		ads.ShowOffers();
		Frames(() => wallClosed);
		Console.WriteLine("Game: offer wall closed");
		return 0;
	}
}
