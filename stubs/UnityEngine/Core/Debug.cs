// Stand-in for Unity's UnityEngine.Debug: the game's log lines go to standard output.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        static readonly HashSet<string> shownExceptions = new HashSet<string>();

        /// <summary>Prints an exception once, as the console's collapse does for its repeats every frame.</summary>
        public static void LogException(Exception exception)
        {
            if (!shownExceptions.Add(exception.GetType().Name + exception.Message + exception.TargetSite)) return;
            var trace = (exception.StackTrace ?? "").Split('\n');
            Console.WriteLine("Exception: " + exception.GetType().Name + ": " + exception.Message + " " + trace[0].Trim());
        }
    }
}
