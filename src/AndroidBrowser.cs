// Declared only: filled by the issue on the parents' links.
using UnityEngine;

public class AndroidBrowser {

	public static void OpenURL (string url) {
	}

	public static void OpenMarket (string market, string fallbackUrl) {
	}
}
