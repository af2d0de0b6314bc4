/*
 * Shows the build version through a localized format string. The version is a mode letter (P for
 * Production, D otherwise), then the version, "b" and the build number.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersionDisplay : MonoBehaviour
{
    [SerializeField]
    private Text _displayText;
    [SerializeField]
    private string _localizedTag;

    private void Start()
    {
        if (_displayText == null || _localizedTag == null)
            return;

        string modeMarker = Version.GetVersionInfo().mode == "Production" ? "P" : "D";
        // For example, a production build with version 1.2 and build number 34 gives P1.2b34.
        string completeVersion = modeMarker + Version.GetVersionInfo().version + "b" + Version.GetVersionInfo().buildNumber;
        _displayText.text = string.Format(I2.Loc.ScriptLocalization.Get(_localizedTag), completeVersion);
    }

    public void Reset()
    {
        Start();
    }
}
