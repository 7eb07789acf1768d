/*
 * Wraps DOTween calls so Lua code can drive UI and transform animations through one helper object.
 * Nearly every method builds a single tween, sets its easing, and, when a Lua function is given,
 * calls that function with the animated GameObject once the tween completes. The tween is returned
 * so the caller can chain more settings on it or pass it back to Kill later. The fade helpers walk
 * a whole hierarchy, and Pause, KillAll and Kill act on tweens that are already running.
 */
using DG.Tweening;
using LuaInterface;
using UnityEngine;
using UnityEngine.UI;

public class DoTweenHelper {
    /// <summary>
    /// With isFrom set, From() makes the tween start at endvalue and move back to the object's
    /// current local position, so the same call can serve as an entrance animation.
    /// </summary>
    public Tweener DOLocalMoveXYZ(GameObject go, Vector3 endvalue, Ease etype, float duration, LuaFunction luafunc
      , bool isFrom = false) {
        var trans = go.transform;
        Tweener tw;
        if (!isFrom)
            tw = trans.DOLocalMove(endvalue, duration).SetEase(etype);
        else
            tw = trans.DOLocalMove(endvalue, duration).SetEase(etype).From();
        // Every tween wrapper handles the callback this way: the Lua function runs only on
        // completion, not on kill, and receives the GameObject that was animated.
        if (luafunc != null) {
            tw.OnComplete(delegate { luafunc.Call(go); });
        }
        return tw;
    }

    public Tweener MoveXYZ(GameObject go, Vector3 endvalue, Ease etype, float duration, LuaFunction luafunc,
      bool isFrom = false) {
        var trans = go.transform;
        Tweener tw;
        if (!isFrom)
            tw = trans.DOMove(endvalue, duration).SetEase(etype);
        else
            tw = trans.DOMove(endvalue, duration).SetEase(etype).From();
        if (luafunc != null) {
            tw.OnComplete(delegate { luafunc.Call(go); });
        }
        return tw;
    }

    //延迟移动
    public Tweener DelayMoveXYZ(GameObject go, Vector3 endvalue, Ease etype, float duration, float delay, LuaFunction luafunc,
      bool isFrom = false) {
        var trans = go.transform;
        Tweener tw;
        // SetDelay holds the tween for delay seconds before the move starts; in the From() branch,
        // the start value is applied when the tween begins.
        if (!isFrom)
            tw = trans.DOMove(endvalue, duration).SetEase(etype).SetDelay(delay);
        else
            tw = trans.DOMove(endvalue, duration).SetEase(etype).SetDelay(delay).From();
        if (luafunc != null) {
            tw.OnComplete(delegate { luafunc.Call(go); });
        }
        return tw;
    }

    /// <summary>
    /// Yoyo makes each loop reverse direction. With loopNum 2 the rotation goes to endValue and
    /// comes back, so OnComplete fires with the object at its starting rotation. A loopNum of -1
    /// loops forever, so the callback never runs.
    /// </summary>
    public Tweener RotateLoop(GameObject go, Vector3 endValue, Ease eType, float duration, int loopNum, LuaFunction luaFunc) {
        Tweener tw;
        tw = go.transform.DORotate(endValue, duration, RotateMode.Fast).SetEase(eType).SetAutoKill(true);
        tw.SetLoops(loopNum, LoopType.Yoyo);
        if (luaFunc != null) {
            tw.OnComplete(delegate { luaFunc.Call(go); });
        }
        return tw;
    }

    /// <summary>
    /// FastBeyond360 lets endValue go past 360 degrees, so spins of several turns are possible.
    /// Restart jumps back to the start rotation at the beginning of each loop.
    /// </summary>
    public Tweener RotateLocalLoop(GameObject go, Vector3 endValue, Ease eType, float duration, int loopNum, LuaFunction luaFunc) {
        Tweener tw;
        tw = go.transform.DOLocalRotate(endValue, duration, RotateMode.FastBeyond360).SetEase(eType).SetAutoKill(true);
        tw.SetLoops(loopNum, LoopType.Restart);
        if (luaFunc != null) {
            tw.OnComplete(delegate { luaFunc.Call(go); });
        }
        return tw;
    }

    public Tweener Move(GameObject go, Vector2 endvalue, Ease etype, float duration, LuaFunction luafunc,
      bool isFrom = false) {
        // Moves the RectTransform's anchoredPosition, which is relative to its anchors, rather
        // than its world position.
        var trans = go.GetComponent<RectTransform>();
        Tweener tw;
        if (!isFrom)
            tw = trans.DOAnchorPos(endvalue, duration).SetEase(etype);
        else
            tw = trans.DOAnchorPos(endvalue, duration).SetEase(etype).From();
        if (luafunc != null) {
            tw.OnComplete(delegate { luafunc.Call(go); });
        }
        return tw;
    }


    public Tweener Size(GameObject go, Vector2 endvalue, Ease etype, float duration, LuaFunction luafunc,
      bool isFrom = false) {
        var trans = go.GetComponent<RectTransform>();
        Tweener tw;
        if (!isFrom)
            tw = trans.DOSizeDelta(endvalue, duration).SetEase(etype);
        else
            tw = trans.DOSizeDelta(endvalue, duration).SetEase(etype).From();
        if (luafunc != null) {
            tw.OnComplete(delegate { luafunc.Call(go); });
        }
        return tw;
    }

    public Tweener ScaleXYZ(GameObject go, Vector3 endvalue, Ease etype, float duration, LuaFunction luafunc) {
        Tweener tw = go.transform.DOScale(endvalue, duration).SetEase(etype);
        if (luafunc != null) {
            tw.OnComplete(delegate { luafunc.Call(go); });
        }
        return tw;
    }

    public Tweener Scale(GameObject go, Vector2 endvalue, Ease etype, float duration, LuaFunction luafunc) {
        Tweener tw = go.GetComponent<RectTransform>().DOScale((Vector3)endvalue, duration).SetEase(etype);
        if (luafunc != null) {
            tw.OnComplete(delegate { luafunc.Call(go); });
        }
        return tw;
    }

    public Tweener DOSizeDelta(GameObject go, Vector2 endValue, Ease etype, float duration, LuaFunction luafunc) {
        Tweener tw = go.GetComponent<RectTransform>().DOSizeDelta(endValue, duration).SetEase(etype);
        if (luafunc != null) {
            tw.OnComplete(delegate { luafunc.Call(go); });
        }
        return tw;
    }

    /// <summary>
    /// Needs a Slider component on go; the tween drives its value property toward endValue.
    /// </summary>
    public Tweener DoValue(GameObject go, float endValue, float duration, LuaFunction luafunc) {
        Tweener tw = go.GetComponent<Slider>().DOValue(endValue, duration);
        if (luafunc != null) {
            tw.OnComplete(delegate { luafunc.Call(go); });
        }
        return tw;
    }

    //滚动字幕
    public Tweener Text(GameObject go, string to, float duration, LuaFunction luafunc, bool rich = true) {
        // ScrambleMode.Numerals fills the part of the text not yet revealed with random digits,
        // giving a rolling-number look.
        Tweener tw = go.GetComponent<Text>().DOText(to, duration, rich, ScrambleMode.Numerals);
        if (luafunc != null) {
            tw.OnComplete(delegate { luafunc.Call(go); });
        }
        return tw;
    }

    /// <summary>
    /// The Custom scramble string holds a single space, so the part not yet revealed shows as blank
    /// and the text appears to type itself out.
    /// </summary>
    public Tweener ChineseText(GameObject go, string to, float duration, LuaFunction luafunc, bool rich, Ease ease) {
        Text text = go.GetComponent<Text>();
        Tweener tw = null;
        if (text != null) {
            tw = text.DOText(to, duration, rich, ScrambleMode.Custom, " ").SetEase(ease);
        }

        // If go has both a Text and a UIRichText, both tweens run, but tw now holds only the
        // UIRichText one, so the callback and the return value refer to that tween.
        UIRichText richText = go.GetComponent<UIRichText>();
        if (richText != null) {
            tw = richText.DOText(to, duration, rich, ScrambleMode.Custom, " ").SetEase(ease);
        }
        if (luafunc != null) {
            tw.OnComplete(delegate { luafunc.Call(go); });
        }
        return tw;
    }

    //普通数字滚动
    public Tweener Number(float start, float final, float duration, LuaFunction updatefunc) {
        // start is a captured local that serves as the tweened value. The setter writes each step
        // into it, and OnUpdate passes it to Lua, so the function receives every value between
        // start and final.
        Tweener tw = DOTween.To(delegate { return start; }, delegate(float x) { start = x; }, final, duration);
        if (updatefunc != null) {
            tw.OnUpdate(delegate { updatefunc.Call(start); });
        }
        return tw;
    }

    /// <summary>
    /// The start and end values are both args, so nothing visibly changes. The tween acts as a
    /// timer that calls luafunc with no arguments after duration seconds.
    /// </summary>
    public Tweener Empty(int args, float duration, LuaFunction luafunc) {
        Tweener tw = DOTween.To(delegate { return args; }, delegate(int x) { args = x; }, args, duration);
        if (luafunc != null) {
            tw.OnComplete(delegate { luafunc.Call(); });
        }
        return tw;
    }

    //连同子节点淡出
    public void FadeOut(GameObject go, float duration) {
        // An Image takes precedence over a Text on the same object. Alpha is forced to 1 first, so
        // the fade always runs from fully opaque to 0 whatever the current alpha is.
        Image image = go.GetComponent<Image>();
        Text txt = go.GetComponent<Text>();
        if (null != image) {
            image.color = new Color(image.color.r, image.color.g, image.color.b, 1);
            image.DOFade(0, duration);
        } else if (null != txt) {
            txt.color = new Color(txt.color.r, txt.color.g, txt.color.b, 1);
            txt.DOFade(0, duration);
        }
        // Recursion covers every descendant, so a whole panel fades together. No tween is
        // returned, and no completion callback is offered.
        for (int i = 0; i < go.transform.childCount; i++) {
            FadeOut(go.transform.GetChild(i).gameObject, duration);
        }
    }

    //连同子节点淡入
    public void FadeIn(GameObject go, float duration) {
        Image image = go.GetComponent<Image>();
        Text txt = go.GetComponent<Text>();
        if (null != image) {
            image.color = new Color(image.color.r, image.color.g, image.color.b, 0);
            image.DOFade(1, duration);
        } else if (null != txt) {
            txt.color = new Color(txt.color.r, txt.color.g, txt.color.b, 0);
            txt.DOFade(1, duration);
        }
        for (int i = 0; i < go.transform.childCount; i++) {
            FadeIn(go.transform.GetChild(i).gameObject, duration);
        }
    }

    //淡入淡出CanvasGroup
    public Tweener FadeGroup(GameObject go, float to, float duration, float delay = 0, LuaFunction luafunc = null) {
        // Needs a CanvasGroup on go; fading its alpha affects every child under the group at once.
        Tweener tw = go.GetComponent<CanvasGroup>().DOFade(to, duration).SetDelay(delay);

        if (luafunc != null) {
            tw.OnComplete(delegate { luafunc.Call(go); });
        }
        return tw;
    }

    public Tweener TweenColor(GameObject go, Color col, float duration, LuaFunction luafunc) {
        Image image = go.GetComponent<Image>();
        Text txt = go.GetComponent<Text>();
        Tweener tw;        
        // When there is no Image, the Text branch is used instead.
        if (null != image) {
            tw = image.DOColor(col, duration);
            if (luafunc != null) {
                tw.OnComplete(delegate { luafunc.Call(go); });
            }
        } else {
            tw = txt.DOColor(col, duration);
            if (luafunc != null) {
                tw.OnComplete(delegate { luafunc.Call(go); });
            }
        }
        return tw;
    }
   

    public Tweener TweenColorLoop(GameObject go, Color col, float duration, int loopNum, LuaFunction luafunc) {
        Image image = go.GetComponent<Image>();
        Text txt = go.GetComponent<Text>();
        Tweener tw;
        if (null != image) {
            tw = image.DOColor(col, duration);
            // Yoyo with an even loopNum ends back on the original colour; with an odd loopNum it
            // ends on col.
            tw.SetLoops(loopNum, LoopType.Yoyo);
            if (luafunc != null) {
                tw.OnComplete(delegate { luafunc.Call(go); });
            }
        } else {
            tw = txt.DOColor(col, duration);
            tw.SetLoops(loopNum, LoopType.Yoyo);
            if (luafunc != null) {
                tw.OnComplete(delegate { luafunc.Call(go); });
            }
        }
        return tw;
    }

    public Tweener Fade(GameObject go, float to, float duration, LuaFunction luafunc) {
        Image image = go.GetComponent<Image>();
        Text txt = go.GetComponent<Text>();
        Tweener tw;
        if (null != image) {
            tw = image.DOFade(to, duration);
            if (luafunc != null) {
                tw.OnComplete(delegate { luafunc.Call(go); });
            }
        } else {
            tw = txt.DOFade(to, duration);
            if (luafunc != null) {
                tw.OnComplete(delegate { luafunc.Call(go); });
            }
        }
        return tw;
    }

    /// <summary>
    /// Only the object's own components are searched, so tweens on child objects keep playing.
    /// </summary>
    public void Pause(GameObject go) {
        // Tweens made by the shortcuts target the component they animate.
        foreach (Component c in go.GetComponents<Component>()) {
            DOTween.Pause(c);
        }
    }

    public void KillAll() {
        // Passing false kills every tween without completing it first, so targets stay where they
        // currently are.
        DOTween.KillAll(false);
    }

    public void Kill(Tweener tw) {
        // Kill is only called on a tween that is still active, so a tween that has already
        // finished or been killed is skipped.
        if (TweenExtensions.IsActive(tw)) {
            TweenExtensions.Kill(tw, false);
        }
    }
}
