/*
 * Builds one animator per serialized config in Awake and, while running, advances each one every
 * frame to drive this object's position, scale, rotation or CanvasGroup alpha. Move, scale and
 * alpha effects ping-pong between a and b, spending time seconds on each leg, while rotate spins
 * continuously. start and stop reset each animator's clock and apply its first pose at once,
 * whereas pause and resume only toggle the running flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class UILoopEffect : MonoBehaviour
{
    [System.Serializable]
    public class Config
    {
        public enum Type
        {
            Unknown = 0,
            MoveX   = 1,
            MoveY   = 2,
            Scale   = 3,
            Rotate  = 4,
            Alpha   = 5,
        }
        public Type type;
        public float a;
        public float b;
        public float time = 1f;
    }

    /// <summary>
    /// Shared state: t is elapsed seconds and s is the length of one leg, taken from config.time.
    /// The base onUpdate does nothing, so unknown types stay still.
    /// </summary>
    private class Animator
    {
        public RectTransform rt;
        public CanvasGroup cg;
        public float a;
        public float b;
        public float t;
        public float s;

        public void update(float dt)
        {
            t += dt;
            onUpdate();
        }

        public virtual void onUpdate()
        {
        }
    }

    private class MoveXAnimator : Animator
    {
        private float src;
        public MoveXAnimator(float sx) : base()
        {
            src = sx;
        }

        public override void onUpdate()
        {
            // Folds t into a two-leg cycle that rises over the first leg and falls over the
            // second. Example with s 1 at t 1.5: x is 1.5, past s, so the ratio is (2 - 1.5) / 1 =
            // 0.5, halfway back from b to a.
            float l = s * 2;
            float x = t - Mathf.Floor(t / l) * l;
            x = Mathf.Lerp(a, b, (x < s ? x : (l - x)) / s);
            // The offset is added to the x captured in Awake, so the object swings about its
            // starting position instead of drifting.
            rt.anchoredPosition = new Vector2(src + x, rt.anchoredPosition.y);
        }
    }

    private class MoveYAnimator : Animator
    {
        private float src;
        public MoveYAnimator(float sy) : base()
        {
            src = sy;
        }

        public override void onUpdate()
        {
            float l = s * 2;
            float y = t - Mathf.Floor(t / l) * l;
            y = Mathf.Lerp(a, b, (y < s ? y : (l - y)) / s);
            rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, src + y);
        }
    }

    private class ScaleAnimator : Animator
    {
        public override void onUpdate()
        {
            float l = s * 2;
            float x = t - Mathf.Floor(t / l) * l;
            x = Mathf.Lerp(a, b, (x < s ? x : (l - x)) / s);
            // z scale is kept at 1 while x and y follow the same value.
            rt.localScale = new Vector3(x, x, 1);
        }
    }

    private class RotateAnimator : Animator
    {
        public override void onUpdate()
        {
            // Turns at (b - a) / s degrees per second on top of the current rotation, so resetting
            // t in start or stop does not restore the starting angle.
            rt.localRotation *= Quaternion.Euler(0, 0, (b - a) * Time.deltaTime / s);
        }
    }

    private class AlphaAnimator : Animator
    {
        public override void onUpdate()
        {
            float l = s * 2;
            float x = t - Mathf.Floor(t / l) * l;
            x = Mathf.Lerp(a, b, (x < s ? x : (l - x)) / s);
            cg.alpha = x;
        }
    }

    [SerializeField]
    public Config[] configs;

    List<Animator> animators = new List<Animator>();

    bool running = true;

    void Awake()
    {
        RectTransform rt = GetComponent<RectTransform>();
        CanvasGroup cg = GetComponent<CanvasGroup>();
        for (int i = 0; i != configs.Length; ++i) {
            Config config = configs[i];
            Animator animator = null;
            switch (config.type)
            {
                case Config.Type.MoveX:
                    // Move animators capture the starting anchored position once, here.
                    animator = new MoveXAnimator(rt.anchoredPosition.x);
                    break;
                case Config.Type.MoveY:
                    animator = new MoveYAnimator(rt.anchoredPosition.y);
                    break;
                case Config.Type.Scale:
                    animator = new ScaleAnimator();
                    break;
                case Config.Type.Rotate:
                    animator = new RotateAnimator();
                    break;
                case Config.Type.Alpha:
                    animator = new AlphaAnimator();
                    break;
                default:
                    animator = new Animator();
                    break;
            }
            animator.a = config.a;
            animator.b = config.b;
            animator.t = 0;
            animator.s = config.time;
            animator.rt = rt;
            animator.cg = cg;
            animators.Add(animator);
        }
        running = true;
    }

    public void start()
    {
        foreach (var animator in animators)
        {
            animator.t = 0;
            animator.onUpdate();
        }
        running = true;
    }

    public void stop()
    {
        // Puts each effect at its pose for t 0, which is a for the ping-pong kinds, and leaves it
        // there.
        foreach (var animator in animators)
        {
            animator.t = 0;
            animator.onUpdate();
        }
        running = false;
    }

    public void pause()
    {
        running = false;
    }

    public void resume()
    {
        running = true;
    }

    void Update()
    {
        if (!running)
        {
            return;
        }
        float dt = Time.deltaTime;
        foreach (var animator in animators)
        {
            animator.update(dt);
        }
    }
}
