// Stand-in for the Yerdy analytics SDK: not Yerdy; it logs each event to the console.
using UnityEngine;

public static class Yerdy {
	public static void LogAdRequest(string adNetworkName) { Debug.Log("Yerdy: ad request " + adNetworkName); }
	public static void LogAdFill(string adNetworkName) { Debug.Log("Yerdy: ad fill " + adNetworkName); }
}
