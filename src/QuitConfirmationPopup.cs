/*
 * Popup descriptor for the quit or retry confirmation. It carries the level data and retry flag
 * that the control reads, and passes ForceClose on to that control.
 */
using UnityEngine;

public class QuitConfirmationPopup : UserInterface.System.Popup {
	
	public QuitConfirmationPopup(LevelData levelData, bool retry = false) {
		IsRetry = retry;
		Data = levelData;
	}

	protected override string UiToLoad {
		get { return "QuitConfirmationPopup"; }
	}
	
	public bool IsRetry {
		get;
		private set;	
	}
	
	public LevelData Data {
		get;
		private set;	
	}
	
	public void ForceClose() {
		GetControl<QuitConfirmationPopupControl>().ForceClose();
	}
}
