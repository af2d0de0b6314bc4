/*
 * Tutorial popup that, once ended, turns on the hint tutorial if the current state is a GameState.
 */
using UserInterface.System;

public class TutorialHintPopup : Popup
{
	protected override string UiToLoad
	{
		get
		{
			return "TutorialHintPopup";
		}
	}

	public override void End()
	{
		base.End();
		GameState gameState = StateMachine.State as GameState;
		if (gameState != null)
		{
			gameState.EnableHintTutorial();
		}
	}
}
