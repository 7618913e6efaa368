using UnityEngine;

/// <summary>
/// The game's inventory as far as the ad module uses it: counts kept in KeychainPrefs. There is no
/// dialog UI in this module, so a new count is logged.
/// </summary>
public class InventoryManager : MonoBehaviour {
	public static InventoryManager instance = null;
	public const string NO_ADS_PURCHASED_KEY = "InventoryManager_NoAdsPurchased";

	public enum ComsumableType { Coins }
	public enum CurrencyType { Coins = ComsumableType.Coins }
	public enum TransactionType { Earned }

	private void Awake() {
		instance = this;
	}

	public void AddItemCount(ComsumableType type, int amount, TransactionType transaction, bool showDialog) {
		int count = KeychainPrefs.GetInt("InventoryManager_" + type, 0) + amount;
		KeychainPrefs.SetInt("InventoryManager_" + type, count);
		Debug.Log("InventoryManager - " + transaction + " " + amount + " " + type + ", now " + count);
	}

	/// <summary>
	/// Set by the store when the no-ads purchase is made; no code here sets it.
	/// </summary>
	public bool IsNoAdsPurchased() {
		return KeychainPrefs.GetInt(NO_ADS_PURCHASED_KEY, 0) == 1;
	}
}
