using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// The remote ad config: the fetched JSON, read key by key through GetSetting. Its "FileVersions"
/// object versions other fetched files, never this one.
/// </summary>
public class ParseAdsService : FetchAdsService {
	private static ParseAdsService instance = null;
	public delegate void SettingsChanged();
	public static event SettingsChanged SettingsChangedEvent;

	private JObject settings = new JObject();

	public static ParseAdsService GetInstance {
		get { return instance; }
	}

	protected override void Awake() {
		instance = this;
		base.Awake();
	}

	protected override string BaseKeyString() {
		return "ParseAdsService";
	}

	protected override string LocalCacheFile() {
		return "ParseAdsService.json";
	}

	protected override bool DisableVersioning() {
		return true;
	}

	protected override void Parse(string contents) {
		this.settings = JObject.Parse(contents);
		if (SettingsChangedEvent != null) {
			SettingsChangedEvent();
		}
	}

	/// <summary>
	/// The value at path, or defaultValue when any key on the way is missing.
	/// </summary>
	public T GetSetting<T>(T defaultValue, string[] path) {
		JToken token = this.settings;
		foreach (string key in path) {
			token = token is JObject ? token[key] : null;
			if (token == null) {
				return defaultValue;
			}
		}
		return token.ToObject<T>();
	}
}
