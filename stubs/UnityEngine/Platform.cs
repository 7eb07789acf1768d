// Stand-in for UnityEngine (Unity engine): Application, Debug, Screen, SystemInfo, QualitySettings,
// Time, Input, AndroidJavaClass/AndroidJavaObject (no Java VM: a call only logs). The platform
// values are settable. Not the real engine.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine;

public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32 }

public static class Application
{
    public delegate void LogCallback(string condition, string stackTrace, LogType type);
    public static event LogCallback logMessageReceived;

    public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsEditor;
    public static string dataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "Assets");
    public static string streamingAssetsPath { get; set; } = Path.Combine(dataPath, "StreamingAssets");
    public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "persistent");
    public static string identifier { get; set; } = "com.example.game";
    public static int targetFrameRate { get; set; } = -1;
    public static void Quit() => Player.quitRequested = true;

    internal static void Raise(string condition, string stackTrace, LogType type)
    {
        try
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("logMessageReceived handler failed: " + e);
        }
    }
}

// Log goes to stdout, the others to stderr; each raises Application.logMessageReceived.
public static class Debug
{
    public static void Log(object message) => Emit(message, LogType.Log, "");
    public static void LogWarning(object message) => Emit(message, LogType.Warning, "");
    public static void LogError(object message) => Emit(message, LogType.Error, new System.Diagnostics.StackTrace(1, true).ToString());
    public static void LogException(Exception e) => Emit(e.GetType().Name + ": " + e.Message, LogType.Exception, e.StackTrace ?? "");

    private static void Emit(object message, LogType type, string stackTrace)
    {
        string text = message?.ToString() ?? "Null";
        if (type == LogType.Log) Console.WriteLine(text);
        else Console.Error.WriteLine(type == LogType.Exception ? text + "\n" + stackTrace : type + ": " + text);
        Application.Raise(text, stackTrace, type);
    }
}

public static class Screen
{
    public static int width { get; set; } = 720;
    public static int height { get; set; } = 1280;
    public static void SetResolution(int width, int height, bool fullscreen) => (Screen.width, Screen.height) = (width, height);
}

public static class SystemInfo
{
    public static int processorFrequency { get; set; } = 2400;
    public static string processorType { get; set; } = "Generic CPU";
    public static string deviceModel { get; set; } = "PC";
    public static int systemMemorySize { get; set; } = 8192;
    public static int graphicsMemorySize { get; set; } = 2048;
    public static string deviceUniqueIdentifier { get; set; } = "standin-" + Environment.MachineName;
}

// Six levels, 0 to 5.
public static class QualitySettings
{
    private static int level = 2;
    public static int GetQualityLevel() => level;
    public static void SetQualityLevel(int index) => level = Mathf.Clamp(index, 0, 5);
}

// Values move only through Player.Frame.
public static class Time
{
    public static float deltaTime { get; private set; }
    public static float time { get; private set; }
    public static float realtimeSinceStartup { get; private set; }
    public static int frameCount { get; private set; }

    internal static void Advance(float dt)
    {
        deltaTime = dt;
        time += dt;
        // Here real time moves by the same step as game time, once per frame. In Unity,
        // realtimeSinceStartup reads the clock, so it also changes between calls within one frame.
        realtimeSinceStartup += dt;
        frameCount++;
    }

    internal static void Reset() => (deltaTime, time, realtimeSinceStartup, frameCount) = (0, 0, 0, 0);
}

public static class Input
{
    private static HashSet<KeyCode> pending = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
    public static Vector3 mousePosition { get; set; }
    public static bool GetKeyDown(KeyCode key) => down.Contains(key);

    // Stand-in only: the key reads as down in the next frame's GetKeyDown.
    public static void SetKeyDown(KeyCode key) => pending.Add(key);
    internal static void NextFrame() => (down, pending) = (pending, new HashSet<KeyCode>());
}

public class AndroidJavaObject
{
    private readonly string className;
    /// <summary>
    /// The constructor arguments are dropped here. Unity passes them on to the Java constructor.
    /// </summary>
    public AndroidJavaObject(string className, params object[] args) => this.className = className;

    public void Call(string methodName, params object[] args) =>
        Debug.Log("AndroidJavaObject.Call " + methodName + (args != null && args.Length > 0 ? " " + string.Join(" ", args) : ""));

    // UnityPlayer.currentActivity is an object whose calls only log.
    public T GetStatic<T>(string fieldName) => className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" && typeof(T) == typeof(AndroidJavaObject)
        ? (T)(object)new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity") : default;
}

public class AndroidJavaClass : AndroidJavaObject
{
    public AndroidJavaClass(string className) : base(className) { }
}
