using System;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

// The engine stand-in is static state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a clean engine, prefs and stand-in state, with the console captured.
public abstract class EngineTest {
	protected StringWriter log = new StringWriter();

	protected EngineTest() {
		Quit();
		Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
		Application.identifier = Program.AppID;
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Screen.width = 1080;
		Screen.dpi = 420;
		MoPub.rewardAmount = 1;
		TapjoyUnity.Tapjoy.IsConnected = false;
		TapjoyUnity.Tapjoy.balance = 0;
		Console.SetOut(log);
	}

	// The game's process ends: a fresh engine and no listeners left on static delegates. The player
	// data stays.
	protected static void Quit() {
		EngineHost.Reset();
		foreach (Type type in typeof(ApiKeys).Assembly.GetTypes())
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!type.ContainsGenericParameters && typeof(Delegate).IsAssignableFrom(field.FieldType)) field.SetValue(null, null);
	}

	// A launch of the game: the example's scene, asking for the ad config at configURL.
	protected static BrinerexAdsManager Launch(string configURL = null) {
		Program.LoadScene(configURL ?? Program.ConfigURL);
		return BrinerexAdsManager.Instance;
	}

	// An ad config address where nothing is served.
	protected const string NoConfig = "file:///no/such/folder/";

	// The ad config's timeBetweenAds, -1 while none is read.
	protected static float TimeBetweenAds() {
		return ParseAdsService.GetInstance.GetSetting(-1f, new string[] { "InterstitialSettings", "timeBetweenAds" });
	}

	protected static int Coins() {
		return KeychainPrefs.GetInt("InventoryManager_Coins", 0);
	}

	protected int Count(string text) {
		return log.ToString().Split(text).Length - 1;
	}

	protected static void Frames(int count, float seconds = 0.1f) {
		for (int i = 0; i < count; i++) EngineHost.Step(seconds);
	}

	// Steps frames, each a tenth of a second, until done says so or 10 seconds have passed.
	protected static void Until(Func<bool> done) {
		for (int i = 0; i < 100 && !done(); i++) {
			Thread.Sleep(10);
			EngineHost.Step(0.1f);
		}
		Assert.True(done());
	}
}
