/*
 * Drives startup and the per-frame loop. Start sets the connection limit, frame rate and quality
 * level, then runs two coroutines that coordinate through the splashed and loaded flags.
 * setupResolution sets the screen size and waits for splashed before calling GameData.init,
 * copying script files and reloading the resource and Lua managers, which sets loaded. showSplash
 * fades the splash, sets splashed, then waits for loaded before starting Lua. Update pumps the
 * managers once GameData reports initialized and refreshes the profiler text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Profiling;
using System.Net;

public class Root : MonoBehaviour
{
    private GameObject bgSplash;
    private CanvasGroup cgSplash;
    private GameObject nodeInitializing;
    /// <summary>
    /// Set by showSplash; setupResolution waits on it before initialising game data.
    /// </summary>
    private bool splashed = false;
    /// <summary>
    /// Set after both managers reload; showSplash waits on it before starting Lua.
    /// </summary>
    private bool loaded = false;

    private Text txtProfiler;
    private float fpsTime;
    private float profilerTime;
    private RectTransform rtRoot; 
    private GameObject mouseEffectPrefab;

    private void Awake()
    {
        bgSplash = transform.Find("ui/imgSplashBg").gameObject;
        cgSplash = transform.Find("ui/imgSplashBg/imgSplash").GetComponent<CanvasGroup>();
        nodeInitializing = transform.Find("ui/imgSplashBg/nodeInitializing").gameObject;
        // Starts transparent so that showSplash can fade it in.
        cgSplash.alpha = 0;

        txtProfiler = GameObject.Find("root/ui/txtProfiler").GetComponent<Text>();
        txtProfiler.gameObject.SetActive(Config.useProfiler);
        rtRoot = GameObject.Find("root/ui").GetComponent<RectTransform>();

        mouseEffectPrefab = Resources.Load<GameObject>("pingmudianji_fx");
    }

    private void Start()
    {
        // Lets System.Net open up to 100 concurrent connections to one host.
        ServicePointManager.DefaultConnectionLimit = 100;
        Application.targetFrameRate = Config.fps;

        Logger.load();
        Tracer.load();
        setupQuality();

        // The callback receives the UI canvas size, measured after the resolution change.
        StartCoroutine(setupResolution((screenRuntimeWidth, screenRuntimeHeight) =>
        {
            GameData.init(this, screenRuntimeWidth, screenRuntimeHeight);
            Logger.log(String.Format("start info : {0}, {1}, {2}, ui={3}x{4}, screen={5}x{6}", Config.runtime, GameData.debug ? "debug" : "released", GameData.extracted ? "extracted" : "unextracted", GameData.screenRuntimeWidth, GameData.screenRuntimeHeight, Screen.width, Screen.height));

            setupScripts(() =>
            {
                // Runs after setupScripts, so in non-debug builds the dependency table has already
                // been copied to the persistent path.
                GameData.resourceManager.reload();
                GameData.luaManager.reload();
                loaded = true;
            });
        }));

        StartCoroutine(showSplash());
    }

    void OnDestroy()
    {
        Logger.save();
        Tracer.save();
    }

    void Update()
    {
        float t = Time.realtimeSinceStartup;
        // For example, a frame 0.02 s after the last one reads as 50 FPS.
        float fps = 1 / (t - fpsTime);
        fpsTime = t;

        // Managers are pumped only once GameData.init has run; this is what completes asynchronous
        // resource loads.
        if (GameData.initialized)
        {
            GameData.networkManager.update();
            GameData.resourceManager.update();
            GameData.luaManager.update();
        }

        if (Config.useProfiler && t >= profilerTime)
        {
            // Text is refreshed once a second, and moving it to the last sibling draws it above
            // the other UI. Byte counts are divided by 1048576 to give MB.
            profilerTime = t + 1;
            txtProfiler.transform.SetAsLastSibling();
            string info = String.Format("ui={0}x{1}, screen={2}x{3}", GameData.screenRuntimeWidth, GameData.screenRuntimeHeight, Screen.width, Screen.height);
            txtProfiler.text = "\nFPS: " + (int)fps + "\n"
                + "显存: " + (Profiler.GetAllocatedMemoryForGraphicsDriver() / 1048576.0F).ToString("f2") + "MB\n"
                + "内存: " + (Profiler.GetTotalAllocatedMemoryLong() / 1048576.0F).ToString("f2") + "MB\n"
                + "性能: " + (SystemInfo.processorFrequency / 1024f).ToString("f2") + "GHz, level " + QualitySettings.GetQualityLevel() + "\n"
                + "设备: " + info;
        }
    }

    /// <summary>
    /// Outside iOS, the level follows CPU frequency in MHz against thresholds scaled by 1.024. For
    /// example, 2000 MHz is above 1536 and at most 2252.8, so it gets level 2. Memory and graphics
    /// memory are only logged.
    /// </summary>
    private void setupQuality()
    {
        float cpuFrequency = SystemInfo.processorFrequency;
        float memorySize = SystemInfo.systemMemorySize;
        float gpuSize = SystemInfo.graphicsMemorySize;
        int level = QualitySettings.GetQualityLevel();

        if (Config.platform != "IOS")
        {
            if (cpuFrequency <= 1200 * 1.024f)
                level = 0;
            else if (cpuFrequency <= 1500 * 1.024f)
                level = 1;
            else if (cpuFrequency <= 2200 * 1.024f)
                level = 2;
            else if (cpuFrequency <= 2500 * 1.024f)
                level = 3;
            else if (cpuFrequency <= 3000 * 1.024f)
                level = 4;
            else
                level = 5;
        }
        else
        {
            string deviceModel = SystemInfo.deviceModel;
            // On iOS, a device model containing "5," or "6," gets level 0 and any other gets level
            // 2.
            if (deviceModel.IndexOf("5,") >= 0 || deviceModel.IndexOf("6,") >= 0)
            {
                level = 0;
            }
            else
            {
                level = 2;
            }
        }

        QualitySettings.SetQualityLevel(level);
        Logger.log(String.Format("cpu={0},{1}G mem={2}G gpu={3}G quality={4}", SystemInfo.processorType, (cpuFrequency / 1024f).ToString("f2"), (memorySize / 1024f).ToString("f2"), (gpuSize / 1024f).ToString("f2"), level));
    }

    private void setupScripts(Action callback)
    {
        // Files already extracted need no copy, so the callback runs at once.
        if (GameData.extracted)
        {
            callback();
            return;
        }

        string[] outNames = new string[] { "_scripts", "_dependencies" };
        // Copies both files from the streaming path to the persistent path and calls callback when
        // the copy is done; an error is logged and then thrown.
        WebFile.copyFiles(this, Config.streamingPath + "/", Config.persistentPath + "/", outNames, () =>
        {
        }, callback, err =>
        {
            Logger.logError("error in setup : " + err);
            throw new Exception(err);
        });
    }

    private IEnumerator setupResolution(Action<float, float> callback)
    {
        yield return new WaitForEndOfFrame();
        // The ratio is short side over long side, so it does not depend on orientation.
        float width = Mathf.Min(Screen.width, Screen.height);
        float height = Mathf.Max(Screen.width, Screen.height);
        float screenRatio = width / height;

        float baseRatio = 9.0f / 16;
         
        // For example, a 3:4 screen has ratio 0.75, above 0.5625, so it is wider and at level 2
        // becomes 720 by 960. A ratio of 0.4615 is narrower and at level 2 becomes 590 by 1280.
        bool wider = screenRatio > baseRatio;
        int settingLevel = QualitySettings.GetQualityLevel();
        if (wider)
        {
            if (settingLevel == 0)
            {
                Screen.SetResolution(360, (int)(360 / screenRatio), true);
            }
            else if (settingLevel == 1)
            {
                Screen.SetResolution(540, (int)(540 / screenRatio), true);
            }
            else
            {
                Screen.SetResolution(720, (int)(720 / screenRatio), true);
            }
        }
        else
        {
            if (settingLevel == 0)
            {
                Screen.SetResolution((int)(screenRatio * 640), 640, true);
            }
            else if (settingLevel == 1)
            {
                Screen.SetResolution((int)(screenRatio * 960), 960, true);
            }
            else
            {
                Screen.SetResolution((int)(screenRatio * 1280), 1280, true);
            }
        }

        GameObject nodeUI = transform.Find("ui").gameObject;
        RectTransform rtUI = nodeUI.GetComponent<RectTransform>();
        CanvasScaler canvasScale = nodeUI.GetComponent<CanvasScaler>();
        // The canvas matches height on wider screens and width on narrower ones, so the scale
        // follows the tighter side.
        canvasScale.matchWidthOrHeight = wider ? 1 : 0;
        // Waiting one more frame lets the canvas apply the new size before sizeDelta is read.
        yield return new WaitForEndOfFrame();

        while (!splashed)
        {
            yield return null;
        }

        // The canvas size is rounded to whole units before it reaches GameData.
        callback((float)Math.Round(rtUI.sizeDelta.x), (float)Math.Round(rtUI.sizeDelta.y));
    }

    private IEnumerator showSplash()
    {
        // Debug builds skip the fade and only wait for loading to finish.
        if (GameData.debug)
        {
            splashed = true;
            cgSplash.gameObject.SetActive(false);

            while (!loaded)
            {
                yield return null;
            }

            GameData.luaManager.start();
        }
        else
        {
            float dShow = 1.5f;
            float dHide = 1f;

            float tShow = Time.realtimeSinceStartup + dShow;
            while (Time.realtimeSinceStartup < tShow)
            {
                // Alpha follows the elapsed fraction: 0.75 s into the 1.5 s fade-in it is 0.5.
                cgSplash.alpha = Mathf.Lerp(0, 1, 1 - (tShow - Time.realtimeSinceStartup) / dShow);
                yield return null;
            }

            float tHide = Time.realtimeSinceStartup + dHide;
            while (Time.realtimeSinceStartup < tHide)
            {
                cgSplash.alpha = Mathf.Lerp(1, 0, 1 - (tHide - Time.realtimeSinceStartup) / dHide);
                yield return null;
            }

            splashed = true;
            cgSplash.alpha = 0;

            // Shows the initializing node while loading continues after the fade.
            nodeInitializing.SetActive(true);
            while (!loaded)
            {
                yield return null;
            }

            GameData.luaManager.start();
            nodeInitializing.SetActive(false);
        }
    }
}
