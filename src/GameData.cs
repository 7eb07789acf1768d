/*
 * Keeps static state shared by the whole program: the root object, the runtime screen size and the
 * four managers. init sets all of them, and until it runs they are null or zero. debug and
 * extracted are derived from Config and the persistent data folder.
 */
using System;
using System.IO;
using UnityEngine;

public class GameData
{
    public static bool initialized = false;
    public static Root root;
    public static float screenRuntimeWidth = 0.0f;
    public static float screenRuntimeHeight = 0.0f;

    public static NetworkManager networkManager;
    public static ResourceManager resourceManager;
    public static LuaManager luaManager;
    public static sdk.SDKManager sdkManager;

    public static bool debug
    {
        get
        {
            return Config.runtime == "Windows";
        }
    }

    public static bool extracted
    {
        get
        {
            // In debug this is true; otherwise it depends only on whether files.txt exists in the
            // persistent data path.
            return debug || File.Exists(Config.persistentPath + "/files.txt");
        }
    }

    public static string deviceType
    {
        get
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                return "android";
            }
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // The lower-cased, trimmed model name is classified by its first three characters,
                // so "iPhone10,3" yields iphone and a name starting "iPad" yields ipad.
                var model = UnityEngine.SystemInfo.deviceModel.ToLower().Trim();
                if (model.Substring(0, 3) == "iph")
                {
                    return "iphone";
                }
                else if (model.Substring(0, 3) == "ipa")
                {
                    return "ipad";
                }
                else
                {
                    return "unknown_ios_type";
                }
            }
            return "pc";
        }
    }

    public static void init(Root _root, float _screenRuntimeWidth, float _screenRuntimeHeight)
    {
        initialized = true;
        root = _root;
        screenRuntimeWidth = _screenRuntimeWidth;
        screenRuntimeHeight = _screenRuntimeHeight;
        networkManager = new NetworkManager();
        resourceManager = new ResourceManager();
        // LuaManager is only constructed here; init calls neither its reload nor its start.
        luaManager = new LuaManager();
        sdkManager = new sdk.SDKManager();
    }
}
