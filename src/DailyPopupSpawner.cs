/*
 * When a logged-in player reaches the map state straight from the splash, requests the daily popup
 * and shows it if no other popup is open.
 */
using SocialModule;
using UserInterface;
using UserInterface.System;
using UnityEngine;

public class DailyPopupSpawner : MonoBehaviour {
	// Use this for initialization
	void Start () {
        var service = SocialNetwork.Service;
        if (!service.IsLoggedIn)
            return;

        MapState state = UserInterface.System.StateMachine.State as MapState;
        if (state == null || !state.LoadedFromSplash)
            return;

        DailyPopupVendor.GetDailyPopup((popup, onShown) => {
            if (popup != null && !PopupMachine.IsPopupActive) {
                PopupMachine.Spawn(popup, false);
                // onShown runs only when the popup was actually spawned.
                if (onShown != null)
                    onShown();
            }
        });
    }
}
