/*
 * UI state on the Menu scene that starts the intro music, serves announcements and shows the
 * offline notice when offline mode is forced. The constructor that takes a popup clears all popups
 * and spawns that one at once, before the state begins. Escape opens the exit confirmation popup.
 */
using ParseModule;
using UserInterface.System;

public class SplashState : UiState
{
	public SplashState(){}

	public SplashState(Popup popupToLoad)
	{
		PopupMachine.ClearAll();
		PopupMachine.Spawn(popupToLoad, false);
	}

	public override string SceneToLoad
	{
		get
		{
			return "Menu";
		}
	}

	protected override string UiToLoad
	{
		get
		{
			return "SplashUi";
		}
	}

	protected override string[] GetPreloadResources()
	{
		return new string[] { "GenericTextPopup" };
	}

	protected override string[] GetAsyncPreloadResources()
	{
		return new string[]
		{
			"MenuPopup",
			"FacebookConnectPopup",
			"FacebookFailurePopup",
			"FacebookSuccessPopup",
			"ConflictPopup"
		};
	}

	public override void BeginState()
	{
		base.BeginState();
		AudioPool.Instance.PlayeNewMusic(AudioPool.Instance.Clips.introMusic, null, 0.7f, 0f);
		AnnouncementDownloader.Serve();

		if (Reachability.ForcedOfflineMode)
		{
			Reachability.ShowOfflinePopup();
		}
	}

	public override void Escape()
	{
		base.Escape();
		PopupMachine.Spawn(new AppExitConfirmationPopup(), false);
	}
}
