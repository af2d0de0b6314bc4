/*
 * Static facade over IAnalytics. Every call goes through a lazily created AnalyticsWrapper, with
 * an empty subtype and no value filled in by default. The generic AnalyticsEvent structs hold a
 * delegate taking zero to four arguments. FireEvent reports whether any handler was subscribed
 * and, if one was, invokes the handlers on the calling thread before returning.
 */
using System;
using GA.API;
using UnityEngine;

namespace AnalyticsModule
{
    public class Analytics
    {
        private static IAnalytics _interface;

        private static IAnalytics Interface
        {
            // Created on first use and reused for every later call.
            get { return _interface ?? (_interface = new AnalyticsWrapper()); }
        }

        //TRANSACTION - call this method whenever a player purchases an item.
        public static void Transaction(string productId, string currency, int amount, string subType = "")
        {
            // The argument order changes here: subType moves ahead of currency for the wrapper.
            Interface.Transaction(productId, subType, currency, amount);
        }

        //EVENT LOGGING - calls to Design to log customard events.
        public static void Event(string eventName, string subType = "", float? value = null)
        {
            Interface.Event(eventName, subType, value);
        }

        //SET USER INFO
        public static void SetUserInfo(GA_User.Gender gender, int birthYear)
        {
            Interface.SetUserInfo(gender, birthYear);
        }

        /// <summary>
        /// Separate from GA_User.Gender, which SetUserInfo takes.
        /// </summary>
        public enum Gender
        {
            M,
            F,
            U
        }
    }

}


namespace AnalyticsModule
{
    /// <summary>
    /// A struct, so assigning it to another variable copies the current delegate; later
    /// subscriptions on one copy don't reach the other.
    /// </summary>
    public struct AnalyticsEvent
    {
        public event Action Event;

        public bool FireEvent()
        {
            // False means there was no subscriber and the event was dropped; nothing is queued for
            // later.
            if (Event == null) return false;
            Event();
            return true;
        }
    }

    public struct AnalyticsEvent<T>
    {
        public event Action<T> Event;

        public bool FireEvent(T arg)
        {
            if (Event == null) return false;
            Event(arg);
            return true;
        }
    }

    public struct AnalyticsEvent<T1, T2>
    {
        public event Action<T1, T2> Event;

        public bool FireEvent(T1 arg1, T2 arg2)
        {
            if (Event == null) return false;
            Event(arg1, arg2);
            return true;
        }
    }

    public struct AnalyticsEvent<T1, T2, T3>
    {
        public event Action<T1, T2, T3> Event;

        public bool FireEvent(T1 arg1, T2 arg2, T3 arg3)
        {
            if (Event == null) return false;
            Event(arg1, arg2, arg3);
            return true;
        }
    }

    public struct AnalyticsEvent<T1, T2, T3, T4>
    {
        public event Action<T1, T2, T3, T4> Event;

        public bool FireEvent(T1 arg1, T2 arg2, T3 arg3, T4 arg4)
        {
            if (Event == null) return false;
            Event(arg1, arg2, arg3, arg4);
            return true;
        }
    }
}
