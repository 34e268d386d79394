// Stand-in for Unity's UnityEngine.Application: the data folder (setting GAME_DATA_DIR), the platform, URLs (logged) and Quit.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        static string dataSetting, dataPath;

        public static string persistentDataPath
        {
            get
            {
                // The folder comes from GAME_DATA_DIR, else "data" under the working directory,
                // not from Unity's per-platform location.
                string setting = Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? "data";
                if (setting != dataSetting) dataPath = Path.GetFullPath(dataSetting = setting);
                return dataPath;
            }
        }

        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }

        public static void Quit()
        {
            Console.WriteLine("Application.Quit");
            Engine.Quit();
            Engine.QuitRequested = true;
        }
    }
}
