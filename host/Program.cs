// The start: plays the part of the Unity player and its scene. It makes the data folder, builds the scene with the
// game's own components, runs the engine stand-in's frames and turns typed commands into taps, clicks and calls.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public const string SaveFolder = "data/data/com.valdalix.cuddlydragons/files";

    public static int Main(string[] args)
    {
        string data = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? "data");
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", data);
        Directory.CreateDirectory(Path.Combine(data, SaveFolder));
        Directory.SetCurrentDirectory(data);
        TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;

        Scene.Build();
        Engine.Run(0.5f);
        Console.WriteLine("ready");
        string line;
        while ((line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line == "" || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            if (!Commands.Run(line) || Engine.QuitRequested) return 0;
        }
        Engine.Quit();
        return 0;
    }
}
