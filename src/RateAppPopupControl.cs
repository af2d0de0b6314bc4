/*
 * Handles the rate prompt buttons: each one sends an analytics event and closes the popup. Yes and
 * No store -1 under ShowRatePopup, and Later stores 1.
 */
using UnityEngine;

public class RateAppPopupControl : AnimatedPopupControl {
	
	public void RateYes() {
		AnalyticsEventHandler.rateApp.FireEvent( "Yes" );
		PlayerPrefs.SetInt( "ShowRatePopup", -1 );
		Application.OpenURL(ParseModule.ConfigController.Config.StoreUrl);
		Close();
	}
	
	public void RateNo() {
		AnalyticsEventHandler.rateApp.FireEvent( "No" );
		PlayerPrefs.SetInt( "ShowRatePopup", -1 );
		Close();
	}
	
	public void RateLater() {
		// An unset preference reads as 0, so the first Later is reported as "Later" and every
		// later one as "Later-Again".
		bool first = PlayerPrefs.GetInt( "ShowRatePopup" ) == 0;
		AnalyticsEventHandler.rateApp.FireEvent( first ? "Later" : "Later-Again" );
		PlayerPrefs.SetInt( "ShowRatePopup", 1 );
		Close();
	}
	
	public void RateClose() {
		AnalyticsEventHandler.rateApp.FireEvent( "Closed" );
		
		Close();
	}
}
