/*
 * An in-memory IAchievement used by the mock game service. It starts at 0 percent, not completed
 * and not hidden, and carries a display name beside its id. ReportProgress only logs an error, so
 * progress changes by setting percentCompleted directly.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class MockAchievement : IAchievement {
    public string name;

	public MockAchievement (string id, string name) {
        this.id = id;
        this.percentCompleted = 0.0;
        this.completed = false;
        this.hidden = false;
        this.name = name;
	}

    public void ReportProgress(System.Action<bool> callback) {
        Debug.LogError("Ohhh no you didn't");
    }

    public string id { get; set; }

    public double percentCompleted { get; set; }

    public bool completed { get; private set; }

    public bool hidden { get; private set; }

    public DateTime lastReportedDate { get; private set; }
}
