using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Game.Tests
{
    /// <summary>Runs the host as the player would: its own process, a data folder of the test's, commands on stdin.</summary>
    public sealed class GameHost : IDisposable
    {
        public readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

        /// <summary>Settings for the host process (GAME_SERVER_URL, GAME_PLAYER_NAME ...); null leaves one unset.</summary>
        public readonly Dictionary<string, string> Settings = new Dictionary<string, string>();

        public string SavePath { get { return Path.Combine(DataDir, "data/data/com.valdalix.cuddlydragons/files/SaveGame.dat"); } }

        /// <summary>Starts the game, types the commands, and returns all it printed.</summary>
        public string Run(params string[] commands)
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            start.Environment["GAME_DATA_DIR"] = DataDir;
            foreach (var setting in Settings)
                if (setting.Value == null) start.Environment.Remove(setting.Key);
                else start.Environment[setting.Key] = setting.Value;
            using (var process = Process.Start(start))
            {
                var error = process.StandardError.ReadToEndAsync();
                foreach (var command in commands) process.StandardInput.WriteLine(command);
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(120000), "the host did not end");
                return output + error.Result;
            }
        }

        public void Dispose()
        {
            if (Directory.Exists(DataDir)) Directory.Delete(DataDir, true);
        }
    }
}
