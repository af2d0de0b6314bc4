/*
 * A temporary on-screen banner for mock achievement updates. UnlockPopup creates a GameObject with
 * this component, and Init stores the text and schedules KillMe, which destroys the object 2.5
 * seconds later.
 */
using UnityEngine;

public class MockAchievementPopup : MonoBehaviour {
    string _name;
    double _progress;

    public static void UnlockPopup(string name, double progress) {
        GameObject go = new GameObject("Achievement Popup");
        MockAchievementPopup popup = go.AddComponent<MockAchievementPopup>();
        popup.Init(name, progress);
        
    }

    public void Init(string name, double progress) {
        _name = name;
        _progress = progress;

        Invoke("KillMe", 2.5f);
    }

    void KillMe() {
        Destroy(gameObject);
    }

    void OnGUI() {
        int padding = Mathf.RoundToInt(Screen.height * 0.04f);

        // Progress below 100 shows an update message, and 100 or more shows the unlock text.
        // MockGameService clamps progress to 100, so reaching the cap shows "Unlocked".
        string buttonText = _progress < 100 ? string.Format("Updated \"{0}\" with progress {1}", _name, _progress) :  string.Format("Unlocked \"{0}\"", _name);
        // The bar is 7.5% of the screen height tall and inset on each side by a padding of 4% of
        // the height.
        GUI.Button(new Rect(padding, Screen.height - padding - Screen.height * 0.075f, Screen.width - (2 * padding), Screen.height * 0.075f), buttonText);
    }
}
