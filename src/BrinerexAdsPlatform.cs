using UnityEngine;

namespace BrinerexAds {
	/// <summary>
	/// The platform and app id that the remote ad config is fetched for. ApiKeys holds Android keys
	/// only.
	/// </summary>
	public static class BrinerexAdsPlatform {
		public static string getPlatform() {
			return "Android";
		}

		public static string getAppID() {
			return Application.identifier;
		}
	}
}
