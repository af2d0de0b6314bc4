/*
 * A fixed set of mock achievements shared by MockGameService, which indexes them by id, and by the
 * mock achievements window. Because both use the same objects, progress set through the service
 * appears in the window.
 */
using UnityEngine;
using System.Collections.Generic;

public class MockAchievementList : MonoBehaviour {

    public static List<MockAchievement> achievements = new List<MockAchievement>()
    {
        new MockAchievement("adventurer", "Adventurer"),
        new MockAchievement("collector", "Collector"),
        new MockAchievement("explorer", "Explorer"),
        new MockAchievement("bully", "Bully"),
        new MockAchievement("quickThinking", "Quick Thinking")
    };
}
