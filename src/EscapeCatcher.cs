/*
 * Creates one persistent object that receives each Escape key release. The escape goes to the
 * popup stack first and reaches the state machine only when no popup handled it.
 */
using UnityEngine;
using UserInterface.System;

public class EscapeCatcher : MonoBehaviour
{
    private static EscapeCatcher _instance;
    public static void Spawn()
    {
        // The static instance stops repeated Spawn calls from creating a second catcher.
        if (_instance != null)
        {
            return;
        }
        GameObject newContainer = new GameObject("EscapeCatcher");
        _instance = newContainer.AddComponent<EscapeCatcher>();
        DontDestroyOnLoad(newContainer);
    }

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            PropogateEscape();
        }
    }

    private void PropogateEscape()
    {
        if (PopupMachine.Escape())
        {
            return;
        }
        StateMachine.Escape();
    }
}
