/*
 * An in-memory IGameService that needs no platform. Init marks the service initialised, indexes
 * the shared mock achievements by id and initialises Achievements' mock list. Login creates a user
 * with a random numeric id. ReportProgress adds to an achievement's percentage and shows a popup.
 * Init must run only once, because Dictionary.Add throws on the repeated ids.
 */
using System;
using SocialModule;
using System.Collections.Generic;
using UnityEngine;

public class MockGameService : IGameService, IAuthenticate {
    public bool Initialised { get; private set; }

    public bool IsLoggedIn { get; private set; }

    public string UserId { get; private set; }

    public ISocialUser User { get; private set; }

    Dictionary<string, MockAchievement> _achievements = new Dictionary<string, MockAchievement>();
    public void Init(Action<Result> callback) {
        Initialised = true;

        for (int i = 0; i < MockAchievementList.achievements.Count; i++ ) {
            _achievements.Add(MockAchievementList.achievements[i].id, MockAchievementList.achievements[i]);
        }

        Achievements.InitialiseMockList();

        callback(new Result());
    }

    public void Login(Action<Result, ISocialUser> callback) {
        SocialUser user = new SocialUser(GetUserId(), "Jemimah Hooktooth");
        UserId = user.Id;
        User = user;
        IsLoggedIn = true;

        callback(new Result(), User);
    }

    string GetUserId() {
        string userId = string.Empty;
        // The integer Random.Range excludes its maximum, so ids are 8 to 14 digits long, each
        // digit 0 to 9.
        int numDigits = UnityEngine.Random.Range(8, 15);

        for(int i = 0; i < numDigits; i++)
        {
            userId += UnityEngine.Random.Range(0, 10);
        }

        return userId;

    }

    public void Logout() {
        IsLoggedIn = false;
        User = null;
        UserId = string.Empty;
    }

    public void ShowAchievements() {
        // Shows the static list, which holds the same objects as _achievements, so reported
        // progress is visible.
        MockAchievementWindow.ShowAchievements(MockAchievementList.achievements);
    }

    /// <summary>
    /// Unknown ids are ignored. Progress is added rather than set, and the sum is clamped to 0–100,
    /// so 80 plus 30 stores 100 and a negative amount lowers the value.
    /// </summary>
    public void ReportProgress(string id, double progress) {
        bool hasAchievement = _achievements.ContainsKey(id);
        if(!hasAchievement)
            return;

        double percentCompleted = Mathf.Clamp((float)(_achievements[id].percentCompleted + progress), 0, 100);
        _achievements[id].percentCompleted = percentCompleted;

        MockAchievementPopup.UnlockPopup( _achievements[id].name, percentCompleted );
    }
}
