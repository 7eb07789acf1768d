/*
 * Checks the start-up path through Program.start: the editor start on loose Lua files and the
 * device start on a packed build. It also covers the log and trace files, the quality and
 * resolution picks, the profiler text, WorkQueue and WebFile.loadHttpText. Tests go through
 * TestGame, which resets the player and feeds it fixed-length frames. For the device start it also
 * resets the platform afterwards. Device-side files are read back from the persistent folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    private static readonly string persistent = TestGame.persistent;

    private static string logs()
    {
        // The log is opened with FileShare.ReadWrite because the game may still hold it open for
        // writing.
        using (var fs = new FileStream(persistent + "/_logs.txt", FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        {
            return new StreamReader(fs).ReadToEnd();
        }
    }

    [Fact]
    public void EditorStartRunsLuaMainStartAndUpdate()
    {
        var lua = TestGame.startLua("started = false\nticks = 0\nfunction start() started = true end\nfunction update() ticks = ticks + 1 end");
        TestGame.frames(3);
        Assert.Equal(true, lua.DoString("return started")[0]);
        // Three frames give at least three update calls; more may come from the frames startLua
        // already ran.
        Assert.True((double)lua.DoString("return ticks")[0] >= 3);
    }

    [Fact]
    public void DeviceStartFadesSplashCopiesScriptsAndStartsPackedLua()
    {
        string dir = TestGame.packedBuild("luaMain.lua", "function start() started = true end");
        TestGame.device(dir, root =>
        {
            var cg = GameObject.Find("root/ui/imgSplashBg/imgSplash").GetComponent<CanvasGroup>();
            var node = GameObject.Find("root").transform.Find("ui/imgSplashBg/nodeInitializing").gameObject;
            // With 0.025 s frames, the three waits put the clock at 0.75 s, 2.0 s and 2.55 s. The
            // splash alpha sits near half at the first two points, and the initializing node is
            // still shown at the last.
            TestGame.frames(30, 0.025f);
            Assert.InRange(cg.alpha, 0.4f, 0.6f);
            TestGame.frames(50, 0.025f);
            Assert.InRange(cg.alpha, 0.4f, 0.6f);
            TestGame.frames(22, 0.025f);
            Assert.True(node.activeSelf);
            // The node is waited on in real time because the copies run on other threads. Once it
            // hides, the alpha must be 0 and luaMain's start must have run.
            Assert.True(TestGame.framesUntil(() => !node.activeSelf, 0.05f));
            Assert.Equal(0, cg.alpha);
            Assert.Equal(true, GameData.root.GetComponent<LuaInterface.LuaLooper>().luaState.DoString("return started")[0]);
            Assert.True(File.Exists(persistent + "/_scripts") && File.Exists(persistent + "/_dependencies"));
            // Both lines are read back from _logs.txt in the persistent folder.
            Assert.Contains("start info : Android, released, unextracted", logs());
            Assert.Contains("] lua start", logs());
        });
    }

    [Fact]
    public void FailedCopyIsLoggedAndThrown()
    {
        // The build folder has an empty _dependencies and no _scripts, so copying _scripts fails.
        string dir = TestGame.folder("_dependencies", "");
        var thrown = new List<string>();
        // Only Exception-type log entries are collected, and the device run waits until the first
        // one arrives.
        Application.LogCallback onLog = (msg, stack, type) =>
        {
            if (type == LogType.Exception)
            {
                thrown.Add(msg);
            }
        };
        Application.logMessageReceived += onLog;
        TestGame.device(dir, root => Assert.True(TestGame.framesUntil(() => thrown.Count > 0, 0.05f)));
        Application.logMessageReceived -= onLog;
        Assert.Contains("_scripts", thrown[0]);
        // The setup error is written behind a bracketed stamp of a 10-character date and hh:mm:ss.
        // The next line checks that the stamp uses the local hour.
        Assert.Matches(@"\[[-0-9]{10} (\d\d):\d\d:\d\d\] error in setup : .*_scripts", logs());
        Assert.Contains(DateTime.Now.ToString("yyyy-MM-dd HH:"), logs());
    }

    [Fact]
    public void LogOver4MBStartsAgainAndTracerWritesOnlyWhenOn()
    {
        Directory.CreateDirectory(persistent);
        // One byte over 4 MiB. After start the file must be under 4096 bytes, so a log this large
        // is begun again rather than appended to.
        File.WriteAllBytes(persistent + "/_logs.txt", new byte[4 * 1024 * 1024 + 1]);
        File.Delete(persistent + "/_traces.txt");
        Config.useTracer = true;
        TestGame.device(TestGame.packedBuild("luaMain.lua", ""), root => Assert.True(TestGame.framesUntil(() => File.Exists(persistent + "/_traces.txt") && new FileInfo(persistent + "/_traces.txt").Length > 0, 0.05f)));
        Config.useTracer = false;
        Assert.True(new FileInfo(persistent + "/_logs.txt").Length < 4096);
        // With the tracer on and an empty _dependencies, the trace file holds exactly one line:
        // the name and a time with three decimals.
        Assert.Matches(@"^_deserializeDependencies \d+\.\d{3}\r?\n$", File.ReadAllText(persistent + "/_traces.txt"));
        File.Delete(persistent + "/_traces.txt");
        // With the tracer off again, an editor start followed by a resource trace writes no trace
        // file.
        TestGame.startLua("");
        Tracer.traceResource("x", 1);
        Assert.False(File.Exists(persistent + "/_traces.txt"));
    }

    [Theory]
    [InlineData(1228, 1000, 1600, 0, 360, 576)]
    [InlineData(1500, 1000, 1600, 1, 540, 864)]
    [InlineData(2000, 1000, 1600, 2, 720, 1152)]
    [InlineData(1228, 1080, 1920, 0, 360, 640)]
    [InlineData(1500, 1080, 1920, 1, 540, 960)]
    [InlineData(3100, 1080, 1920, 5, 720, 1280)]
    public void QualityFromCpuAndResolutionFromShape(int mhz, int w, int h, int level, int rw, int rh)
    {
        // The frequency is set before start picks the quality, then put back to 2400 so later
        // tests start from the same CPU.
        SystemInfo.processorFrequency = mhz;
        Screen.SetResolution(w, h, true);
        TestGame.startLua("");
        SystemInfo.processorFrequency = 2400;
        // Worked row: 1500 MHz on 1000 x 1600 gives level 1, and 540 x 864 keeps the 1000:1600
        // shape. The first three rows show widths of 360, 540 and 720 for levels 0 to 2. Level 5
        // on 1080 x 1920 also stays at a width of 720.
        Assert.Equal(level, QualitySettings.GetQualityLevel());
        Assert.Equal(rw, Screen.width);
        Assert.Equal(rh, Screen.height);
        // matchWidthOrHeight is 1 only for screens wider than 9:16. For 1000 x 1600, 16000 > 14400
        // gives 1. For 1080 x 1920 both sides are 17280, which gives 0.
        Assert.Equal(w * 16 > h * 9 ? 1 : 0, GameObject.Find("root/ui").GetComponent<CanvasScaler>().matchWidthOrHeight);
        Screen.SetResolution(720, 1280, true);
    }

    [Fact]
    public void ProfilerShowsFpsMemoryCpuAndDeviceEachSecond()
    {
        Config.useProfiler = true;
        TestGame.startLua("");
        var txt = GameObject.Find("root/ui/txtProfiler").GetComponent<Text>();
        // 60 frames of 0.02 s make 1.2 s, so the first refresh shows 49 or 50 FPS.
        TestGame.frames(60, 0.02f);
        Assert.Matches(@"^\nFPS: (49|50)\n显存: [\d.]+MB\n内存: [\d.]+MB\n性能: [\d.]+GHz, level \d\n设备: ui=\d+x\d+, screen=\d+x\d+$", txt.text);
        string shown = txt.text;
        // Ten frames of 0.05 s add 0.5 s, which is not enough for the next refresh. Fifteen more
        // cross it and show 19 or 20 FPS.
        TestGame.frames(10, 0.05f);
        Assert.Equal(shown, txt.text);
        TestGame.frames(15, 0.05f);
        Assert.Matches("FPS: (19|20)\n", txt.text);
        Config.useProfiler = false;
    }

    [Fact]
    public void WorkQueueRunsAtMostCapacityAndFinishesOnCaller()
    {
        var queue = new WorkQueue(2);
        int running = 0, most = 0, finished = 0;
        int caller = Environment.CurrentManagedThreadId;
        for (int i = 0; i != 5; ++i)
        {
            queue.enqueue(() =>
            {
                // most records the largest number of jobs seen running at once. The lock keeps the
                // read-and-max step whole across worker threads.
                int now = Interlocked.Increment(ref running);
                lock (queue) most = Math.Max(most, now);
                Thread.Sleep(20);
                Interlocked.Decrement(ref running);
            }, () =>
            {
                // The finish callback must run on the thread that calls update, not on a worker.
                Assert.Equal(caller, Environment.CurrentManagedThreadId);
                finished++;
            });
        }
        // update is polled until it returns false, by which point all five jobs have run and
        // finished.
        while (queue.update())
        {
            Thread.Sleep(1);
        }
        Assert.Equal(2, most);
        Assert.Equal(5, finished);
    }

    [Fact]
    public void LoadHttpTextHandsBodyOrErrorBackOnTheMainThread()
    {
        var server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        int port = ((IPEndPoint)server.LocalEndpoint).Port;
        // A one-shot loopback server: it takes a single connection, reads the request and replies
        // with a fixed 5-byte body.
        server.AcceptTcpClientAsync().ContinueWith(t =>
        {
            using (var s = t.Result.GetStream())
            {
                s.Read(new byte[4096], 0, 4096);
                byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 5\r\nConnection: close\r\n\r\nhello");
                s.Write(reply, 0, reply.Length);
            }
        });
        Player.Reset();
        var owner = new GameObject("owner").AddComponent<EventSender>();
        string text = null, error = null;
        WebFile.loadHttpText(owner, "http://127.0.0.1:" + port + "/?a", t => text = t, e => error = e);
        Assert.True(TestGame.framesUntil(() => text != null, 0.05f));
        // With the listener stopped, the second request cannot connect. It must end in the error
        // callback while text keeps hello.
        server.Stop();
        WebFile.loadHttpText(owner, "http://127.0.0.1:" + port + "/", t => text = "wrong", e => error = e);
        Assert.True(TestGame.framesUntil(() => error != null, 0.05f));
        Assert.Equal("hello", text);
    }
}
