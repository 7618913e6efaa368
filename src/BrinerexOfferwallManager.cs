/*
 * Exposes a Tapjoy offerwall placement and passes earned currency on to listeners. Start connects
 * to Tapjoy. If the SDK is already connected, it creates the placement at once; otherwise the
 * connect-success handler creates it later, requests its content and asks for the currency
 * balance. CanShowOffers reconnects when needed and re-requests content when none is there.
 * ShowOffers opens the wall only when content is ready and immediately requests more, and any
 * dismissed placement also re-requests its content. Earned-currency events are handled only while
 * the component is enabled, and positive amounts go to earnedCurrency.
 */
using UnityEngine;

public class BrinerexOfferwallManager : MonoBehaviour
{
    /// <summary>
    /// The first instance to wake stays. Later copies destroy their own GameObject in Awake.
    /// </summary>
    public static BrinerexOfferwallManager instance = null;
    public delegate void EarnedCurrency (int amount);
    public static EarnedCurrency earnedCurrency;

	#region Tapjoy

	/// <summary>
	/// Created once, on the first connect success, and null until then. While it is null,
	/// CanShowOffers and ShowOffers return false.
	/// </summary>
	private TapjoyUnity.TJPlacement _tapjoyOfferwall;

	#endregion

	#region Mono Behaviour Methods

	void Awake ()
    {
        if (instance != null) {
            Destroy(this.gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(this.gameObject);
    }

    void Start () 
    {
		// When already connected, this creates the placement directly instead of waiting for
		// OnConnectSuccess, which is subscribed only afterwards.
		checkTapjoyConnection ();

		// Tapjoy success/failure subscriptions.
		TapjoyUnity.Tapjoy.OnConnectSuccess += HandleConnectSuccess;
		TapjoyUnity.TJPlacement.OnContentDismiss += HandlePlacementContentDismiss;
    }

	#endregion

	#region Public Methods

	public bool CanShowOffers () {

		// Each query may start a connection attempt or create the placement as a side effect.
		checkTapjoyConnection ();

		bool canPlay = false;

		if (TapjoyUnity.Tapjoy.IsConnected) {
			if (_tapjoyOfferwall != null) {
				// Content that is either available or ready counts. When neither holds, a fresh
				// request is made, so a later call may succeed.
				if (_tapjoyOfferwall.IsContentAvailable () || _tapjoyOfferwall.IsContentReady ()) {
					canPlay = true;
				} else {
					_tapjoyOfferwall.RequestContent ();
					Debug.Log ("BrinerexOfferwall: No Offers... not avialiable");
				}
			} else {
				Debug.Log ("BrinerexOfferwall: No Offers... null issue");
			}
		} else {
			Debug.Log ("BrinerexOfferwall: No Offers... Disconnected");
		}

		return canPlay;
	}

    public bool ShowOffers() 
    {
		if (!CanShowOffers ()) {
			return false;
		}

		Debug.Log("BrinerexOfferwall: show offers");

		if (TapjoyUnity.Tapjoy.IsConnected) {
			if (_tapjoyOfferwall != null) {
				// CanShowOffers also accepts available content, but the wall opens only when
				// content is ready. Otherwise this call shows nothing and returns false.
				if (_tapjoyOfferwall.IsContentReady ()) {
					_tapjoyOfferwall.ShowContent ();
					// Requests the next content right after opening the wall, so it can be shown
					// again later.
					_tapjoyOfferwall.RequestContent ();
					return true;
				}
			}
		}
		return false;
    }

    #endregion

	#region Tapjoy Connection and Callbacks

	void checkTapjoyConnection() {
		
		// Connect is called again on every check while disconnected. The result arrives through
		// OnConnectSuccess.
		if (!TapjoyUnity.Tapjoy.IsConnected) {
			TapjoyUnity.Tapjoy.Connect ();
		} else {
			HandleConnectSuccess ();
		}
	}

	public void HandleConnectSuccess() {

		// Every CanShowOffers call made while connected reaches here, so the null check makes all
		// calls after the first do nothing.
		if (_tapjoyOfferwall == null) {
			Debug.Log ("BrinerexOfferwall: TJ Connect Success");
			_tapjoyOfferwall = TapjoyUnity.TJPlacement.CreatePlacement ("Offerwall");
			_tapjoyOfferwall.RequestContent ();

			TapjoyUnity.Tapjoy.GetCurrencyBalance ();
		}
	}

	public void HandlePlacementContentDismiss (TapjoyUnity.TJPlacement placement) {
		// Refills whichever placement was dismissed, not only the offerwall.
		placement.RequestContent ();
	}

	/// <summary>
	/// The currency handlers follow the enabled state, so currency earned while disabled is not
	/// awarded.
	/// </summary>
	void OnEnable () {

		// Tapjoy events
		TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponse += HandleGetCurrencyBalanceResponse;
		TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponseFailure += HandleGetCurrencyBalanceResponseFailure;
		TapjoyUnity.Tapjoy.OnEarnedCurrency += HandleEarnedCurrency;
    }

	void OnDisable () {

		// Tapjoy events
		TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponse -= HandleGetCurrencyBalanceResponse;
		TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponseFailure -= HandleGetCurrencyBalanceResponseFailure;
		TapjoyUnity.Tapjoy.OnEarnedCurrency -= HandleEarnedCurrency;
    }

	public void HandleGetCurrencyBalanceResponse (string currencyName, int balance) {

		Debug.Log("BrinerexOfferwall: HandleGetCurrencyBalanceResponse: currencyName: " + currencyName + ", balance: " + balance);

		// The balance is awarded and spent by BrinerexAdsManager, so it is only logged here.
	}

	public void HandleGetCurrencyBalanceResponseFailure (string error) {
		Debug.Log("BrinerexOfferwall: HandleGetCurrencyBalanceResponseFailure: " + error);
	}

	public void HandleEarnedCurrency (string currencyName, int amount) {
		Debug.Log ("BrinerexOfferwall: HandleEarnedCurrency: currencyName: " + currencyName + ", amount: " + amount);

		// Only the amount is passed on; the currency name is just logged.
		awardOfferwallCurrency (amount);
	}

	#endregion

	#region Reward

	/// <summary>
	/// Zero and negative amounts, and any amount while nothing listens, are dropped.
	/// </summary>
	private void awardOfferwallCurrency (int amount) {
		
		if (amount > 0 && earnedCurrency != null) {
			earnedCurrency (amount);
		}
	}

	#endregion
}
