// Stand-in for the Unity engine: Debug logging, written to the console.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogError(object message) => Error(message?.ToString());
        public static void LogError(object message, Object context) => Error(message?.ToString());
        public static void LogException(Exception exception) => Error(exception?.ToString());
        /// <summary>
        /// Draws nothing here, while Unity draws the ray in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }

        static void Write(string prefix, object message)
        {
            if (EngineLoop.ShowLogs) Console.WriteLine(prefix + (message ?? "Null"));
        }

        static void Error(string text)
        {
            text ??= "Null";
            lock (EngineLoop.LoggedErrors) EngineLoop.LoggedErrors.Add(text);
            if (EngineLoop.ShowLogs) Console.Error.WriteLine("Error: " + text);
        }
    }
}
