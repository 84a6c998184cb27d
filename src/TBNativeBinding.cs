/*
 * Static hooks for platform features; the two link actions open a browser URL or an app market
 * only after the parental lock reports success.
 */
using UnityEngine;

public class TBNativeBinding {
	
	public enum ButtonColor {
		Yellow,
		Red,
		Blue,
		Green,
		Pink,
	}
	
	/// <summary>
	/// The remaining members have empty bodies.
	/// </summary>
	public static void PlayIntroMovie(string filename) {
	}
	
	public static void LoadViews() {
	}
	public static void LoadViewsWithHomeButtonColor(ButtonColor color) {
	}
	public static void UnloadViews() {
	}
	
	public static void ShowTelvelixNews() {
	}
	public static void ShowTelvelixNewsWithCallback(string gameObjectName) {
	}
	public static void HideTelvelixNews() {
	}
	
	public static void ShowForParents(string url) {
		
		// Returns early while the lock is already on screen, so repeated taps don't open a second
		// prompt.
		if(ParentalLock.visible) return;
		
		ParentalLock.Show(delegate(bool success) {
			if(success)
				AndroidBrowser.OpenURL(url);
		});
	}
	
	public static void ShowMoreApps(string market, string secondaryUrlIfNoMarket) {
		
		if(ParentalLock.visible) return;
		
		// The market opens only when the lock callback passes true; on false nothing happens.
		ParentalLock.Show(delegate(bool success) {
			if(success)
				AndroidBrowser.OpenMarket(market, secondaryUrlIfNoMarket);
		});
	}
	
	public static void LogEvent(string eventName) {
	}
	
	public static void LogEventWithParameters(string eventName, string keyName, string keyValue) {

	}
	
	public static void LogEventWithTwoParameters(string eventName, string keyName1, string keyValue1, string keyName2, string keyValue2) {

	}
	
	public static void CanPresentRatingRequestToUser() {
	}
		
	
}
