// The host example: it plays the engine's part and no more. It sets the stand-in's paths, creates
// one GameObject with GameLauncher and runs frames until HelloworldWindow is open (or time is up).
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main()
    {
        string root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "src", "Game.csproj"))) root = Path.GetDirectoryName(root);
        Application.dataPath = Path.Combine(root, "src");
        Application.streamingAssetsPath = Path.Combine(root, "src", "StreamingAssets");
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "easy-framework-example-" + Guid.NewGuid().ToString("N"));

        new GameObject("GameLauncher").AddComponent<GameLauncher>();
        bool open = UnityHost.RunUntilReal(() => WindowManager.HasInstance() && WindowManager.Instance.IsOpenWindow(WindowName.HelloworldWindow), 30);
        Console.WriteLine(open ? "Started: HelloworldWindow is open." : "HelloworldWindow did not open.");
        UnityHost.Reset();
        Directory.Delete(Application.persistentDataPath, true);
        return open ? 0 : 1;
    }
}
