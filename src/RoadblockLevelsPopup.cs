/*
 * Popup descriptor for the roadblock levels screen. Begin passes the stored level data to its
 * control when a control is found.
 */
using UnityEngine;

public class RoadblockLevelsPopup : UserInterface.System.Popup {
	private readonly LevelData _data;

	public RoadblockLevelsPopup(LevelData data) {
		_data = data;
	}

	protected override string UiToLoad {
		get { return "RoadblockLevelsPopup"; }
	}

	/// <summary>
	/// With three levels per roadblock, a stored level of 5 clamps to 2.
	/// </summary>
	public int GetInnerProgress() {
		int roadblockProgress = StorageMediator.Progress.level;
		return Mathf.Clamp(roadblockProgress, 0, StorageMediator.LevelsPerRoadblock-1);
	}

	public override void Begin() {
		base.Begin();

		RoadblockLevelsPopupControl control = GetControl<RoadblockLevelsPopupControl>();

		if (control == null) {
			return;
		}

		control.SetData(_data);
	}
}
