/*
 * Routes game events to the analytics layer. Each static AnalyticsEvent field is a typed event
 * that gameplay code fires, and Initialize subscribes one private handler to each field. Each
 * handler logs to the Unity console and turns its arguments into an Analytics.Event or
 * Analytics.Transaction call, usually naming the event after the level and putting the action in
 * the subtype. Initialize must run before events are fired; until then FireEvent finds no
 * subscriber and nothing is recorded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AnalyticsModule;
using UnityEngine;
using Analytics = AnalyticsModule.Analytics;
using Gender = GA_User.Gender;

public static class AnalyticsEventHandler
{
    /// <summary>
    /// These are mutable structs held in static fields, so subscribing and firing must go through
    /// the field itself; a copied value would carry its own, separate subscriber list.
    /// </summary>
    public static AnalyticsEvent<Dictionary<string, object>> levelComplete = new AnalyticsEvent<Dictionary<string, object>>();
    public static AnalyticsEvent<float> levelFailed = new AnalyticsEvent<float>();
    public static AnalyticsEvent<float> levelRetry = new AnalyticsEvent<float>();
    public static AnalyticsEvent<float> levelReset = new AnalyticsEvent<float>();
    public static AnalyticsEvent<float> levelHint = new AnalyticsEvent<float>();
    /// <summary>
    /// Arguments are stars, attempts and level, in that order, to match OnNewStarRating.
    /// </summary>
    public static AnalyticsEvent<int, int, int> newStarRating = new AnalyticsEvent<int, int, int>();
    public static AnalyticsEvent<int> initialComplete = new AnalyticsEvent<int>();

    /// <summary>
    /// Arguments are gender and birth year.
    /// </summary>
    public static AnalyticsEvent<Gender, int> userAttributesChanged = new AnalyticsEvent<GA_User.Gender, int>();

    public static AnalyticsEvent<string> eventComplete = new AnalyticsEvent<string>();
    public static AnalyticsEvent<string> virtualPurchase = new AnalyticsEvent<string>();
    /// <summary>
    /// Arguments are product name, currency and amount.
    /// </summary>
    public static AnalyticsEvent<string, string, int> purchase = new AnalyticsEvent<string, string, int>();
    public static AnalyticsEvent<string> socialEvent = new AnalyticsEvent<string>();
    public static AnalyticsEvent<string> totemWin = new AnalyticsEvent<string>();
    public static AnalyticsEvent<string> parseException = new AnalyticsEvent<string>();
    public static AnalyticsEvent<string> rewardGiven = new AnalyticsEvent<string>();
    /// <summary>
    /// Arguments are purchase type and failure reason.
    /// </summary>
    public static AnalyticsEvent<string, string> purchaseFailed = new AnalyticsEvent<string, string>();
    public static AnalyticsEvent<string> achievementEarned = new AnalyticsEvent<string>();
    public static AnalyticsEvent<string> firstPlay = new AnalyticsEvent<string>();
    public static AnalyticsEvent<string> rateApp = new AnalyticsEvent<string>();
    public static AnalyticsEvent<string> addPass = new AnalyticsEvent<string>();


    /// <summary>
    /// Each call adds another subscription, so calling this twice records every event twice.
    /// </summary>
    public static void Initialize()
    {
        levelComplete.Event += OnLevelComplete;
        levelFailed.Event += OnLevelFailed;
        levelRetry.Event += OnLevelRetry;
        levelReset.Event += OnLevelReset;
        levelHint.Event += OnLevelHint;
        initialComplete.Event += OnInitialLevelComplete;
        newStarRating.Event += OnNewStarRating;
        userAttributesChanged.Event += OnUserAttributesChanged;
        eventComplete.Event += OnEventComplete;
        virtualPurchase.Event += OnVirtualPurchase;
        purchase.Event += OnPurchase;
        socialEvent.Event += OnSocialEvent;
        totemWin.Event += OnTotemWin;
        parseException.Event += OnParseException;
        rewardGiven.Event += OnRewardGiven;
        purchaseFailed.Event += OnPurchaseFailed;
        achievementEarned.Event += OnAchievementEarned;
        firstPlay.Event += OnFirstPlay;
        rateApp.Event += RateApp;
        addPass.Event += AddPass;
    }

    // EVENT RECIEVERS
    private static void OnLevelComplete(Dictionary<string, object> dict)
    {
        Debug.Log("AnalyticsEventHandler() : Level Complete Event");

        // The dictionary must hold level, score, timeTaken, usedMoves and stars, boxed as int,
        // float, float, int and int. A missing key throws KeyNotFoundException, and any other
        // boxed type throws InvalidCastException. Example: level 3 with score 120 becomes design
        // event "Level 3:Score" with value 120.
        Analytics.Event("Level " + (int) dict["level"], "Score", (float) dict["score"]);
        Analytics.Event("Level " + (int) dict["level"], "Time Taken", (float) dict["timeTaken"]);
        // These int values widen implicitly to the float? value parameter.
        Analytics.Event("Level " + (int) dict["level"], "Used Moves", (int) dict["usedMoves"]);
        Analytics.Event("Level " + (int) dict["level"], "Stars", (int) dict["stars"]);
    }

    private static void OnRewardGiven(string name)
    {
        Debug.Log("AnalyticsEventHandler() : Reward Given Event");
        Analytics.Event("Reward Item", name);
    }

    private static void OnInitialLevelComplete(int level)
    {
        Debug.Log("AnalyticsEventHandler() : Initial Level Complete Event");
        // With an empty subtype the wrapper sends the bare "Level N" name and no value.
        Analytics.Event("Level " + level, string.Empty);
    }

    private static void OnNewStarRating(int stars, int attempts, int level)
    {
        Debug.Log("AnalyticsEventHandler() : New star level reached event");
        // Example: 3 stars on level 5 after 4 attempts logs "Level 5:Star 3" with value 4.
        Analytics.Event("Level " + level, "Star " + stars, attempts);
    }

    private static void OnLevelFailed(float levelNumber)
    {
        Debug.Log("AnalyticsEventHandler() : Level Failed Event");
        // The level arrives as a float, so 4 prints as "Level 4", while a fractional value keeps
        // its decimals.
        Analytics.Event("Level " + levelNumber, "Failed");
    }

    private static void OnLevelRetry(float levelNumber)
    {
        Debug.Log("AnalyticsEventHandler() : Level Retry Event");
        Analytics.Event("Level " + levelNumber, "Retry");
    }

    private static void OnLevelReset(float levelNumber)
    {
        Debug.Log("AnalyticsEventHandler() : Level Reset Event");
        Analytics.Event("Level " + levelNumber, "Reset");
    }

    private static void OnLevelHint(float levelNumber)
    {
        Debug.Log("AnalyticsEventHandler() : Level Hint Event");
        Analytics.Event("Level " + levelNumber, "Hints Used");
    }

    private static void OnUserAttributesChanged(Gender gender, int birthYear)
    {
        Debug.Log("AnalyticsEventHandler() : User Attributes Changed Event");
        Analytics.SetUserInfo(gender, birthYear);
    }

    private static void OnEventComplete(string eventName)
    {
        Debug.Log("AnalyticsEventHandler() : " + eventName + " Complete Event");
        Analytics.Event(eventName, string.Empty);
    }

    private static void OnVirtualPurchase(string purchaseType)
    {
        Debug.Log("AnalyticsEventHandler() : Virtual Purchase Event: " + purchaseType);
        Analytics.Event("Virtual Purchase", purchaseType);
    }

    private static void OnPurchaseFailed(string purchaseType, string reason)
    {
        Debug.Log("AnalyticsEventHandler() : Purchase Failed Event: " + purchaseType);
        // The purchase type goes into the event name and the reason into the subtype, so each
        // purchase type gets its own event.
        Analytics.Event("Failed Purchase " + purchaseType, reason);
    }

    private static void OnTotemWin(string winningItem)
    {
        Debug.Log("AnalyticsEventHandler() : Slot Machine Win Event");
        Analytics.Event("Slot Machine Win", winningItem);
    }

    private static void OnPurchase(string name, string currency, int amount)
    {
        Debug.Log("AnalyticsEventHandler() : Fiat Purchase Event: " + name);
        // Sent with the default empty subtype, so the business event is named by the product
        // alone.
        Analytics.Transaction(name, currency, amount);
    }

    private static void OnSocialEvent(string eventName)
    {
        // Unlike the other handlers, this writes nothing to the console; the category is the fixed
        // text shown, and the event name becomes the subtype.
        Analytics.Event("AnalyticsEventHandler() : Social Event ", eventName);
    }

    private static void OnParseException(string exceptionType)
    {
        Debug.Log("AnalyticsEventHandler() : ParseException - " + exceptionType);
        Analytics.Event("ParseException", exceptionType);
    }

    private static void OnAchievementEarned(string achievementName)
    {
        Debug.Log("AnalyticsEventHandler() : AchievementEarned - " + achievementName);
        Analytics.Event("Achievement Earned", achievementName);
    }

    private static void OnFirstPlay(string playAction)
    {
        Debug.Log("AnalyticsEventHandler() : First Play Action - " + playAction);
        Analytics.Event("First Play", playAction);
    }


    private static void RateApp(string type)
    {
        Debug.Log("AnalyticsEventHandler() : Rate App Action - " + type);
        Analytics.Event("Rate App", type);
    }

    private static void AddPass(string type)
    {
        // Only the analytics event is sent here, with no console log.
        Analytics.Event("Add Pass", type);
    }
}
