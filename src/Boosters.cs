/*
 * Routes buying and consuming through any IBooster. After either one it reads the local user's
 * reveal and hint counts and broadcasts them in that order to BoosterUpdateEvent listeners.
 */
using UnityEngine;
using ParseModule;

public static class Boosters {
    public delegate void BoosterUpdate(int reveals, int hints);
    public static event BoosterUpdate BoosterUpdateEvent;

	public static bool BuyBooster(IBooster booster, int quantity) {
		// BuyBooster returns true whatever Buy did.
		booster.Buy(quantity);
		UpdateText();
		return true;
	}

	public static void ConsumeBooster (IBooster booster) {
		booster.Consume();
		UpdateText();
	}

	private static void UpdateText() {
        if (BoosterUpdateEvent != null) {
            BoosterUpdateEvent(
                UserController.LocalUser.GameState.RevealLocationBooster,
                UserController.LocalUser.GameState.Hints
            );
        }
    }
    
}
