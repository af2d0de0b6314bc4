/*
 * A button component whose action and data-assignment methods have empty bodies, so calling them
 * has no effect.
 */
using System;
using UnityEngine;
using ParseModule;

public class MessageButton : MonoBehaviour {

    public void Action() {
    }

    public void AssignData( MessageLogic logic, LinkedMessage linkedMessage ) {
    }
}
