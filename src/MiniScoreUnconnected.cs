/*
 * Closes every open popup found in the scene, then opens a connect popup with no callback.
 */
using ParseModule;
using SocialModule;
using UnityEngine;
using UnityEngine.UI;
using UserInterface;
using UserInterface.System;
using I2.Loc;

public class MiniScoreUnconnected : MonoBehaviour
{
    public void Connect()
    {
        var popups = GameObject.FindObjectsOfType<PopupControl>();
        foreach(var p in popups)
        {
            p.Close();
        }

        PopupMachine.Spawn(new FacebookConnectPopup(null));
    }

}
