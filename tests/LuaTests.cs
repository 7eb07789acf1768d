/*
 * Runs Lua scripts through TestGame, either started from loose files with startLua or from a
 * packed build on a simulated device. The tests check module lookup, the start and per-frame
 * update calls, how script errors are reported, and the bindings a script sees for ByteBuffer,
 * ImageConversion and SkeletonDataAsset. Lua numbers come back into C# as doubles, and Unity log
 * messages are captured for the life of each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using LuaInterface;
using Spine.Unity;
using UnityEngine;
using Xunit;

public class LuaTests : IDisposable
{
    /// <summary>
    /// Filled by Log from Application.logMessageReceived; xUnit builds a new instance per test, and
    /// Dispose removes the handler so later tests don't write into this list.
    /// </summary>
    readonly List<(string msg, LogType type)> logs = new List<(string, LogType)>();

    public LuaTests() => Application.logMessageReceived += Log;

    public void Dispose() => Application.logMessageReceived -= Log;

    void Log(string msg, string trace, LogType type) => logs.Add((msg, type));

    /// <summary>
    /// Evaluates expr as a chunk that returns it and keeps only the first result.
    /// </summary>
    static object Get(LuaState lua, string expr) => lua.DoString("return " + expr)[0];

    [Fact]
    public void EditorLoadGivesCjsonRequireOnTheSearchPathsAndUpdates()
    {
        // After the main script, startLua takes path and text pairs; the requires show 'a.b'
        // mapping to a/b.lua and the bare names 'fw' and 'tl' being found under framework/ and
        // framework/tolua/.
        var lua = TestGame.startLua("local cjson = require 'cjson'\nlocal ab, fw, tl = require 'a.b', require 'fw', require 'tl'\nticks = 0\n" +
            "function start() json = cjson.encode({ list = { ab, fw, tl } }) decoded = cjson.decode('{\"k\":[1,2,{\"z\":true}]}') end\nfunction update() ticks = ticks + 1 end",
            "a/b.lua", "return 'ab'", "framework/fw.lua", "return 'fw'", "framework/tolua/tl.lua", "return 'tl'");
        Assert.Equal("{\"list\":[\"ab\",\"fw\",\"tl\"]}", Get(lua, "json"));
        Assert.Equal(true, Get(lua, "decoded.k[3].z"));
        Assert.Equal(2.0, Get(lua, "decoded.k[2]"));
        // start() has run by now and update() runs once a frame, so three frames add exactly 3.
        double ticks = (double)Get(lua, "ticks");
        TestGame.frames(3);
        Assert.Equal(ticks + 3, Get(lua, "ticks"));
    }

    [Fact]
    public void PackedLoadReadsScriptsThroughGetBuffer()
    {
        string dir = TestGame.packedBuild("luaMain.lua", "found = require 'x' .. require 'a.b' .. require 't'\nok, missing = pcall(require, 'no.pe')\nticks = 0\nfunction update() ticks = ticks + 1 end",
            "framework/x.lua", "return 'x'", "a/b.lua", "return 'b'", "framework/tolua/t.lua", "return 't'");
        File.Delete(Path.Combine(TestGame.persistent, "files.txt"));
        TestGame.device(dir, root =>
        {
            // The device start is not immediate: frames are stepped until a LuaLooper exists and
            // the script's update function is defined.
            Assert.True(TestGame.framesUntil(() => root.GetComponent<LuaLooper>()?.luaState?.GetFunction("update") != null, 0.05f));
            LuaState lua = root.GetComponent<LuaLooper>().luaState;
            Assert.Equal("xbt", Get(lua, "found"));
            Assert.Equal(false, Get(lua, "ok"));
            // A module missing from the packed scripts fails inside require, so pcall returns
            // false with a message naming the path with dots turned into slashes and .lua added.
            Assert.Contains("lua script no/pe.lua not found", (string)Get(lua, "missing"));
            Assert.Equal("lua script gone.lua not found", Assert.Throws<LuaException>(() => lua.DoFile("gone")).Message);
            double ticks = (double)Get(lua, "ticks");
            TestGame.frames(2);
            Assert.Equal(ticks + 2, Get(lua, "ticks"));
        });
    }

    /// <summary>
    /// Rows cover an error in start, an error on the second update and an error in the main chunk;
    /// the last column is the tick count that must still stand after five frames, showing updates
    /// stop at the failure.
    /// </summary>
    [Theory]
    [InlineData("function start() error('boom') end", "error in lua starting : ", 0)]
    [InlineData("function update() ticks = ticks + 1 if ticks == 2 then error('boom') end end", "error in lua running : ", 2)]
    [InlineData("error('boom')", null, 0)]
    public void ScriptErrorsAreLoggedThrownAndStopUpdates(string code, string logged, int ticks)
    {
        var lua = TestGame.startLua("ticks = 0\nfunction update() ticks = ticks + 1 end\n" + code);
        TestGame.frames(5);
        Assert.Equal((double)ticks, Get(lua, "ticks or 0"));
        Assert.Contains(logs, l => l.type == LogType.Exception && l.msg.Contains("boom"));
        // Every row logs the error as an Exception; only the start and update rows also log an
        // Error carrying the stage prefix.
        if (logged != null)
            Assert.Contains(logs, l => l.type == LogType.Error && l.msg.StartsWith(logged) && l.msg.Contains("boom"));
    }

    [Fact]
    public void ByteBufferWritesAndReadsFromScripts()
    {
        // The buffer ends up 59 bytes: 43 for the fixed-width values from bool to double, 2 for
        // 'xy', 1+2+4 for the three lengths, and 7 for the string (a one-byte length plus the six
        // UTF-8 bytes of héllo); writeLength returns how many bytes it used.
        var lua = TestGame.startLua("function run()\nlocal b = ByteBuffer.New()\n" +
            "b:writeBool(true) b:writeByte(200) b:writeSByte(-5) b:writeShort(-300) b:writeUShort(60000) b:writeInt(-70000) b:writeUInt(4000000000)\n" +
            "b:writeLong(-5000000000) b:writeULong(9000000000) b:writeFloat(1.5) b:writeDouble(-2.25) b:writeBytes('xy')\n" +
            "local n1, n2, n3 = b:writeLength(100), b:writeLength(1000), b:writeLength(100000)\nb:writeString('h\u00e9llo')\n" +
            "local r = ByteBuffer.New(b:toBytes())\n" +
            "return r:readBool(), r:readByte(), r:readSByte(), r:readShort(), r:readUShort(), r:readInt(), r:readUInt(), r:readLong(), r:readULong(),\n" +
            "r:readFloat(), r:readDouble(), r:readByte(), r:readByte(), r:readLength(), r:readLength(), r:readLength(), r:readString(),\n" +
            "n1, n2, n3, b.length, r.length, tostring(r)\nend");
        object[] r = lua.GetFunction("run").Call();
        // 'xy' reads back as the bytes 120 and 121, and r.length is still 59 after every read, so
        // length is the size of the data, not what remains.
        Assert.Equal(new object[] { true, 200.0, -5.0, -300.0, 60000.0, -70000.0, 4000000000.0, -5000000000.0, 9000000000.0, 1.5, -2.25,
            120.0, 121.0, 100.0, 1000.0, 100000.0, "h\u00e9llo", 1.0, 2.0, 4.0, 59.0, 59.0, "ByteBuffer" }, r);
    }

    /// <summary>
    /// PNG and TGA must give the pixels back exactly; the JPG and EXR rows allow the given
    /// per-channel error.
    /// </summary>
    [Theory]
    [InlineData("EncodeToPNG", 0)]
    [InlineData("EncodeToTGA", 0)]
    [InlineData("EncodeToJPG", 0.12)]
    [InlineData("EncodeToEXR", 0.002)]
    public void ImageConversionEncodesAndLoadsFromScripts(string encode, double tolerance)
    {
        // c[enc] picks the encoder by name; LoadImage must also resize dst from 1x1 to the
        // source's 3x2.
        var lua = TestGame.startLua("function convert(enc, src, dst) local c = UnityEngine.ImageConversion local bytes = c[enc](src) return c.LoadImage(dst, bytes), #bytes end");
        var src = new Texture2D(3, 2);
        for (int y = 0; y < 2; y++)
            for (int x = 0; x < 3; x++)
                src.SetPixel(x, y, new Color(0.2f + x * 0.1f, 0.4f + y * 0.1f, 0.5f, 1));
        var dst = new Texture2D(1, 1);
        object[] r = lua.GetFunction("convert").Call(encode, src, dst);
        Assert.Equal(true, r[0]);
        Assert.True((double)r[1] > 0);
        Assert.Equal((3, 2), (dst.width, dst.height));
        Color[] a = src.GetPixels(), b = dst.GetPixels();
        for (int i = 0; i < a.Length; i++)
            Assert.True(Math.Abs(a[i].r - b[i].r) <= tolerance && Math.Abs(a[i].g - b[i].g) <= tolerance && Math.Abs(a[i].b - b[i].b) <= tolerance, $"{encode} pixel {i}: {a[i]} vs {b[i]}");
    }

    [Fact]
    public void SkeletonDataAssetFromScripts()
    {
        // The script loads an asset, changes its duration and refills the mixes, clears it, then
        // builds four runtime instances covering a single atlas or a table of them, the initialize
        // flag and an explicit scale.
        var lua = TestGame.startLua("local S = Spine.Unity.SkeletonDataAsset\nfunction eq(x, y) return x == y end\nfunction run(json, atlas)\n" +
            "local a = S.New()\nlocal before = a.IsLoaded\na.skeletonJSON = json a.scale = 0.5 a.defaultMix = 0.2\n" +
            "a.fromAnimation = { 'idle' } a.toAnimation = { 'run' } a.duration = { 0.25 }\nlocal d = a:GetSkeletonData(true)\n" +
            "a.duration = { 0.75 } a:FillStateData()\nlocal loaded = a.IsLoaded a:Clear()\n" +
            "return a, d, before, loaded, a.IsLoaded, rawequal(a.skeletonJSON, json), a.scale, a.fromAnimation,\n" +
            "S.CreateRuntimeInstance(json, atlas, true), S.CreateRuntimeInstance(json, { atlas }, false),\n" +
            "S.CreateRuntimeInstance(json, atlas, false, 0.5), S.CreateRuntimeInstance(json, { atlas }, true, 0.25), a == S.New()\nend");
        var json = new TextAsset("{}") { name = "hero" };
        var atlas = ScriptableObject.CreateInstance<AtlasAssetBase>();
        object[] r = lua.GetFunction("run").Call(json, atlas);
        var a = (SkeletonDataAsset)r[0];
        Assert.Equal("hero", ((Spine.SkeletonData)r[1]).Name);
        // These are IsLoaded before loading, after loading and after Clear, then whether Clear
        // left skeletonJSON, scale and fromAnimation as set.
        Assert.Equal(new object[] { false, true, false, true, 0.5, new[] { "idle" } }, r[2..8]);
        Assert.Equal(0.2f, a.defaultMix);
        Assert.Equal(new[] { "run" }, a.toAnimation);
        Assert.Equal(new[] { 0.75f }, a.duration);
        // FillStateData picked up the later duration, so the idle-to-run mix is 0.75, not the 0.25
        // used when the data was first loaded.
        Assert.Equal(0.75f, a.GetAnimationStateData().mixes[("idle", "run")]);
        var made = Array.ConvertAll(r[8..12], o => (SkeletonDataAsset)o);
        // IsLoaded follows the initialize argument, and scale is 0.01 when none is given.
        Assert.Equal(new[] { true, false, false, true }, Array.ConvertAll(made, m => m.IsLoaded));
        Assert.Equal(new[] { 0.01f, 0.01f, 0.5f, 0.25f }, Array.ConvertAll(made, m => m.scale));
        Assert.All(made, m => Assert.Same(atlas, m.atlasAssets[0]));
        Assert.Equal(false, r[12]);
        UnityEngine.Object.DestroyImmediate(made[0]);
        UnityEngine.Object.DestroyImmediate(made[1]);
        // After both are destroyed, Lua's == treats them as equal, as it would two nulls.
        Assert.Equal(true, lua.GetFunction("eq").Call(made[0], made[1])[0]);
    }

    /// <summary>
    /// Each bad call must come back from pcall as false with the message, and the state must stay
    /// usable, which the final 1 + 1 check shows.
    /// </summary>
    [Theory]
    [InlineData("return ByteBuffer.New(1, 2)", "invalid arguments to ctor method: ByteBuffer.New")]
    [InlineData("return ByteBuffer.New():writeInt()", "no overload for method takes '1' arguments")]
    [InlineData("return ByteBuffer.New():writeBool(1)", "bad argument #2 (boolean expected, got number)")]
    [InlineData("return ByteBuffer.New().readInt({})", "bad argument #1 (ByteBuffer expected, got table)")]
    [InlineData("return ByteBuffer.New(''):readInt()", "Unable to read beyond the end of the stream")]
    [InlineData("ByteBuffer.New().length = 1", "field or property length is read-only")]
    [InlineData("return UnityEngine.ImageConversion.LoadImage(tex)", "invalid arguments to method: UnityEngine.ImageConversion.LoadImage")]
    [InlineData("return UnityEngine.ImageConversion.EncodeToPNG()", "no overload for method takes '0' arguments")]
    [InlineData("return Spine.Unity.SkeletonDataAsset.CreateRuntimeInstance(tex, 1, true)", "invalid arguments to method: Spine.Unity.SkeletonDataAsset.CreateRuntimeInstance")]
    [InlineData("Spine.Unity.SkeletonDataAsset.New().scale = 'big'", "bad argument #2 (number expected, got string)")]
    [InlineData("return require('cjson').decode('{')", "Expected value")]
    [InlineData("return require('missing.mod')", "no file 'missing/mod.lua'")]
    public void BadCallsAreLuaErrorsAScriptCanPcall(string code, string error)
    {
        // load compiles the snippet with a 'local tex = ...' line in front, so the Texture2D
        // passed through pcall becomes tex inside it.
        var lua = TestGame.startLua("function try(tex, code) return pcall(assert(load('local tex = ...\\n' .. code)), tex) end");
        object[] r = lua.GetFunction("try").Call(new Texture2D(2, 2), code);
        Assert.Equal(false, r[0]);
        Assert.Contains(error, (string)r[1]);
        Assert.Equal(2.0, Get(lua, "1 + 1"));
    }
}
