using UnityEngine;

/// <summary>
/// Opens addresses in the device's browser or store.
/// </summary>
public class AndroidBrowser {

	public static void OpenURL (string url) {
		Application.OpenURL(url);
	}

	/// <summary>
	/// Opens the store's address when there is one, else the fallback address.
	/// </summary>
	public static void OpenMarket (string market, string fallbackUrl) {
		if(string.IsNullOrEmpty(market)) {
			OpenURL(fallbackUrl);
		} else {
			OpenURL(market);
		}
	}
}
