/*
 * Implements IAnalytics over the GameAnalytics business, design and user calls, joining a name and
 * a non-empty subtype with a colon into one event id.
 */
using GA.API;
using UnityEngine;

namespace AnalyticsModule
{
    public class AnalyticsWrapper : IAnalytics
    {
        //TRANSACTION 
        public void Transaction(string name, string subType, string currency, int amount)
        {
            // Only the exact empty string counts as no subtype; a null takes the joined branch and
            // yields "name:".
            if (subType != string.Empty)
            {
                Business.NewEvent(name + ":" + subType, currency: currency, amount: amount);
            }
            else
            {
                Business.NewEvent(name, currency: currency, amount: amount);
            }
        }

        //EVENT LOGGING
        public void Event(string customEventName, string eventSubcategory, float? eventValue)
        {
            // The value is passed only when present, so valueless events use the overloads without
            // eventValue.
            if (eventValue.HasValue)
            {
                if (eventSubcategory != string.Empty)
                {
                    Design.NewEvent(customEventName + ":" + eventSubcategory, eventValue: eventValue);
                }
                else
                {
                    Design.NewEvent(customEventName, eventValue: eventValue);
                }
            }
            else
            {
                if (eventSubcategory != string.Empty)
                {
                    Design.NewEvent(customEventName + ":" + eventSubcategory);
                }
                else
                {
                    Design.NewEvent(customEventName);
                }
            }


        }

        public void SetUserInfo(GA_User.Gender gender, int birthYear)
        {
            // Gender here is the GA_User enum, not Analytics.Gender.
            User.NewUser(gender: gender, birthYear: birthYear);
        }
    }
}
