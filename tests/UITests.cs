/*
 * Builds UI objects by hand to check UIList layout, scrolling, binding and element reuse. It also
 * covers UIImage raycasting and hollow textures, UIHollowImage material values, UIClicker,
 * TextSpacing, UILoopEffect and an EventSender subclass. List makes a 300-high scroll view with a
 * content child holding one item template. Tests that need Lua start it through TestGame with the
 * Calls script, whose L and M tables record shown and hidden arguments and count refreshes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using FX = UILoopEffect.Config.Type;
using LT = UIList.Type;

public class UITests
{
    static RectTransform Rt(string name, Transform parent, float w, float h)
    {
        var rt = new GameObject(name).AddComponent<RectTransform>();
        rt.SetParent(parent, false);
        rt.sizeDelta = new Vector2(w, h);
        return rt;
    }

    static UIList List(LT type, float vw, float w, float h, RectOffset pad = null, Vector2 sp = default)
    {
        // The view is 300 high in every test; only its width and the template size vary.
        var view = Rt("list", null, vw, 300);
        var go = view.gameObject;
        // Type, spacing and padding are set while the object is inactive, so anything UIList does
        // on activation already sees them.
        go.SetActive(false);
        go.AddComponent<ScrollRect>();
        Rt("item", Rt("content", view, 0, 0), w, h);
        var l = go.AddComponent<UIList>();
        l.type = type;
        l.spacing = sp;
        if (pad != null) l.padding = pad;
        go.SetActive(true);
        return l;
    }

    static RectTransform Content(UIList l) => (RectTransform)l.transform.GetChild(0);

    static List<string> Logs(LogType type)
    {
        var logs = new List<string>();
        // The handler stays subscribed, collecting the messages of one log type.
        Application.logMessageReceived += (m, s, t) => { if (t == type) logs.Add(m); };
        return logs;
    }

    /// <summary>
    /// show appends its argument to s and keeps the element in e; hide appends to h; refresh counts
    /// in r. L and M have the same fields, so either can be the proxy target.
    /// </summary>
    const string Calls = "L = {s='', h='', r=0} M = {s='', h='', r=0}\n" +
        "function show(t, e, a) t.s = t.s .. a .. ',' t.e = e end\nfunction hide(t, e, a) t.h = t.h .. a .. ',' end\nfunction refresh(t, e, a) t.r = t.r + 1 end";

    [Fact]
    public void ListShowsOnlyVisibleElementsAndScrollsThroughTheCache()
    {
        var lua = TestGame.startLua(Calls);
        // A 400-wide view with 100 x 100 items holds 4 per row, and the 300-high view shows 3
        // rows. So 12 of the 20 elements get objects.
        var l = List(LT.VerticalLeft, 400, 100, 100);
        var t = lua.GetTable("L");
        l.bind(t, lua.GetFunction("show"), lua.GetFunction("hide"), lua.GetFunction("refresh"));
        var els = new List<UIList.Element>();
        for (int i = 1; i <= 20; i++) els.Add(l.add(i));
        l.refresh();
        Assert.Equal("1,2,3,4,5,6,7,8,9,10,11,12,", t["s"]);
        Assert.Same(els[11], t["e"]);
        Assert.Equal(12.0, t["r"]);
        Assert.Null(els[12].go);
        var first = els[0].go;
        TestGame.frames(1);
        // Scrolling 150 down shows rows 2 to 5, spanning 150 to 450. Items 1 to 4 are hidden and
        // 13 to 20 shown.
        l.offset(0, 150);
        TestGame.frames(1);
        Assert.Equal("1,2,3,4,", t["h"]);
        Assert.EndsWith(",12,13,14,15,16,17,18,19,20,", (string)t["s"]);
        Assert.Null(els[0].go);
        // first no longer belongs to element 0 but is still used by another element, so hidden
        // objects are reused rather than destroyed.
        Assert.Contains(first, els.ConvertAll(e => e.go));
        // 17 children: the 16 elements of rows 2 to 5 plus the template item.
        Assert.Equal(17, Content(l).childCount);
        // reset goes back to the top, showing element 1 again and dropping element 20.
        l.reset();
        TestGame.frames(1);
        Assert.NotNull(els[0].go);
        Assert.Null(els[19].go);
    }

    [Fact]
    public void ListRefreshesOnScrollMovementUpToTheEnd()
    {
        Player.Reset();
        var l = List(LT.VerticalLeft, 400, 100, 100);
        var els = new List<UIList.Element>();
        for (int i = 0; i < 20; i++) els.Add(l.add(i));
        l.refresh();
        TestGame.frames(1);
        // offset moves by a delta. 20 elements make five rows, 500 high, so two moves of 100 reach
        // 200, the end of the 500 - 300 range. At 100 the window ends at 400, so row 5, starting
        // with element 17, is not shown yet.
        l.offset(0, 100);
        TestGame.frames(1);
        Assert.Null(els[16].go);
        l.offset(0, 100);
        TestGame.frames(1);
        Assert.NotNull(els[19].go);
    }

    [Theory]
    [InlineData(2, "L", 0, 0)]
    [InlineData(3, "L", 1, 0)]
    [InlineData(0, "M", 1, 4)]
    public void ListBindFormsAndProxyCallBackTheirFunctions(int form, string table, int hides, int refreshes)
    {
        var lua = TestGame.startLua(Calls);
        var l = List(LT.HorizontalTop, 400, 100, 100);
        var t = lua.GetTable("L");
        Func<string, LuaInterface.LuaFunction> f = lua.GetFunction;
        if (form == 2) l.bind(t, f("show"));
        if (form == 3) l.bind(t, f("show"), f("hide"));
        if (form == 0)
        {
            // The three functions are named by event. The last setProxy switches the target table
            // to M, so the calls land in M although they were registered with L.
            l.setProxy(t, "onItemShow", f("show"));
            l.setProxy(t, "onItemHide", f("hide"));
            l.setProxy(t, "onItemRefresh", f("refresh"));
            l.setProxy(lua.GetTable("M"), "other", null);
        }
        // The true argument applies each change at once. In forms 2 and 3 no refresh function is
        // bound, so r stays 0.
        l.add("a", true);
        l.add("b", true);
        l.remove(0, true);
        var got = lua.GetTable(table);
        Assert.Equal("a,b,", got["s"]);
        Assert.Equal(hides == 1 ? "a," : "", got["h"]);
        Assert.Equal((double)refreshes, got["r"]);
    }

    /// <summary>
    /// Vertical types fit 3 columns in 320 - 10 - 20 = 290, so element 3 starts row 2 at y = 5 + 80
    /// + 20 = 105. Content height is 5 + 80 + 20 + 80 + 15 = 200; VerticalRight puts its column at
    /// 320 - 20 - 90 = 210. Horizontal types put all four in one row: element 3 at x = 10 + 3 * 100
    /// = 310, content 420 wide. Its y is 5 at the top, 110 centred and 205 at the bottom.
    /// </summary>
    [Theory]
    [InlineData(LT.VerticalLeft, 10, 5, 10, 105, 320, 200)]
    [InlineData(LT.VerticalRight, 210, 5, 210, 105, 320, 200)]
    [InlineData(LT.HorizontalTop, 10, 5, 310, 5, 420, 300)]
    [InlineData(LT.HorizontalCenter, 10, 110, 310, 110, 420, 300)]
    [InlineData(LT.HorizontalBottom, 10, 205, 310, 205, 420, 300)]
    public void ListLaysOutEachTypeWithPaddingAndSpacing(LT type, float x0, float y0, float x3, float y3, float cw, float ch)
    {
        Player.Reset();
        // Padding is left 10, right 20, top 5, bottom 15. Spacing is 10 across and 20 down, with
        // 90 x 80 items in a 320 x 300 view.
        var l = List(type, 320, 90, 80, new RectOffset(10, 20, 5, 15), new Vector2(10, 20));
        var els = new List<UIList.Element>();
        for (int i = 0; i < 4; i++) els.Add(l.add(i));
        l.refresh();
        Assert.Equal(new Rect(x0, y0, 90, 80), els[0].rect);
        Assert.Equal(new Rect(x3, y3, 90, 80), els[3].rect);
        // Element rects count y downward, so the object's anchored y is the negated rect y.
        Assert.Equal(new Vector2(x0, -y0), els[0].go.GetComponent<RectTransform>().anchoredPosition);
        Assert.Equal(new Vector2(cw, ch), Content(l).sizeDelta);
    }

    [Fact]
    public void ListAddRemoveAndClearReuseTheCache()
    {
        Player.Reset();
        var l = List(LT.VerticalLeft, 400, 100, 100);
        // The first add gets an object straight away, while d, added later, waits for refresh.
        var a = l.add("a");
        l.addItem("b");
        l.addItem("c", true);
        Assert.NotNull(a.go);
        var d = l.add("d");
        Assert.Null(d.go);
        l.refresh();
        // Objects are named element plus their index, and the name follows the index when elements
        // shift.
        Assert.Equal("element3", d.go.name);
        var ago = a.go;
        l.remove(0);
        Assert.False(ago.activeSelf);
        l.refresh();
        // After a is removed, d is third in its row, at x = 2 * 100 = 200.
        Assert.Equal(new Rect(200, 0, 100, 100), d.rect);
        Assert.Equal(new Vector2(200, 0), d.go.GetComponent<RectTransform>().anchoredPosition);
        Assert.Equal("element2", d.go.name);
        // Only indices 0 to 2 remain, so index 3 throws.
        Assert.Throws<ArgumentOutOfRangeException>(() => l.remove(3));
        l.clear();
        l.refresh();
        Assert.False(d.go.activeSelf);
        int n = Content(l).childCount;
        // After clear, an added element takes a cached object, so the child count does not grow.
        var e = l.add("e", true);
        Assert.True(e.go.activeSelf);
        Assert.Equal(n, Content(l).childCount);
    }

    [Fact]
    public void ListDebugsFillPlaceholdersAndRefuseBindAndTooBigTemplateThrows()
    {
        Player.Reset();
        var errors = Logs(LogType.Exception);
        var l = List(LT.VerticalLeft, 400, 100, 100);
        // debugs fills 3 placeholder elements after a frame, giving 4 children with the template.
        l.debugs = 3;
        TestGame.frames(1);
        Assert.Equal(4, Content(l).childCount);
        Assert.NotNull(Content(l).Find("element2"));
        // Binding null is refused with an exception thrown to the caller, not logged.
        Assert.Throws<Exception>(() => l.bind(null, null));
        Assert.Empty(errors);
        // A 301-high template in the 300-high view is logged as an exception mentioning too small.
        List(LT.HorizontalTop, 400, 100, 301);
        Assert.Contains(errors, m => m.Contains("too small"));
    }

    /// <summary>
    /// The L-shaped polygon sits at (100, 100) on a zero-size rect, so each point is tested as an
    /// offset from there. (112, 105) is (12, 5), inside the bottom bar. (145, 138) is (45, 38), in
    /// the notch, so it misses. (170, 105) lies past the 60-wide bar and (95, 130) left of the
    /// shape. Without a collider, any point is valid.
    /// </summary>
    [Theory]
    [InlineData(true, 112, 105, true)]
    [InlineData(true, 145, 108, true)]
    [InlineData(true, 108, 145, true)]
    [InlineData(true, 145, 138, false)]
    [InlineData(true, 170, 105, false)]
    [InlineData(true, 95, 130, false)]
    [InlineData(false, 145, 138, true)]
    public void ImageRaycastsInsideItsPolygonOnly(bool collider, float x, float y, bool valid)
    {
        Player.Reset();
        var rt = Rt("img", null, 0, 0);
        rt.anchoredPosition = new Vector2(100, 100);
        var go = rt.gameObject;
        if (collider) go.AddComponent<PolygonCollider2D>().points = new[] { new Vector2(0, 0), new Vector2(60, 0), new Vector2(60, 20), new Vector2(20, 20), new Vector2(20, 60), new Vector2(0, 60) };
        Assert.Equal(valid, go.AddComponent<UIImage>().IsRaycastLocationValid(new Vector2(x, y), null));
    }

    [Fact]
    public void ImageHollowsAreTransparentClampedHolesInOpaqueBlack()
    {
        Player.Reset();
        var img = Rt("img", null, 40, 20).gameObject.AddComponent<UIImage>();
        // Hole rects are offsets of the hole centre from the image centre (20, 10), plus a size.
        // The first hole covers x 15 to 24 and y 7 to 12. The second, centred at (2, 18), is
        // clipped to x 0 to 6 and y 13 to 19. The probes sit just inside and just outside each
        // edge.
        img.setHollws(new[] { new Rect(0, 0, 10, 6), new Rect(-18, 8, 10, 10) });
        var tex = (Texture2D)img.material.GetTexture("_HollowTex");
        Assert.Equal((40, 20), (tex.width, tex.height));
        Assert.Equal(new Color(0, 0, 0, 1), tex.GetPixel(14, 10));
        foreach (var (x, y, a) in new[] { (15, 7, 0), (24, 12, 0), (25, 10, 1), (20, 13, 1), (0, 19, 0), (6, 13, 0), (7, 15, 1), (3, 12, 1) })
            Assert.Equal(a, tex.GetPixel(x, y).a);
    }

    [Fact]
    public void HollowImageSetsTheHoleOnItsMaterial()
    {
        Player.Reset();
        var img = Rt("img", null, 300, 200).gameObject.AddComponent<UIHollowImage>();
        img.setHole(1, 2, 3, 4);
        var m = img.material;
        // The image size is copied to the material and the hole is set as given. For a 300 x 200
        // image, _roundSize and _alphaSize come out as 30 and 20.
        Assert.Equal(new float[] { 300, 200, 30, 20, 1, 2, 3, 4 }, Array.ConvertAll(new[] { "_imageWidth", "_imageHeight", "_roundSize", "_alphaSize", "_holeX", "_holeY", "_holeWidth", "_holeHeight" }, m.GetFloat));
    }

    [Fact]
    public void ClickerCallsLuaWithDesignCoordinatesOnlyAfterBind()
    {
        var lua = TestGame.startLua("C = {n = 0}\nfunction click(t, x, y) t.n = t.n + 1 t.x = x t.y = y end");
        var rt = Rt("btn", null, 0, 0);
        rt.anchoredPosition = new Vector2(40, 60);
        var go = rt.gameObject;
        var c = go.AddComponent<UIClicker>();
        Screen.width = 540;
        Screen.height = 960;
        Input.mousePosition = new Vector3(270, 480, 0);
        var t = lua.GetTable("C");
        // A click before bind reaches no Lua function.
        ExecuteEvents.Execute(go, new PointerEventData(null), ExecuteEvents.pointerClickHandler);
        Assert.Equal(0.0, t["n"]);
        c.bind(1280, 720, 1080, 720, t, lua.GetFunction("click"));
        ExecuteEvents.Execute(go, new PointerEventData(null), ExecuteEvents.pointerClickHandler);
        // The inputs are these bind sizes, a 540 x 960 screen, the pointer at its centre and the
        // button at (40, 60). With them the click arrives as design coordinates (600, 300).
        Assert.Equal((1.0, 600.0, 300.0), ((double)t["n"], (double)t["x"], (double)t["y"]));
    }

    [Fact]
    public void TextSpacingShiftsGlyphsLineByLineAndNeedsText()
    {
        Player.Reset();
        var go = Rt("txt", null, 100, 100).gameObject;
        var text = go.AddComponent<Text>();
        text.text = "ab\nc\nde";
        var ts = go.AddComponent<TextSpacing>();
        ts._textSpacing = 3;
        ts.enabled = false;
        // Vertices are taken with the effect off and then on, so their difference is the spacing
        // alone.
        var plain = text.GetVertices();
        ts.enabled = true;
        var spaced = text.GetVertices();
        // One entry per character quad of a, b, newline, c, newline, d, e. Each quad moves 3 times
        // its place within its line, and a newline quad takes the place after its line's last
        // character.
        var shift = new[] { 0, 1, 2, 0, 1, 0, 1 };
        for (int i = 0; i < plain.Count; i++) Assert.Equal(3 * shift[i / 4], spaced[i].position.x - plain[i].position.x);
        var errors = Logs(LogType.Error);
        var img = new GameObject("img").AddComponent<Image>();
        img.gameObject.AddComponent<TextSpacing>();
        // On a graphic that is not a Text, the effect only logs an error.
        img.GetVertices();
        Assert.Contains("Missing Text component", errors);
    }

    [Fact]
    public void LoopEffectFollowsItsWavesAndStopsPausesAndRestarts()
    {
        Player.Reset();
        var go = new GameObject("fx");
        go.SetActive(false);
        var rt = go.AddComponent<RectTransform>();
        rt.anchoredPosition = new Vector2(5, 7);
        var cg = go.AddComponent<CanvasGroup>();
        var fx = go.AddComponent<UILoopEffect>();
        UILoopEffect.Config C(FX type, float a, float b, float time) => new UILoopEffect.Config { type = type, a = a, b = b, time = time };
        // MoveX, MoveY, Scale and Alpha swing between a and b, taking time seconds each way; the
        // moves count from the start position. Rotate keeps turning.
        fx.configs = new[] { C(FX.Unknown, 3, 9, 1), C(FX.MoveX, 0, 10, 1), C(FX.MoveY, 0, -4, 2), C(FX.Scale, 1, 2, 0.5f), C(FX.Rotate, 0, 90, 1), C(FX.Alpha, 0, 1, 1) };
        go.SetActive(true);
        void F(int n) => TestGame.frames(n, 0.25f);
        void Pose(float x, float y, float s, float a) => Assert.Equal((x, y, s, a), (rt.anchoredPosition.x, rt.anchoredPosition.y, rt.localScale.x, cg.alpha));
        // At 0.5 s: x is 5 + 5 and y is 7 - 1, scale has reached its peak of 2 in its 0.5 s leg,
        // and alpha is 0.5.
        F(2);
        Pose(10, 6, 2, 0.5f);
        // At 1.25 s, MoveX and Alpha are a quarter of the way back and scale is half-way up its
        // third leg. Rotation has gone 1.25 * 90 = 112.5 degrees.
        F(3);
        Pose(12.5f, 4.5f, 1.5f, 0.75f);
        Assert.Equal(112.5f, rt.localRotation.eulerAngles.z, 2);
        fx.pause();
        F(2);
        Pose(12.5f, 4.5f, 1.5f, 0.75f);
        fx.resume();
        // Paused time does not count, so one more frame takes the effects to 1.5 s.
        F(1);
        Pose(10, 4, 2, 0.5f);
        // stop puts the start pose back at once, with alpha at the Alpha config's a of 0. Frames
        // no longer move it.
        fx.stop();
        Pose(5, 7, 1, 0);
        F(2);
        Pose(5, 7, 1, 0);
        fx.start();
        F(1);
        // start runs the waves from zero again: after 0.25 s, x is 7.5, y 6.5, scale 1.5 and alpha
        // 0.25.
        Pose(7.5f, 6.5f, 1.5f, 0.25f);
    }

    /// <summary>
    /// Overrides only pointer down, so the count shows which inherited handlers reach it.
    /// </summary>
    class Down : EventSender
    {
        public int n;
        public override void OnPointerDown(PointerEventData e) { n++; }
    }

    [Fact]
    public void EventSenderSubclassGetsOnlyItsOverriddenEvent()
    {
        Player.Reset();
        var go = new GameObject("s");
        var d = go.AddComponent<Down>();
        var e = new PointerEventData(null);
        // Execute returns true because the object has a pointer-down handler. The direct calls of
        // the other handlers leave n at 1.
        Assert.True(ExecuteEvents.Execute(go, e, ExecuteEvents.pointerDownHandler));
        d.OnPointerUp(e); d.OnPointerClick(e); d.OnBeginDrag(e); d.OnDrag(e); d.OnEndDrag(e);
        Assert.Equal(1, d.n);
    }
}
