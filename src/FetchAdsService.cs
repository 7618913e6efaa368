/*
 * Downloads a JSON config for the current platform and app, hands it to a subclass's Parse, and
 * caches it on disk with an MD5 signature kept in PlayerPrefs. Awake parses the cached copy, from
 * disk or a Resources asset. Start, resume and remote settings changes then decide whether to
 * re-download, comparing the remote version number with the last one stored and applying a
 * 900-second minimum interval. A timeout coroutine and the request coroutine share didSucceed and
 * didTimeOut, so the first one to finish decides the outcome.
 */
using System.Collections;
using System;
using UnityEngine;
using System.Text;
using System.Security.Cryptography;

public abstract class FetchAdsService : MonoBehaviour {
    /// <summary>
    /// Reset to false when a download starts and set true once a response arrives in time, even an
    /// error response; the timeout only acts while it is false.
    /// </summary>
    private bool didSucceed = true;
    public float timeOut = 15.0f;
    public string baseURL = "https://content.adconfig.example/AdConfig/";
    private const float MinTimeBetweenDownloads = 900;
	private bool didTimeOut;
	/// <summary>
	/// Version being fetched, so repeated checks during a download do not start it again; cleared
	/// when the response arrives or the timeout fires.
	/// </summary>
	private int? downloadingVersion;

    protected abstract string BaseKeyString();
    protected abstract void Parse(string contents);
	public const string VersionsJSONObject = "FileVersions";

	protected string GetURL(bool forceDefault, out bool usedDefault) 
	{
		if (!forceDefault) 
		{
			usedDefault = false;
			// The t parameter carries the current Unix time, so each request URL is different.
			// With forceDefault the app ID is replaced by default.json.
			return baseURL + BrinerexAds.BrinerexAdsPlatform.getPlatform() + "/" + BrinerexAds.BrinerexAdsPlatform.getAppID() + ".json?t=" + CurrentUnixTime().ToString();
		}
		usedDefault = true;
        return baseURL + BrinerexAds.BrinerexAdsPlatform.getPlatform() + "/default.json?t=" + CurrentUnixTime().ToString();
    }

    protected virtual string ResourcesPath() {
        return null;
    }

    protected virtual string LocalCacheFile() {
        return null;
    }

    protected virtual bool DisableDownload() {
        return false;
    }

    protected virtual bool DisableVersioning() {
        return false;
    }

    public float CurrentUnixTime() {
        DateTime epoch = new DateTime(1970, 1, 1);
        var ts = (DateTime.UtcNow - epoch).TotalSeconds;
        return (float) ts;
    }

    public float UnixTime(DateTime useTime) {
        DateTime epoch = new DateTime(1970, 1, 1);
        var ts = (useTime - epoch).TotalSeconds;
        return (float) ts;
    }

    /// <summary>
    /// Prefers the disk cache, which must pass the signature check, and falls back to the bundled
    /// Resources text; returns null if neither is available.
    /// </summary>
    protected virtual string ReadCachedContents() {
        if( LocalCacheFile() != null ) {
            string cached = ReadFromDisk();
            if( cached != null ) return cached;
        }
        if( ResourcesPath() != null ) {
            TextAsset cached = Resources.Load(ResourcesPath(), typeof(TextAsset)) as TextAsset;
            if( cached != null ) return cached.text;
        }
        return null;
    }

    enum CacheStatus {
        Valid,
        Invalid,
        Ignored
    };

    string LastSuccessfulDownloadKey() {
        return BaseKeyString() + "LastDownload";
    }

    string LastVersionDownloadKey() {
        return VersionsJSONObject + BaseKeyString();
    }

    string LastVersionSignatureKey() {
        return BaseKeyString() + "Signature";
    }

	/// <summary>
	/// Returns the MD5 of the UTF-8 bytes as 32 lowercase hex characters; the same hash is written
	/// after a download and compared when reading the cache.
	/// </summary>
	public string trustworthySig(string input) {
		MD5 md5 = new MD5CryptoServiceProvider();
		byte[] bytes = new UTF8Encoding().GetBytes(input);
		bytes = md5.ComputeHash(bytes);
		StringBuilder builder = new StringBuilder();
		foreach (byte b in bytes) {
			builder.Append(b.ToString("x2").ToLower());
		}
		return builder.ToString();
	}

    protected virtual void Awake() {
        string cache = ReadCachedContents();
        if( cache != null ) {
            Parse(cache);
        }
    }

    /// <summary>
    /// fullBootup forces a download on every start unless the cached version is current.
    /// </summary>
    protected virtual void Start() {
        StartDownloadIfNeeded(true);
		ParseAdsService.SettingsChangedEvent += SettingsChanged;
    }

    protected virtual void OnDestroy() {
        ParseAdsService.SettingsChangedEvent -= SettingsChanged;
    }

    protected virtual void OnApplicationPause(bool paused) {
		if (!paused)
			StartDownloadIfNeeded(false);
    }
	
	private void SettingsChanged() {
		StartDownloadIfNeeded(false);
	}

    float LastDownloadTime() {
        return PlayerPrefs.GetFloat(LastSuccessfulDownloadKey(), 0.0f);
    }

    CacheStatus CachedVersionStatus() {
        if (DisableVersioning())
            return CacheStatus.Ignored;
		// A missing remote version (-1) or disabled versioning makes the check Ignored, so only
		// the time rule applies.
		int cloudVersion = ParseAdsService.GetInstance.GetSetting(-1, new string[] { VersionsJSONObject, BaseKeyString() });
        int lastVersion = PlayerPrefs.GetInt(LastVersionDownloadKey(), -1);
        if (cloudVersion < 0)
            return CacheStatus.Ignored;
        // Reporting Ignored while this version is already downloading keeps it from being marked
        // Invalid again and forcing a new request.
        if (this.downloadingVersion.HasValue && this.downloadingVersion.Value == cloudVersion)
            return CacheStatus.Ignored;
        return cloudVersion == lastVersion ? CacheStatus.Valid : CacheStatus.Invalid;
    }

    void StartDownloadIfNeeded(bool fullBootup) {
		if (DisableDownload())
			return;
        CacheStatus versionStatus = CachedVersionStatus();
        bool versionChanged = false;
        switch(versionStatus) {
        case CacheStatus.Valid: return;
        case CacheStatus.Invalid: versionChanged = true; break;
        default: break;
        }
        float lastDate = LastDownloadTime();
		float currentDate = CurrentUnixTime();
		// For example, after a resume 600 s after the last success with an unchanged version, no
		// download starts; after 1000 s one does.
		if (versionChanged || (fullBootup) || (lastDate == 0.0f) || (Mathf.Abs(currentDate - lastDate) > MinTimeBetweenDownloads)) {
			DownloadLatest();
			return;
		}
    }

    void DownloadLatest(bool forceDefault = false) {
		this.didTimeOut = false;
		this.didSucceed = false;
        try {
            // Stops any earlier timeout and request coroutines on this object, so a stale response
            // or timeout cannot act on the new download.
            this.StopAllCoroutines();
			this.downloadingVersion = ParseAdsService.GetInstance.GetSetting(-1, new string[] { VersionsJSONObject, BaseKeyString() });
			bool usedDefault;
			string url = GetURL(forceDefault, out usedDefault);
			Debug.Log(this.name + ": Fetching from: " + url);
			// Starts alongside the request; whichever finishes first sets the shared flags that
			// make the other do nothing.
			this.StartCoroutine(TimeOut(this.timeOut));
            WWW www = new WWW(url);
            StartCoroutine(WaitForRequest(www, !usedDefault));
        }
        catch (Exception e) {
            Debug.LogError(this.name + ": Error starting download: " + e.Message);
        }
    }
	
	/// <summary>
	/// Checks every 0.5 s of scaled time against the unscaled clock. If no response has arrived by
	/// the deadline, it frees the version guard and marks the request as timed out.
	/// </summary>
	private IEnumerator TimeOut(float timeout) {
		float waitTime =  (Time.realtimeSinceStartup + timeout);
		while( Time.realtimeSinceStartup < waitTime ) {
			yield return new WaitForSeconds(0.5f);
		}
		if ( !this.didSucceed ) {
			downloadingVersion = null;
			didTimeOut = true;
		}
	}

    IEnumerator WaitForRequest(WWW www, bool tryDefaultOnFailure) {
        yield return www;
	
		// A response that arrives after the timeout is discarded entirely.
		if ( !this.didTimeOut ) {

			downloadingVersion = null;
			this.didSucceed = true;
	        // check for errors
	        if (www.error == null && www.text != null && !www.text.Contains("<Error><Code>")) {
	            Parse(www.text);
	            WriteToDisk(www.text);
				PlayerPrefs.SetString(LastVersionSignatureKey(), trustworthySig(www.text));
            	// Records the version from settings as they are now, which can differ from the one
            	// captured when the download began.
            	int cloudVersion = ParseAdsService.GetInstance.GetSetting(-1, new string[] { VersionsJSONObject, BaseKeyString() });
            	PlayerPrefs.SetInt(LastVersionDownloadKey(), cloudVersion);
				PlayerPrefs.SetFloat(LastSuccessfulDownloadKey(), CurrentUnixTime());
	        } else {
	            Debug.LogError(this.name + ": Error downloading: WWW Error: " + www.error);
				// Only an app-specific request falls back to default.json; the default request
				// passes false, so it is tried at most once.
				if (tryDefaultOnFailure) {
	            	DownloadLatest(true);
				}
	        }
		}
    }
	
	private string PersistantFilePath() {
		return Application.persistentDataPath + "/" + LocalCacheFile();
	}
	
	private void WriteToDisk(string contents) {
        if( LocalCacheFile() == null ) return;
		string path = PersistantFilePath();
		try {
            using (System.IO.StreamWriter writer = System.IO.File.CreateText(path)) {
                writer.Write(contents);
            }
		}
		catch {
			Debug.Log("Failed to write to path! (" + path + ")");
		}
	}
	
	private string ReadFromDisk() {
        if( LocalCacheFile() == null ) return null;
		string path = PersistantFilePath();
	    try {
            System.IO.StreamReader reader = System.IO.File.OpenText(path);
            string contents = reader.ReadToEnd();
            reader.Close();
            // A missing stored signature or changed contents makes the cache unusable, so
            // ReadCachedContents falls back to the Resources copy.
            string lastSig = PlayerPrefs.GetString(LastVersionSignatureKey(), string.Empty);
            string thisSig = trustworthySig(contents);
            if (lastSig != thisSig) {
                Debug.Log("Cached has been tampered with or never properly established! (" + path + ")");
				return null;
            }
			return contents;
		}
		catch {
			Debug.Log("Failed to open cached file! (" + path + ")");
		}
		return null;
	}
}
