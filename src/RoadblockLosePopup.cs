/*
 * Popup descriptor that loads the RoadblockLosePopup UI and carries the lost level's LevelData to
 * its control.
 */
using UserInterface.System;

public class RoadblockLosePopup : Popup
{
	protected override string UiToLoad
	{
		get
		{
			return "RoadblockLosePopup";
		}
	}

	public RoadblockLosePopup(LevelData levelData)
	{
		this.Data = levelData;
	}

	public LevelData Data { get; private set; }
}
