/*
 * Keeps ad and analytics keys in an asset loaded from Resources, and picks a banner or
 * interstitial key by whether the screen counts as a tablet. The getters return only the Android
 * or Google fields.
 */
using UnityEngine;

public class ApiKeys : ScriptableObject {
	public const string ResourceName = "BrinerexAdsApiKeys";
	private const string PLATFORM_NAME = "Android";
    private static ApiKeys instance = null;
	
	private const float DP = 160.0f;
	private const float BANNER_WIDTH = 728.0f;

    public string FLURRY_KEY_GOOGLE = string.Empty;
    public string FLURRY_KEY_IOS = string.Empty;
    public string MOPUB_INTERSTITIAL_TABLET_ANDROID = string.Empty;
    public string MOPUB_INTERSTITIAL_PHONE_ANDROID = string.Empty;
	public string MOPUB_REWARDED_ANDROID = string.Empty;
	public string MOPUB_LEADERBOARD_TABLET_ANDROID = string.Empty;
	public string MOPUB_BANNER_PHONE_ANDROID = string.Empty;
	public string MOPUB_INTERSTITIAL_TABLET_IOS = string.Empty;
    public string MOPUB_INTERSTITIAL_PHONE_IOS = string.Empty;
	public string MOPUB_REWARDED_IOS = string.Empty;
	public string MOPUB_LEADERBOARD_TABLET_IOS = string.Empty;
	public string MOPUB_BANNER_PHONE_IOS = string.Empty;
    public string GOOGLE_CONVERSION_ID_IOS = string.Empty;
    public string GOOGLE_CONVERSION_LABEL_IOS = string.Empty;

    public static ApiKeys Instance {
        get {
            // Loads the asset lazily on first access. If it is missing, an error is logged and an
            // empty instance whose keys are all empty strings is used, so callers still get a
            // non-null object.
            if (instance == null) {
                instance = Resources.Load(ResourceName) as ApiKeys;
                if (instance == null) {
                    Debug.LogError("Failed to load BrinerexAdsApiKeys Asset!  Please make sure you've configured BrinerexAds!");
                    instance = ScriptableObject.CreateInstance<ApiKeys>();
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// A screen is a tablet when it is at least 728 density-independent units wide at 160 units per
    /// inch. For example, at dpi 320 minWidth is 320 × 728 / 160 = 1456, so a width of 1536 counts
    /// as a tablet and 1080 does not. If Screen.dpi reports 0, minWidth is 0 and every screen
    /// counts as a tablet.
    /// </summary>
    private static bool IS_TABLET() {
		float dpi = Screen.dpi;
		float width = Screen.width;
		float minWidth = dpi * BANNER_WIDTH / DP;
		return ( width >= minWidth );
	}

	/// <summary>
	/// screenRes is not read; the tablet decision behind the chosen key is also handed back through
	/// isTablet.
	/// </summary>
	public string MOPUB_BANNER_ID(Resolution screenRes, out bool isTablet) {
		isTablet = IS_TABLET();
 		return isTablet ? MOPUB_LEADERBOARD_TABLET_ANDROID : MOPUB_BANNER_PHONE_ANDROID;
	}
	
	public string MOPUB_INTERSTITIAL_ID(Resolution screenRes) {
		bool isTablet = IS_TABLET();
		return isTablet ? MOPUB_INTERSTITIAL_TABLET_ANDROID : MOPUB_INTERSTITIAL_PHONE_ANDROID;
	}

	public string MOPUB_REWARDED_ID(Resolution screenRes) {
		return MOPUB_REWARDED_ANDROID;
	}

	public string FLURRY_KEY() {
		return FLURRY_KEY_GOOGLE;
	}
}
