/*
 * Popup descriptor that loads the RateAppPopup UI.
 */
using UnityEngine;

public class RateAppPopup : UserInterface.System.Popup {
	
	protected override string UiToLoad {
		get { return "RateAppPopup"; }
	}
}
