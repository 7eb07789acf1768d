// Stand-in for DG.Tweening (DOTween): the shortcut extensions on Unity components; each tween's target is the component.
using System;
using System.Text;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Tweener Make<T>(object target, DOGetter<T> get, DOSetter<T> set, T end, float duration, Func<T, T, float, T> lerp, Func<T, T, T> endFrom = null) =>
            new TweenerCore<T>(get, set, end, duration, lerp, endFrom).SetTarget(target);

        static float F(float a, float b, float t) => a + (b - a) * t;

        static Vector3 V3(Vector3 a, Vector3 b, float t) =>
            new Vector3(F(a.x, b.x, t), F(a.y, b.y, t), F(a.z, b.z, t));

        static Vector2 V2(Vector2 a, Vector2 b, float t) => new Vector2(F(a.x, b.x, t), F(a.y, b.y, t));

        static Color C(Color a, Color b, float t) =>
            new Color(F(a.r, b.r, t), F(a.g, b.g, t), F(a.b, b.b, t), F(a.a, b.a, t));

        /// <summary>
        /// The snapping argument is ignored by every shortcut in this stub that takes it; in
        /// DOTween, true rounds the tweened values to whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            Make(target, () => target.position, v => target.position = v, endValue, duration, V3);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            Make(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, V3);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            Make(target, () => target.localScale, v => target.localScale = v, endValue, duration, V3);

        /// <summary>
        /// In this stub, WorldAxisAdd and LocalAxisAdd both add the Euler angles component by
        /// component; DOTween instead adds the rotation about the world or local axes.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Make(target, () => target.eulerAngles, v => target.rotation = Quaternion.Euler(v), endValue, duration, V3, Rotation(mode));

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Make(target, () => target.localEulerAngles, v => target.localRotation = Quaternion.Euler(v), endValue, duration, V3, Rotation(mode));

        // Euler end for a start: Fast = shortest way per axis, FastBeyond360 = as given, *AxisAdd = by the amount.
        static Func<Vector3, Vector3, Vector3> Rotation(RotateMode mode) => mode switch
        {
            RotateMode.FastBeyond360 => null,
            RotateMode.Fast => (s, e) => new Vector3(s.x + Delta(s.x, e.x), s.y + Delta(s.y, e.y), s.z + Delta(s.z, e.z)),
            _ => (s, e) => new Vector3(s.x + e.x, s.y + e.y, s.z + e.z),
        };

        // Shortest signed turn from a to b, in [-180, 180).
        static float Delta(float a, float b) => ((b - a) % 360f + 540f) % 360f - 180f;

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            Make(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, V2);

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            Make(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, V2);

        public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping = false) =>
            Make(target, () => target.value, v => target.value = v, endValue, duration, F);

        public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
            Make(target, () => target.color, v => target.color = v, endValue, duration, C);

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Make(target, () => target.color.a, v =>
            {
                Color c = target.color;
                target.color = new Color(c.r, c.g, c.b, v);
            }, endValue, duration, F);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            Make(target, () => target.alpha, v => target.alpha = v, endValue, duration, F);

        static readonly System.Random random = new System.Random();

        // Reveals endValue left to right; the rest shows scramble chars (or, with None, the old text's tail).
        public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled = true,
            ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        {
            const string upper = "ABCDEFGHIJKLMNOPQRSTUVWXYZ", lower = "abcdefghijklmnopqrstuvwxyz", digits = "0123456789";
            string chars = scrambleMode switch
            {
                ScrambleMode.All => upper + lower + digits,
                ScrambleMode.Uppercase => upper,
                ScrambleMode.Lowercase => lower,
                ScrambleMode.Numerals => digits,
                ScrambleMode.Custom => string.IsNullOrEmpty(scrambleChars) ? null : scrambleChars,
                _ => null,
            };
            return Make(target, () => target.text, v => target.text = v, endValue ?? "", duration,
                (from, to, t) => Reveal(from ?? "", to, Math.Clamp(t, 0f, 1f), richTextEnabled, chars));
        }

        static string Reveal(string from, string to, float t, bool rich, string chars)
        {
            int visible = 0;
            for (int i = SkipTag(to, 0, rich); i < to.Length; i = SkipTag(to, i + 1, rich))
            {
                visible++;
            }
            int shown = (int)Math.Round(visible * t);
            if (shown >= visible)
            {
                return to;
            }
            var sb = new StringBuilder();
            for (int i = 0, n = 0; i < to.Length; n++)
            {
                int j = SkipTag(to, i, rich);
                sb.Append(to, i, j - i); // tags stay whole
                if (j >= to.Length)
                {
                    break;
                }
                if (n < shown)
                {
                    sb.Append(to[j]);
                }
                else if (chars != null)
                {
                    sb.Append(chars[random.Next(chars.Length)]);
                }
                else
                {
                    return sb.Append(from.Length > shown ? from.Substring(shown) : "").ToString();
                }
                i = j + 1;
            }
            return sb.ToString();
        }

        // Index past any rich text tags starting at i.
        static int SkipTag(string s, int i, bool rich)
        {
            while (rich && i < s.Length && s[i] == '<')
            {
                int close = s.IndexOf('>', i);
                if (close < 0)
                {
                    break;
                }
                i = close + 1;
            }
            return i;
        }
    }
}
