/*
 * Holds global static settings: fixed values, folder paths built from Unity's application paths,
 * and a runtime name taken from the current platform.
 */
using UnityEngine;

public class Config
{
    public static string platform
    {
        get
        {
            return "Android";
        }
    }

    public static string runtime
    {
        get
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                return "Android";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return "IOS";
            }
            else
            {
                // Every platform except Android and iPhone reports Windows, which GameData.debug
                // treats as debug mode.
                return "Windows";
            }
        }
    }
    public static int fps = 60;
    public static string luaPath = Application.dataPath + "/../../Resource/Lua";
    /// <summary>
    /// The resource folder uses the fixed platform value, not runtime.
    /// </summary>
    public static string resourcePath = Application.dataPath + "/../../Resource/" + platform;
    public static string streamingPath = Application.streamingAssetsPath;
    public static string persistentPath = Application.persistentDataPath;
    public static bool useProfiler = false;
    public static bool useTracer = false;
}
