// Stand-in for the Tapjoy offer wall SDK: not Tapjoy and no network. Answers come on later frames:
// Connect connects; a placement's content is available, then ready, after RequestContent; shown
// content is dismissed on a later frame. The currency balance is held here and starts at 0.
using System;
using UnityEngine;

namespace TapjoyUnity {
	public static class Tapjoy {
		public static bool IsConnected;
		// Host side: the balance that the offer wall's server would hold.
		public static int balance;

		public static Action OnConnectSuccess;
		public static Action<string, int> OnGetCurrencyBalanceResponse;
		public static Action<string> OnGetCurrencyBalanceResponseFailure;
		public static Action<string, int> OnEarnedCurrency;

		public static void Connect() {
			EngineHost.Later(() => {
				IsConnected = true;
				OnConnectSuccess?.Invoke();
			});
		}

		public static void GetCurrencyBalance() {
			EngineHost.Later(() => OnGetCurrencyBalanceResponse?.Invoke("Coins", balance));
		}

		public static void SpendCurrency(int amount) {
			balance -= amount;
		}
	}

	public class TJPlacement {
		public static Action<TJPlacement> OnContentDismiss;
		private string name;
		private bool available;
		private bool ready;

		public static TJPlacement CreatePlacement(string name) {
			return new TJPlacement { name = name };
		}

		public void RequestContent() {
			Debug.Log("Tapjoy: " + name + " content requested");
			EngineHost.Later(() => {
				available = true;
				EngineHost.Later(() => ready = true);
			});
		}

		public bool IsContentAvailable() { return available; }
		public bool IsContentReady() { return ready; }

		public void ShowContent() {
			Debug.Log("Tapjoy: " + name + " shown");
			available = ready = false;
			EngineHost.Later(() => {
				Debug.Log("Tapjoy: " + name + " dismissed");
				OnContentDismiss?.Invoke(this);
			});
		}
	}
}
