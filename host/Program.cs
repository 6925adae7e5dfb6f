using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The start: does what the Unity player does for this game. Registers the scenes and the
/// Resources templates, sets persistentDataPath, loads the first scene and runs the frame loop
/// until Application.Quit or the frame limit, then says how the run ended.
/// Usage: Host [--data DIR] [--frames N]
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".tmc-host");
        int maxFrames = 3600;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--data") dataPath = args[i + 1];
            else if (args[i] == "--frames") maxFrames = int.Parse(args[i + 1]);
        }
        EngineHost.PersistentDataPath = dataPath;
        GameScenes.Register();
        Application.LoadLevel(GameScenes.kFirstScene);
        int frames = EngineHost.Run(maxFrames);
        Console.WriteLine(EngineHost.QuitRequested
            ? "Run ended by Application.Quit after " + frames + " frames."
            : "Run ended at the frame limit after " + frames + " frames.");
        return 0;
    }
}
