/*
 * An immediate-mode GUI window lists mock achievements with their progress and ends with a Close
 * button. The static windowOpen flag allows only one window at a time: ShowAchievements returns
 * early while it is set, Init sets it, and the close path clears it just before destroying the
 * object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MockAchievementWindow : MonoBehaviour {
    List<MockAchievement> _achievements;

    static bool windowOpen = false;
    public static void ShowAchievements(List<MockAchievement> achievements) {

        if (windowOpen)
            return;

        GameObject go = new GameObject("Achievements");
        MockAchievementWindow window = go.AddComponent<MockAchievementWindow>();
        window.Init(achievements);
    }

	// Use this for initialization
    public void Init(List<MockAchievement> achievements) {
        _achievements = achievements;
        windowOpen = true;
		
	}

    void KillMe() {
        StartCoroutine(DoItDoItNow());
    }

    /// <summary>
    /// Clearing the flag and destroying the object wait until the end of the frame, after the GUI
    /// pass in which Close was pressed.
    /// </summary>
    IEnumerator DoItDoItNow() {
        yield return new WaitForEndOfFrame();

        windowOpen = false;
        Destroy(gameObject);
    }

    void OnGUI() {
        // The window grows by 8% of the screen height per row, with one row per achievement plus
        // one for Close, capped at 80%. For example, 5 achievements give 6 × 0.08 = 0.48 of the
        // screen.
        float height = Mathf.Min(Screen.height * 0.08f *  (_achievements.Count + 1), Screen.height * 0.8f);
        Rect window = new Rect(Screen.width * 0.1f, Screen.height * 0.1f, Screen.width * 0.8f, height);

        float windowBorder = Screen.width * 0.01f;
        // The border rectangle extends 1% of the screen width beyond the window on every side.
        Rect windowBorderRect = new Rect(window.x - windowBorder, window.y - windowBorder, window.width + 2 * windowBorder, window.height + 2 * windowBorder);

        GUI.Box(windowBorderRect, string.Empty);

        // The loop runs Count + 1 times, and its last index draws Close. Rows split the window
        // height evenly, at most 8% of the screen each, so they shrink once the height cap
        // applies. Each button is drawn windowBorder shorter than its row to leave a gap.
        for (int i = 0; i <= _achievements.Count; i++) {
            float rowHeight = Mathf.Min(window.height / (_achievements.Count + 1), Screen.height * 0.08f);
            float offset = window.y + i * rowHeight;

            if (i < _achievements.Count) {
                string achievementString = string.Format("{0}    Progress: {1}", _achievements[i].name, _achievements[i].percentCompleted);
                GUI.Button(new Rect(window.x, offset, window.width, rowHeight - windowBorder), achievementString);
            } else {
                if (GUI.Button(new Rect(window.x, offset, window.width, rowHeight - windowBorder), "Close")) {
                    KillMe();
                }
            }
        }
    }
}
