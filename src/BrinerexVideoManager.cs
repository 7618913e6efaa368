/*
 * Keeps one MoPub rewarded video loaded and turns each close into a completed or a cancelled
 * callback. Init starts MoPub rewarded video, subscribes the handlers, picks the ad unit by screen
 * resolution and makes its first request two frames later. Pending and ready flags gate requests
 * in a request, load and show cycle; a failed load, an expiry or a failed playback clears both
 * flags and retries after 30 seconds. A reward event stores a pending reward. The close event then
 * uses that reward and the resurrection flag to pick one of four static delegates, and it requests
 * the next video. ShowResurrectionVideo marks the next close as a resurrection.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BrinerexVideoManager : MonoBehaviour
{
    /// <summary>
    /// The first instance to wake stays. Later copies destroy their own GameObject in Awake.
    /// </summary>
    public static BrinerexVideoManager instance = null;

    /// <summary>
    /// Normal and resurrection videos each get a completed and a cancelled delegate.
    /// OnRewardedClosed picks which one fires.
    /// </summary>
    public delegate void VideoCompletedDelegate (int awarded);
    public static VideoCompletedDelegate videoCompleted;
    public static VideoCompletedDelegate resurrectCompleted;

    public delegate void VideoCanceledDelegate ();
    public static VideoCanceledDelegate videoCancelled;
    public static VideoCanceledDelegate resurrectCancelled;
    
    /// <summary>
    /// Set only by OnRewardedLoaded and cleared when shown or on any failure. While it is set,
    /// RequestVideo does nothing.
    /// </summary>
    bool mopubVideoReady = false;
    /// <summary>
    /// Set when a request goes out and cleared by load, failure, expiry or failed playback.
    /// </summary>
    bool mopubVideoRequestPending = false;
    private const string MoPubYerdyName = "MoPubRewardedVideo";
    /// <summary>
    /// Chooses which delegates the next close fires. Close, expiry, failed play and a resurrection
    /// with no video loaded clear it.
    /// </summary>
    private bool isResurrect = false;
    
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

    /// <summary>
    /// Filled in Init from the screen resolution and reused for every request and show.
    /// </summary>
    private string unitID = string.Empty;

    private IEnumerator Init()
    {
    
        // Rewarded video is initialized and the handlers attached before the plugins load and the
        // first request is made.
        MoPub.initializeRewardedVideo ();

        MoPubManager.onRewardedVideoLoadedEvent   += OnRewardedLoaded;
        MoPubManager.onRewardedVideoFailedEvent   += OnRewardedFailed;
        MoPubManager.onRewardedVideoExpiredEvent  += OnRewardedExpired;
        MoPubManager.onRewardedVideoFailedToPlayEvent += OnRewardedFailedToPlay;
        MoPubManager.onRewardedVideoReceivedRewardEvent += OnRewardedReward;
        MoPubManager.onRewardedVideoClosedEvent   += OnRewardedClosed;
        MoPubManager.onRewardedVideoShownEvent    += OnRewardedShown;
        
        unitID = ApiKeys.Instance.MOPUB_REWARDED_ID (Screen.currentResolution);

        // Request an rewarded video ad
        MoPub.loadRewardedVideoPluginsForAdUnits (new string[]{ unitID });

        yield return null; // ensure listeners run on next frame.  Mopub will broadcast from this class
        yield return null; // and some devices won't rececive the network code otherwise

        RequestVideo ();
    }

    public void RequestVideo() {
        
        // While a video is loaded or in flight, no new SDK request or Yerdy request log happens.
        if (mopubVideoReady) {
            Debug.Log ("BrinerexVideoManager - mopub ad already loaded, canceling request ");
            return;
        }
        
        if (mopubVideoRequestPending) {
            Debug.Log ("BrinerexVideoManager - mopub ad request still pending ");
            return;
        }

        Debug.Log ("BrinerexVideoManager - Using mopub rewarded video ad unit id: " + unitID);

        // Set before the SDK call, because OnRewardedLoaded ignores any load that arrives while
        // this flag is clear.
        mopubVideoRequestPending = true;
        
        MoPub.requestRewardedVideo (unitID);
        LogAdRequest (MoPubYerdyName);
    }
    
    public bool HasVideo() {
        return mopubVideoReady;
    }

    public void ShowResurrectionVideo () {
        // Set before showing so the close handler can see it. If no video is ready it is reset at
        // once, so a later normal video is not treated as a resurrection.
        isResurrect = true;
        if (!ShowVideo ()) {
            isResurrect = false;
        }
    }
    
    public bool ShowVideo() {

        if (mopubVideoReady) {
            Debug.LogError("BrinerexVideoManager - ShowRewardedVideo: Showing video");
            MoPub.showRewardedVideo (unitID);
            // Cleared when shown. The next video is requested on close, or by a retry after a
            // failure.
            mopubVideoReady = false;

            return true;
        }

        Debug.LogError("BrinerexVideoManager - ShowRewardedVideo: Video is not ready");
        
        return false;
    }

    void LogAdRequest(string networkName) {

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

        Debug.Log ("BrinerexVideoManager - wait 20 before mopub video request... ");

        // After 30 seconds it requests again. The guards drop this retry if a video is already
        // pending or loaded.
        yield return new WaitForSeconds(30);

        Debug.Log ("BrinerexVideoManager - request mopub video now... ");
        this.RequestVideo();
    }

    public void OnRewardedLoaded (string val) {

        // A load with no pending request is ignored, leaving both flags and the fill log
        // unchanged.
        if (mopubVideoRequestPending) {
            Debug.Log ("BrinerexVideoManager - mopub onRewardedLoaded: ");

            mopubVideoReady = true;
            mopubVideoRequestPending = false;

            LogAdFill (MoPubYerdyName);
        }
    }

    public void OnRewardedFailed (string val) {

        Debug.Log ("BrinerexVideoManager - mopub onRewardedFailed: ");

        mopubVideoReady = false;
        mopubVideoRequestPending = false;

        StartCoroutine (WaitAndRetry ());
    }
    
    public void OnRewardedExpired (string val) {
        
        Debug.Log ("BrinerexVideoManager - mopub onRewardedExpired: ");

        mopubVideoReady = false;
        mopubVideoRequestPending = false;
        isResurrect = false;

        StartCoroutine (WaitAndRetry ());
    }

    public void OnRewardedFailedToPlay (string val) {
    
        Debug.Log ("BrinerexVideoManager - mopub onRewardedFailedToPlay: ");
        
        mopubVideoReady = false;
        mopubVideoRequestPending = false;
        isResurrect = false;

        StartCoroutine (WaitAndRetry ());
    }
    
    /// <summary>
    /// Rounds the reward up, with a floor of one. For example, 0 or a negative amount gives 1, 2.3
    /// gives 3, and 5 stays 5.
    /// </summary>
    class Reward {
    
        public int _amount;
    
        public Reward(float bills) {
            _amount = Mathf.CeilToInt (Mathf.Max(bills, 1));
        }
    }
    
    Reward _pendingReward;

    public void OnRewardedReward(MoPubManager.RewardedVideoData reward) {
    
        Debug.LogError("[BrinerexVideoManager] - " + "Received award for unit ID " + reward.adUnitId + " of amount " + reward.amount);
        // Only the latest reward before the close is kept. Its amount is rounded by Reward.
        _pendingReward = new Reward (reward.amount);
    }
    
    public void OnRewardedClosed (string val) {
        // Requests the next video before any delegate fires, subject to RequestVideo's guards.
        RequestVideo();
        
        string s = "BrinerexVideoManager - mopub onRewardedClosed: ";
        
        if (_pendingReward != null) {
            s += ", has reward";
            
            // A resurrection always reports 1, whatever amount was rewarded. A normal completion
            // passes the rounded amount, such as 3 for 2.3.
            if (isResurrect) {
                resurrectCompleted(1);
            } else {
                videoCompleted(_pendingReward._amount);
            }
        } else {
            // No reward event before this close means the viewer gets the cancelled path.
            s += ", does not have reward";
            
            if (isResurrect) {
                resurrectCancelled();
            } else {
                videoCancelled();
            }
        }

        Debug.Log (s);
        // Cleared after the delegates fire, so the next video starts with no reward and as a
        // normal video.
        _pendingReward = null;
        isResurrect = false;
    }

    public void OnRewardedShown(string val) {
        
        Debug.Log ("BrinerexVideoManager - mopub onRewardedShown: ");
    }
}
