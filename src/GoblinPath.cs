/*
 * Publishes this object's spline as the goblin's run path only for the map after the player's
 * progress map.
 */
using UserInterface.System;
using UnityEngine;

public class GoblinPath : MonoBehaviour {
    public static BezierSpline path;

    public void Init(int map) {
        if (StateMachine.State == null)
            return;
        if (map == StorageMediator.Progress.map + 1) {
            path = GetComponent<BezierSpline>();
        }
    }
}
