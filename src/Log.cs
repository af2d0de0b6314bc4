/*
 * Decides whether a message in a given category should be logged by comparing its verbosity with a
 * per-category threshold.
 */
using System.Collections.Generic;

public static class Log
{
    public enum Type
    {
        Server,
        Game,
        Ui,
        Social,
    }

    public enum Verbosity
    {
        Severe,
        Error,
        Warning,
        Info,
        Entry
    }

    private static readonly Dictionary<Type, Verbosity> _logRequirements;

    static Log()
    {
        _logRequirements = new Dictionary<Type, Verbosity>
        {
            { Type.Server, Verbosity.Entry },
            { Type.Social, Verbosity.Warning },
            { Type.Game, Verbosity.Info },
        };
    }

    /// <summary>
    /// Levels rise from Severe to Entry, so a message passes when its level is at or below the
    /// threshold; e.g. Social allows Severe, Error and Warning but not Info, and Ui, having no
    /// entry, never passes.
    /// </summary>
    public static bool Validate(Type type, Verbosity verbosity)
    {
        if (_logRequirements.ContainsKey(type))
        {
            var requirement = _logRequirements[type];

            if (requirement >= verbosity)
            {
                return true;
            }
        }

        return false;
    }
}
