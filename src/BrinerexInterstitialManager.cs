/*
 * Keeps one MoPub interstitial loaded for the whole app. A single persistent instance subscribes
 * to MoPub's interstitial events, picks the ad unit from the screen resolution, and makes its
 * first request two frames later. Two flags track the ad: a request stays pending until the loaded
 * or failed callback arrives, and a loaded ad stays ready until ShowInterstitial uses it. A
 * failure schedules a new request after a delay, and a dismissal notifies interstitialDismissed
 * and then requests the next ad, so the cycle repeats without callers asking. Requests and fills
 * are reported to Yerdy only while the device has network reachability.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BrinerexInterstitialManager : MonoBehaviour
{
    /// <summary>
    /// The first instance to wake keeps this slot. Later copies destroy their own GameObject in
    /// Awake, so static callers always reach the surviving object.
    /// </summary>
    public static BrinerexInterstitialManager instance = null;
    public delegate void InterstitialDismissed();
    /// <summary>
    /// Static, so subscribers outlive scene changes. It is invoked from onInterstitialDismissed
    /// just before the next ad is requested.
    /// </summary>
    public static InterstitialDismissed interstitialDismissed;

    /// <summary>
    /// Set only by onInterstitialLoaded. It is cleared by ShowInterstitial or by a failure, and
    /// while it is set RequestInterstitial does nothing.
    /// </summary>
    bool mopubInterstitialReady = false;
    /// <summary>
    /// Set when a request goes out and cleared by the loaded or failed callback. Together with the
    /// ready flag it keeps at most one ad requested or held.
    /// </summary>
    bool mopubInterstitialRequestPending = false;
    /// <summary>
    /// The network label reported to Yerdy for both the request and the fill.
    /// </summary>
    private const string MoPubYerdyName = "MoPubRewardedVideo";
    private string unitID = string.Empty;

    void Awake ()
    {
        if (instance != null) {
            Destroy(this.gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(this.gameObject);
    }

    void Start () {
        StartCoroutine (Init());
    }

    private IEnumerator Init()
    {
        MoPubManager.onInterstitialLoadedEvent += onInterstitialLoaded;
        MoPubManager.onInterstitialFailedEvent += onInterstitialFailed;
        MoPubManager.onInterstitialShownEvent += onInterstitialShown;
        MoPubManager.onInterstitialClickedEvent += onInterstitialClicked;
        MoPubManager.onInterstitialDismissedEvent += onInterstitialDismissed;

        // The unit id depends on the current screen resolution. It is stored once here and reused
        // for every request and show.
        unitID = ApiKeys.Instance.MOPUB_INTERSTITIAL_ID (Screen.currentResolution);

        // Request an interstitial ad
        MoPub.loadInterstitialPluginsForAdUnits (new string[]{ unitID });

        yield return null; // ensure listeners run on next frame.  Mopub will broadcast from this class
        yield return null; // and some devices won't rececive the network code otherwise

        RequestInterstitial ();
    }

    public void RequestInterstitial() {

        // Both guards make repeated calls harmless. While an ad is loaded or in flight, no new SDK
        // request or Yerdy request log happens.
        if(mopubInterstitialReady) {
            Debug.Log ("BrinerexInterstitialManager - mopub ad already loaded, canceling request ");
            return;
        }

        if (mopubInterstitialRequestPending) {
            Debug.Log ("BrinerexInterstitialManager - mopub ad request still pending ");
            return;
        }

        // Set before calling the SDK, because onInterstitialLoaded ignores any load that arrives
        // while this flag is clear.
        mopubInterstitialRequestPending = true;

        Debug.Log ("BrinerexInterstitialManager - Using mopub interstitial ad unit id: " + unitID);
        MoPub.requestInterstitialAd (unitID, string.Empty);
        LogAdRequest (MoPubYerdyName);
    }

    public bool HasInterstitial() {
        return mopubInterstitialReady;
    }

    public bool ShowInterstitial() {

        if (mopubInterstitialReady) {

            MoPub.showInterstitialAd (unitID);
            // Cleared at once, so a second call before the ad is dismissed returns false. The next
            // ad is requested only on dismissal or after a failure.
            mopubInterstitialReady = false;

            return true;
        }

        Debug.LogError("BrinerexInterstitialManager - ShowInterstitial: interstitial is not ready");

        return false;
    }

    void LogAdRequest(string networkName) {

        // Only the Yerdy report is skipped without reachability. The ad request itself has already
        // been made.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            Yerdy.LogAdRequest (networkName);
        }
    }

    void LogAdFill(string networkName) {

        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            Yerdy.LogAdFill (networkName);
        }
    }

    private IEnumerator WaitAndRetry() {

        Debug.Log ("BrinerexInterstitialManager - wait 20 before mopub interstitial request... ");

        // After 30 seconds the retry goes through the static instance. That is this same object,
        // because Awake destroys duplicates.
        yield return new WaitForSeconds (30);

        Debug.Log ("BrinerexInterstitialManager - request mopub interstitial now... ");
        BrinerexInterstitialManager.instance.RequestInterstitial();

    }

    public void onInterstitialLoaded (string adUnitId) {

        // A load with no pending request is ignored, leaving both flags and the fill log
        // unchanged.
        if (mopubInterstitialRequestPending) {
            Debug.Log ("BrinerexInterstitialManager - mopub onInterstitialLoaded: ");

            mopubInterstitialReady = true;
            mopubInterstitialRequestPending = false;

            LogAdFill (MoPubYerdyName);
        }
    }

    public void onInterstitialFailed (string errorMsg) {

        Debug.Log ("BrinerexInterstitialManager - mopub onInterstitialFailed: ");

        mopubInterstitialReady = false;
        // Clearing both flags lets the delayed RequestInterstitial pass its guards.
        mopubInterstitialRequestPending = false;

        // Each failure starts its own delayed retry. If a request is already pending when a retry
        // fires, the guard drops that retry.
        StartCoroutine (WaitAndRetry ());
    }

    public void onInterstitialShown (string adUnitId) {

        Debug.Log ("BrinerexInterstitialManager - mopub onInterstitialShown: ");

    }

    public void onInterstitialClicked (string adUnitId)
    {
        Debug.Log ("BrinerexInterstitialManager - mopub onInterstitialClicked: ");
    }

    public void onInterstitialDismissed (string adUnitId)
    {
        Debug.Log ("BrinerexInterstitialManager - mopub onInterstitialDismissed: ");

        if(interstitialDismissed != null) {
            interstitialDismissed ();
        }

        // Requests the replacement ad right after listeners have handled the dismissal.
        RequestInterstitial ();
    }

}
