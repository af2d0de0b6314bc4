/*
 * The build's version, shown in the menu, written on receipts and compared with the version the
 * server config asks for. Declared in the global namespace, so it is the one found before
 * System.Version wherever both are in reach.
 */

public static class Version
{
    #region Statics

    private const string _VERSION = "1.0.0";
    private const string _MODE = "Production";
    private const int _BUILD_NUMBER = 1;

    #endregion

    /// <summary>
    /// What was built: the version (major.minor.build, readable by System.Version), whether it is a
    /// "Production" or a development build, and the build's number.
    /// </summary>
    public class VersionInfo
    {
        public string version;
        public string mode;
        public int buildNumber;
    }

    public static VersionInfo GetVersionInfo()
    {
        return new VersionInfo
        {
            version = _VERSION,
            mode = _MODE,
            buildNumber = _BUILD_NUMBER
        };
    }
}
