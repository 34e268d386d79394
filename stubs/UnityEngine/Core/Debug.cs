// Stand-in for Unity's UnityEngine.Debug: the game's log lines go to standard output.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        static readonly HashSet<string> shownExceptions = new HashSet<string>();

        /// <summary>Prints an exception once, as the console's collapse does for its repeats every frame.</summary>
        public static void LogException(Exception exception)
        {
            if (!shownExceptions.Add(exception.GetType().Name + exception.Message + exception.TargetSite)) return;
            var trace = (exception.StackTrace ?? "").Split('\n');
            Console.WriteLine("Exception: " + exception.GetType().Name + ": " + exception.Message + " " + trace[0].Trim());
        }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }
}
