/*
 * A popup for an outdated app version. VersionCheck spawns it when the config controller's update
 * check passes, and returns whether it did.
 */
using UserInterface.System;

public class OldVersionPopup : Popup
{
    protected override string UiToLoad
    {
        get { return "OldVersionPopup"; }
    }

    public static bool VersionCheck()
    {
        if (!ParseModule.ConfigController.VersionUpdateCheck())
        {
            return false;
        }

        PopupMachine.Spawn(new OldVersionPopup(), true);
        return true;
    }
}
