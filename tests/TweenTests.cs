/*
 * Runs the DoTweenHelper tweens in a started game and samples them at known times. Begin starts
 * Lua with callbacks that record their arguments; done keeps its GameObject in finished and counts
 * calls. Run advances the player in whole 0.125 s frames, so each sample lands on a frame edge.
 * Near and Angle compare within a small tolerance. Most tests check the start, a midpoint and the
 * end value, and whether done ran.
 */
using System;
using DG.Tweening;
using LuaInterface;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TweenTests
{
    LuaState lua;
    LuaFunction done;
    readonly DoTweenHelper h = new DoTweenHelper();

    void Begin()
    {
        lua = TestGame.startLua("calls = 0\nfunction done(go) finished = go calls = calls + 1 end\n" +
            "function upd(v) last = v end\nfunction empty(...) n = select('#', ...) end");
        done = lua.GetFunction("done");
    }

    object G(string name) => lua.DoString("return " + name)[0];
    void Finished(GameObject go) => Assert.Same(go, G("finished"));
    static readonly Vector3 X = new Vector3(10, 0, 0);
    const Ease L = Ease.Linear, In = Ease.InQuad, Out = Ease.OutQuad;

    /// <summary>
    /// s becomes 8 frames per second, so it must be a multiple of 0.125 s. Run(0) advances nothing.
    /// </summary>
    static void Run(float s) => TestGame.frames((int)(s * 8), 0.125f);

    static GameObject UI(string name, params Type[] types)
    {
        var go = new GameObject(name);
        go.AddComponent<RectTransform>();
        Array.ForEach(types, t => go.AddComponent(t));
        return go;
    }

    static void Near(float e, float a) => Assert.InRange(a, e - 0.01f, e + 0.01f);
    static void Near(Vector3 e, Vector3 a) { Near(e.x, a.x); Near(e.y, a.y); Near(e.z, a.z); }
    static void Near(Color e, Color a) { Near(e.r, a.r); Near(e.g, a.g); Near(e.b, a.b); Near(e.a, a.a); }
    /// <summary>
    /// Wraps the difference into [-180, 180) before comparing. For 359.95 against 0: (359.95 % 360
    /// + 540) % 360 - 180 = -0.05, which passes.
    /// </summary>
    static void Angle(float e, float a) => Assert.InRange(((a - e) % 360 + 540) % 360 - 180, -0.1f, 0.1f);

    [Theory]
    [InlineData("local", false, L)]
    [InlineData("local", true, In)]
    [InlineData("world", false, Out)]
    [InlineData("world", true, L)]
    [InlineData("delay", false, In)]
    [InlineData("delay", true, L)]
    [InlineData("anchored", false, L)]
    [InlineData("anchored", true, Out)]
    [InlineData("size", false, In)]
    [InlineData("size", true, L)]
    [InlineData("sizeDelta", false, In)]
    [InlineData("scaleXYZ", false, Out)]
    [InlineData("scale", false, In)]
    public void MovesReachTheirEnd(string kind, bool isFrom, Ease ease)
    {
        // mid is the eased fraction at half time, and the midpoint check expects from + (to -
        // from) * mid. For InQuad, mid is 0.25, so x is expected at 10 + 20 * 0.25 = 15.
        float mid = DG.Tweening.Core.Easing.EaseManager.Evaluate(ease, 0.5f, 1);
        Begin();
        var go = UI("t");
        go.transform.SetParent(new GameObject("p").transform, false);
        // The parent sits at x = 100, so local and world positions differ and a tween in the wrong
        // space would show.
        go.transform.parent.position = new Vector3(100, 0, 0);
        var rt = (RectTransform)go.transform;
        // Only the scale case starts with z = 4, so its z axis also has a distance to cover.
        Vector3 a = new Vector3(10, 20, kind == "scale" ? 4 : 0), b = new Vector3(30, 60, 0);
        Func<Vector3> get = kind switch
        {
            "local" => () => rt.localPosition,
            "world" or "delay" => () => rt.position,
            "anchored" => () => rt.anchoredPosition,
            "size" or "sizeDelta" => () => rt.sizeDelta,
            _ => () => rt.localScale,
        };
        switch (kind)
        {
            case "local": rt.localPosition = a; h.DOLocalMoveXYZ(go, b, ease, 1, done, isFrom); break;
            case "world": rt.position = a; h.MoveXYZ(go, b, ease, 1, done, isFrom); break;
            case "delay": rt.position = a; h.DelayMoveXYZ(go, b, ease, 1, 1, done, isFrom); break;
            case "anchored": rt.anchoredPosition = a; h.Move(go, b, ease, 1, done, isFrom); break;
            case "size": rt.sizeDelta = a; h.Size(go, b, ease, 1, done, isFrom); break;
            case "sizeDelta": rt.sizeDelta = a; h.DOSizeDelta(go, b, ease, 1, done); break;
            case "scaleXYZ": rt.localScale = a; h.ScaleXYZ(go, b, ease, 1, done); break;
            default: rt.localScale = a; h.Scale(go, b, ease, 1, done); break;
        }
        // For a from-tween the object starts at b and eases back to a.
        Vector3 from = isFrom ? b : a, to = isFrom ? a : b;
        // The delayed move is first run through its 1 s delay, after which it must still be at its
        // start.
        Run(kind == "delay" ? 1 : 0);
        Near(from, get());
        Run(0.5f);
        Near(from + (to - from) * mid, get());
        // finished is still nil halfway, so done runs only at the end.
        Assert.Null(G("finished"));
        Run(0.5f);
        Near(to, get());
        Finished(go);
    }

    [Theory]
    [InlineData(true, 2)]
    [InlineData(true, -1)]
    [InlineData(false, 2)]
    [InlineData(false, -1)]
    public void RotationsLoop(bool fast, int loops)
    {
        Begin();
        var go = new GameObject("r");
        Tweener tw = fast ? h.RotateLoop(go, new Vector3(0, 0, 270), L, 1, loops, done)
            : h.RotateLocalLoop(go, new Vector3(0, 0, 720), L, 1, loops, done);
        // The local loop is first advanced 0.125 s, so its samples fall at 0.375 s, 0.625 s and so
        // on. At 720 degrees a second, those give 270 and 90 in turn. The fast loop samples every
        // 0.25 s at 90 degrees a second.
        Run(fast ? 0 : 0.125f);
        // Fast: short way, yoyo back; FastBeyond360: twice a pass, restart
        foreach (float e in fast ? new[] { -22.5f, -45, -67.5f, -90, -67.5f, -45, -22.5f } : new[] { 270f, 90, 270, 90, 270, 90, 270 })
        {
            Run(0.25f);
            Angle(e, fast ? go.transform.eulerAngles.z : go.transform.localEulerAngles.z);
        }
        // Both end at exactly 2 s, after two 1 s passes, where the angle is back to 0.
        Run(fast ? 0.25f : 0.125f);
        Angle(0, go.transform.eulerAngles.z);
        // An endless loop is run 10 s more; it never calls done and stays active.
        Run(loops > 0 ? 0 : 10);
        Assert.Equal(loops > 0 ? go : null, G("finished"));
        Assert.Equal(loops < 0, tw.IsActive());
    }

    [Fact]
    public void DoValueMovesTheSlider()
    {
        Begin();
        var go = UI("s", typeof(Slider));
        // The slider value goes from its default 0 to 1 over 1 s, half way at 0.5 s.
        h.DoValue(go, 1, 1, done);
        Run(0.5f);
        Near(0.5f, go.GetComponent<Slider>().value);
        Run(0.5f);
        Near(1, go.GetComponent<Slider>().value);
        Finished(go);
    }

    [Fact]
    public void TextScramblesNumerals()
    {
        Begin();
        var go = UI("t", typeof(Text));
        var text = go.GetComponent<Text>();
        h.Text(go, "12345", 1, done);
        // At 0.375 s the first two characters have settled, and the other three are still random
        // digits.
        Run(0.375f);
        Assert.Matches("^12[0-9]{3}$", text.text);
        Run(0.625f);
        Assert.Equal("12345", text.text);
        Finished(go);
    }

    [Theory]
    [InlineData(typeof(Text))]
    [InlineData(typeof(UIRichText))]
    public void ChineseTextShowsUnrevealedAsSpaces(Type type)
    {
        Begin();
        var go = UI("t", type);
        // GetComponent<Text> also finds the UIRichText, so the same checks cover both types.
        var text = go.GetComponent<Text>();
        // The tags are not counted. At half time two of the four visible characters show and the
        // other two are spaces, with the tags kept.
        h.ChineseText(go, "<b>你好</b>世界", 1, done, true, L);
        Run(0.5f);
        Assert.Equal("<b>你好</b>  ", text.text);
        Run(0.5f);
        Assert.Equal("<b>你好</b>世界", text.text);
        Finished(go);
    }

    [Fact]
    public void NumberReportsRunningValueAndEmptyWaits()
    {
        Begin();
        h.Number(0, 100, 2, lua.GetFunction("upd"));
        h.Empty(7, 1, lua.GetFunction("empty"));
        // The empty callback has not run at 0.875 s. By 1 s it has run with no arguments, and upd
        // has reported 50, half of the 0 to 100 run over 2 s.
        Run(0.875f);
        Assert.Null(G("n"));
        Run(0.125f);
        Near(50, Convert.ToSingle(G("last")));
        Assert.Equal(0.0, Convert.ToDouble(G("n")));
        Run(1);
        Near(100, Convert.ToSingle(G("last")));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void FadeOutAndInCoverChildren(bool fadeOut)
    {
        Begin();
        // img sits under plain, a child without a graphic, so the fade must reach graphics below
        // such a node.
        GameObject root = UI("a", typeof(Image)), txt = UI("b", typeof(Text)), plain = UI("c"), img = UI("d", typeof(Image));
        txt.transform.SetParent(root.transform, false);
        plain.transform.SetParent(root.transform, false);
        img.transform.SetParent(plain.transform, false);
        Graphic[] gs = { root.GetComponent<Image>(), txt.GetComponent<Text>(), img.GetComponent<Image>() };
        // Each graphic starts at alpha 0.3. The fades set their own start value before any frame
        // runs: 1 for FadeOut and 0 for FadeIn.
        foreach (Graphic g in gs)
            g.color = new Color(1, 0, 0, 0.3f);
        if (fadeOut)
            h.FadeOut(root, 1);
        else
            h.FadeIn(root, 1);
        // Samples at 0, 0.5 and 1 s; red stays full and only alpha moves.
        foreach (float a in new[] { 1f, 0.5f, 0f })
        {
            foreach (Graphic g in gs)
                Near(new Color(1, 0, 0, fadeOut ? a : 1 - a), g.color);
            Run(0.5f);
        }
    }

    [Fact]
    public void FadeGroupStartsAfterItsDelay()
    {
        Begin();
        var go = UI("g", typeof(CanvasGroup));
        var group = go.GetComponent<CanvasGroup>();
        // Alpha holds at 1 through the first second, then falls linearly to 0 over the next one.
        h.FadeGroup(go, 0, 1, 1, done);
        Run(1);
        Near(1, group.alpha);
        Run(0.5f);
        Near(0.5f, group.alpha);
        Run(0.5f);
        Near(0, group.alpha);
        Finished(go);
    }

    [Theory]
    [InlineData("fade", true)]
    [InlineData("fade", false)]
    [InlineData("color", true)]
    [InlineData("color", false)]
    [InlineData("loop", true)]
    [InlineData("loop", false)]
    public void ColorTweensOnImageElseText(string kind, bool image)
    {
        Begin();
        var go = UI("c", image ? typeof(Image) : typeof(Text));
        var g = go.GetComponent<Graphic>();
        // Both end colours have blue 1, so the midpoint keeps blue at 1 while red, green and alpha
        // are averaged with white.
        Color end = kind == "fade" ? new Color(1, 1, 1, 0) : new Color(0, 0, 1, 0.5f);
        if (kind == "fade")
            h.Fade(go, 0, 1, done);
        else if (kind == "color")
            h.TweenColor(go, end, 1, done);
        else
            h.TweenColorLoop(go, end, 1, 2, done);
        Run(0.5f);
        Near(new Color((1 + end.r) / 2, (1 + end.g) / 2, 1, (1 + end.a) / 2), g.color);
        Run(0.5f);
        Near(end, g.color);
        // The loop runs a second 1 s pass back to white before done is called.
        if (kind == "loop")
        {
            Assert.Null(G("finished"));
            Run(1);
            Near(Color.white, g.color);
        }
        Finished(go);
    }

    [Fact]
    public void PauseStopsTweensOnAllComponents()
    {
        Begin();
        GameObject go = UI("p", typeof(Image)), other = new GameObject("o");
        h.MoveXYZ(go, X, L, 1, done);
        h.Fade(go, 0, 1, done);
        // other has no callback, so finished can only be set by go's tweens.
        h.MoveXYZ(other, X, L, 1, null);
        Run(0.5f);
        // Pause halts both tweens on go at their half-way values, while other runs on to 10.
        h.Pause(go);
        Run(1);
        Near(5, go.transform.position.x);
        Near(0.5f, go.GetComponent<Image>().color.a);
        Near(10, other.transform.position.x);
        Assert.Null(G("finished"));
    }

    [Fact]
    public void KillAllSkipsCallbacks()
    {
        Begin();
        GameObject a = new GameObject("a"), b = UI("b", typeof(Image));
        h.MoveXYZ(a, X, L, 1, done);
        h.Fade(b, 0, 1, done);
        Run(0.5f);
        // KillAll stops both tweens where they are, and neither done runs.
        h.KillAll();
        Run(1);
        Near(5, a.transform.position.x);
        Near(0.5f, b.GetComponent<Image>().color.a);
        Assert.Null(G("finished"));
    }

    [Fact]
    public void KillStopsActiveTweenAndIgnoresFinishedOne()
    {
        Begin();
        GameObject a = new GameObject("a"), b = new GameObject("b");
        Tweener active = h.MoveXYZ(a, X, L, 1, done);
        // b takes 0.5 s, so it has finished and called done once by the time it is killed.
        Tweener finished = h.MoveXYZ(b, X, L, 0.5f, done);
        Run(0.5f);
        h.Kill(active);
        // Killing an already killed tween and a finished one changes nothing: a stays at 5, b at
        // 10, and calls is still 1.
        h.Kill(active);
        h.Kill(finished);
        Run(1);
        Near(5, a.transform.position.x);
        Near(10, b.transform.position.x);
        Assert.Equal(1.0, Convert.ToDouble(G("calls")));
    }
}
