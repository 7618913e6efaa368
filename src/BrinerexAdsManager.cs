/*
 * Single persistent object that decides when interstitials may show and forwards show requests to
 * the interstitial, video and offerwall managers. A showingAd flag is set when an ad starts and
 * cleared by their completion, cancel or dismiss events, which Start subscribes to. Rewards from
 * videos, the offerwall and the Tapjoy balance are credited as coins once InventoryManager exists.
 * A launch count stored through KeychainPrefs, combined with remote settings, gates ad frequency.
 */
using UnityEngine;
using System.Collections;

public class BrinerexAdsManager : MonoBehaviour {
	private static BrinerexAdsManager instance = null;
	private const string LAUNCH_COUNT_KEY = "InterstitialHandler_LaunchCount";
	private const string SETTINGS_JSON_OBJ = "InterstitialSettings";
	
	private const string SETTINGS_LAUNCHES_BEFORE_ADS = "launchesBeforeAds";
	private const string SETTINGS_TIME_BETWEEN_ADS = "timeBetweenAds";
	
	/// <summary>
	/// Set by the Show methods and cleared only by the event handlers below; ShowInterstitialSync
	/// waits on it.
	/// </summary>
	private bool showingAd;
	
	private float lastAdShow;
	/// <summary>
	/// Null until the first pause, so a resume without a recorded pause never counts as a launch.
	/// </summary>
	private float? lastPause;
	
	public static BrinerexAdsManager Instance {
		get {
			return instance;
		}
	}
	
	private void Awake() {
		// Starting the clock at startup means the first interstitial also waits the full time
		// between ads.
		this.lastAdShow = Time.realtimeSinceStartup;
		// Only the first instance survives and increments the launch count; later copies, such as
		// one in a reloaded scene, destroy themselves.
		if (instance != null ) {
			Destroy( gameObject );
			return;
		}
		this.launchCount++;
		instance = this;
		DontDestroyOnLoad( gameObject );
	}
	
	private void OnApplicationPause( bool paused ) {
		if ( paused ) {
			this.lastPause = Time.realtimeSinceStartup;
		}
		else {
			// A resume after more than 900 seconds (15 minutes) in the background counts as a new
			// launch.
			if ( this.lastPause.HasValue && Mathf.Abs( Time.realtimeSinceStartup - this.lastPause.Value ) > (60.0f * 15) ) {
				this.launchCount++;
			}
		}
	}
	
	private void Start() {
		SetupCallbacks();
	}
	
	private void SetupCallbacks() {
		// Both cancel events share one handler; resurrect completion clears the flag without
		// crediting currency.
		BrinerexVideoManager.videoCompleted += VideoCurrencyEarned;
		BrinerexVideoManager.videoCancelled += VideoCurrencyCancelled;
		BrinerexVideoManager.resurrectCompleted += ResurrectCompleted;
		BrinerexVideoManager.resurrectCancelled += VideoCurrencyCancelled;
		
		BrinerexInterstitialManager.interstitialDismissed += InterstitialDismissed;
		BrinerexOfferwallManager.earnedCurrency += OfferwallCurrencyEarned;
		TapjoyUnity.TJPlacement.OnContentDismiss += OfferwallDismissed;

		TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponse += HandleOnGetCurrencyBalanceResponse;
		TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponseFailure += HandleOnGetCurrencyBalanceResponseFailure;
	}

	private void HandleOnGetCurrencyBalanceResponseFailure (string errorMessage)
	{
		Debug.LogError("[BrinerexAdsManager] - Failed to get Tapjoy currency balance");
	}

	/// <summary>
	/// Credits the whole reported balance as coins, then asks Tapjoy to spend that same amount.
	/// </summary>
	private void HandleOnGetCurrencyBalanceResponse (string currencyName, int balance)
	{
		Debug.LogError("Hand get tapjoy currency balance of " + balance);
		VideoCurrencyEarned(balance);
		TapjoyUnity.Tapjoy.SpendCurrency(balance);
	}
	
	public void InterstitialDismissed() {
		this.showingAd = false;
	}
	
	private void VideoCurrencyEarned(int awarded) {
		this.showingAd = false;
		this.CurrencyEarned(awarded, true);
	}
	
	private void VideoCurrencyCancelled() {
		this.showingAd = false;
	}
	
	private void ResurrectCompleted(int awarded) {
		this.showingAd = false;
	}
	
	private void OfferwallCurrencyEarned(int awarded) {
		this.showingAd = false;
		this.CurrencyEarned(awarded, false);
	}
	
	private void OfferwallDismissed(TapjoyUnity.TJPlacement placement) {
		this.showingAd = false;
	}
	
	/// <summary>
	/// Polls once per frame until InventoryManager.instance exists, so a reward that arrives before
	/// the inventory loads is credited later instead of being dropped.
	/// </summary>
	private IEnumerator GotCurrencyInternal(InventoryManager.ComsumableType type, int amount) {
		while(InventoryManager.instance == null) 
		{
			yield return null;
		}
		
		Debug.Log("Inventory manager found, award buck and show dialog");
		InventoryManager.instance.AddItemCount(type, amount, InventoryManager.TransactionType.Earned, true);
	}
	
	private void CurrencyEarned(int awarded, bool fromVideo) {
		
		// Every reward is credited as coins, whether it comes from a video or the offerwall.
		StartCoroutine (GotCurrencyInternal((InventoryManager.ComsumableType)InventoryManager.CurrencyType.Coins, awarded));
	}
	
	public bool ShowingAd {
		get { return this.showingAd; }
	}
	
	public bool HasInterstitial() {
		return BrinerexInterstitialManager.instance.HasInterstitial();
	}
	
	/// <summary>
	/// If no interstitial is ready this does nothing, leaving lastAdShow and showingAd unchanged.
	/// </summary>
	public void ShowInterstitial() {
		if ( this.HasInterstitial() ) {
			BrinerexInterstitialManager.instance.ShowInterstitial();
			this.lastAdShow = Time.realtimeSinceStartup;
			this.showingAd = true;
		}
	}
	
	/// <summary>
	/// Meant to run as a coroutine. It yields each frame until a dismiss handler clears showingAd,
	/// and returns at once when no interstitial was shown.
	/// </summary>
	public IEnumerator ShowInterstitialSync() {
		this.ShowInterstitial();
		while ( this.showingAd ) {
			yield return null;
		}
	}
	
	/// <summary>
	/// Remote settings default to 2 launches and 120 seconds. For example, on the third launch, 150
	/// s after the last ad, with no purchase and a network, the result is true. At 90 s it is
	/// false.
	/// </summary>
	public bool ShouldShowAds () {
		ParseAdsService settings = ParseAdsService.GetInstance;
		int launchesBeforeAds = settings.GetSetting(2, new string[] { SETTINGS_JSON_OBJ, SETTINGS_LAUNCHES_BEFORE_ADS });
		float timeBetweenAds = settings.GetSetting(120.0f, new string[] { SETTINGS_JSON_OBJ, SETTINGS_TIME_BETWEEN_ADS });
		bool enoughTimeElapsed = Mathf.Abs( this.lastAdShow - Time.realtimeSinceStartup ) >= timeBetweenAds;
		bool enoughLaunches = this.launchCount >= launchesBeforeAds;
		
		bool hasNoAds = InventoryManager.instance.IsNoAdsPurchased();
		bool noInternet = ( Application.internetReachability == NetworkReachability.NotReachable );
		return enoughLaunches && enoughTimeElapsed && !hasNoAds && !noInternet;
	}
	
	public bool IsVideoAvailable() {
		return BrinerexVideoManager.instance.HasVideo();
	}
	
	public bool HasOfferwall() {
		return BrinerexOfferwallManager.instance.CanShowOffers();
	}
	
	public void ShowOffers() {
		if ( !this.HasOfferwall() )
			return;
		
		// The flag is set only when the offerwall reports that it opened.
		if ( BrinerexOfferwallManager.instance.ShowOffers() )
			this.showingAd = true;
	}
	
	public void ShowResurrectVideo() {
		if ( !this.IsVideoAvailable() )
			return;
		
		BrinerexVideoManager.instance.ShowResurrectionVideo();
		this.showingAd = true;
	}
	
	public void ShowVideo() {
		if ( !this.IsVideoAvailable() )
			return;
		
		BrinerexVideoManager.instance.ShowVideo();
		this.showingAd = true;
	}
	
	/// <summary>
	/// Kept in KeychainPrefs rather than in a field, so the count carries across launches; each ++
	/// is a read followed by a write.
	/// </summary>
	private int launchCount {
		get { return KeychainPrefs.GetInt(LAUNCH_COUNT_KEY, 0); }
		set { KeychainPrefs.SetInt(LAUNCH_COUNT_KEY, value); }
	}
	
	
}
