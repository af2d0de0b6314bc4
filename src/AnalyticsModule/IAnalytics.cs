/*
 * Analytics contract: currency transactions, custom events with an optional float value, and user
 * gender and birth year.
 */
using UnityEngine;

namespace AnalyticsModule {
	internal interface IAnalytics
    {
	    void Transaction(string name, string subType, string currency, int amount);
		void Event (string customEventName, string eventSubcategory, float? eventValue);
		void SetUserInfo (GA_User.Gender gender, int birthYear);
	}
}
