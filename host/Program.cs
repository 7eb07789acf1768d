// The Unity player's part, and no more: it sets the paths and the platform, builds the scene
// objects that Root looks up, adds Root and runs frames until Application.Quit or Ctrl+C.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        GameObject root = start(args);
        bool stopping = false;
        Console.CancelKeyPress += (sender, e) =>
        {
            e.Cancel = true;
            stopping = true;
        };

        Stopwatch clock = Stopwatch.StartNew();
        double last = 0;
        while (!stopping && !Player.quitRequested)
        {
            double now = clock.Elapsed.TotalSeconds;
            Player.Frame((float)(now - last));
            last = now;
            double frame = 1.0 / Math.Max(1, Application.targetFrameRate);
            double rest = frame - (clock.Elapsed.TotalSeconds - now);
            if (rest > 0)
            {
                Thread.Sleep(TimeSpan.FromSeconds(rest));
            }
        }

        // Destroying root runs Root.OnDestroy, which saves the logs.
        UnityEngine.Object.DestroyImmediate(root);
        return 0;
    }

    /// <summary>
    /// No arguments: the editor start, on the repo's Resource folder. "Android DIR [PERSISTENT]":
    /// the device start on the packed build in DIR, with the persistent path PERSISTENT (by default
    /// DIR/persistent).
    /// </summary>
    public static GameObject start(string[] args)
    {
        string repo = findRepo();
        bool device = args.Length >= 2 && args[0] == "Android";
        Application.platform = device ? RuntimePlatform.Android : RuntimePlatform.WindowsEditor;
        Config.luaPath = Path.Combine(repo, "Resource", "Lua");
        Config.resourcePath = Path.Combine(repo, "Resource", Config.platform);
        Config.streamingPath = device ? Path.GetFullPath(args[1]) : Path.Combine(Config.resourcePath, "StreamingAssets");
        Config.persistentPath = args.Length >= 3 ? Path.GetFullPath(args[2]) : device ? Path.Combine(Config.streamingPath, "persistent") : Path.Combine(Path.GetTempPath(), "persistent");
        Directory.CreateDirectory(Config.persistentPath);

        GameObject root = new GameObject("root");
        GameObject ui = child(root, "ui");
        ui.AddComponent<CanvasScaler>();
        GameObject bg = child(ui, "imgSplashBg");
        child(bg, "imgSplash").AddComponent<CanvasGroup>();
        child(bg, "nodeInitializing").SetActive(false);
        child(ui, "txtProfiler").AddComponent<Text>();
        root.AddComponent<Root>();
        return root;
    }

    private static GameObject child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<RectTransform>();
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    private static string findRepo()
    {
        foreach (string from in new string[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
        {
            for (DirectoryInfo dir = new DirectoryInfo(from); dir != null; dir = dir.Parent)
            {
                if (Directory.Exists(Path.Combine(dir.FullName, "Resource", "Lua")))
                {
                    return dir.FullName;
                }
            }
        }
        throw new DirectoryNotFoundException("no Resource/Lua folder above " + Directory.GetCurrentDirectory());
    }
}
