/*
 * Starts the chosen level on the stored data's map and then closes; SetData must run before
 * LoadLevel.
 */
using UserInterface.System;

public class CompletedRoadblockPopupControl : AnimatedPopupControl
{
    private LevelData _data;

    public void LoadLevel(int level)
    {
        StateMachine.LoadNewState(new GameState(new LevelData(_data.map, -1, level)));

        Close();
    }

    public void SetData(LevelData data)
    {
        _data = data;
    }
}
