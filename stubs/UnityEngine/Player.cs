// Stand-in for the Unity player loop (Unity engine): Player (stand-in only, not a Unity API) runs
// frames of script callbacks, coroutines and deferred destroys. Not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public static class Player
{
    public static bool quitRequested;
    internal static readonly List<Transform> roots = new List<Transform>();
    internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
    internal static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
    internal static readonly List<Object> destroys = new List<Object>();
    private static readonly List<Coroutine> coroutines = new List<Coroutine>();
    private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

    // Advances Time, finishes pending async loads, then runs Start, Update, LateUpdate,
    // coroutines (yield null, then WaitForEndOfFrame) and the destroys queued by Destroy.
    public static void Frame(float deltaTime)
    {
        Time.Advance(deltaTime);
        Input.NextFrame();
        // Each pending async load finishes at the start of the next frame, however large it is,
        // whereas in Unity a load can take several frames.
        foreach (var op in operations.ToArray()) op.Finish();
        operations.Clear();
        foreach (var mb in behaviours.ToArray())
        {
            if (mb.started || !mb.isOn || mb.destroyed) continue;
            mb.started = true;
            if (Call(mb, "Start") is IEnumerator e) StartCoroutine(mb, e);
        }
        foreach (var name in new[] { "Update", "LateUpdate" })
        {
            foreach (var mb in behaviours.ToArray()) if (mb.started && mb.isOn && !mb.destroyed) Call(mb, name);
        }
        // Coroutines resume here, after every LateUpdate, while Unity resumes a yield null after
        // Update and before LateUpdate.
        StepCoroutines(false);
        StepCoroutines(true);
        while (destroys.Count > 0)
        {
            var o = destroys[0];
            destroys.RemoveAt(0);
            Object.DestroyImmediate(o);
        }
    }

    // Destroys every object (OnDestroy runs), drops coroutines, loads and bundles; Time back to 0.
    public static void Reset()
    {
        foreach (var t in roots.ToArray()) Object.DestroyImmediate(t.gameObject);
        roots.Clear();
        behaviours.Clear();
        coroutines.Clear();
        destroys.Clear();
        operations.Clear();
        AssetBundle.UnloadAllAssetBundles(true);
        Time.Reset();
        Input.NextFrame();
        Input.NextFrame();
        quitRequested = false;
    }

    // Calls a script callback by name; an exception is logged as Unity does and the loop goes on.
    internal static object Call(MonoBehaviour mb, string name)
    {
        MethodInfo m;
        lock (methods)
        {
            if (!methods.TryGetValue((mb.GetType(), name), out m))
            {
                for (Type t = mb.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[(mb.GetType(), name)] = m;
            }
        }
        try
        {
            return m?.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return null;
        }
    }

    // Awake once the object is active, then OnEnable/OnDisable as active-and-enabled changes.
    internal static void Refresh(MonoBehaviour mb)
    {
        if (mb.destroyed || mb.m_GameObject == null) return;
        bool active = mb.m_GameObject.activeInHierarchy;
        if (active && !mb.awoken)
        {
            mb.awoken = true;
            Call(mb, "Awake");
            if (mb.destroyed) return;
        }
        if (active && mb.m_Enabled != mb.isOn) Call(mb, (mb.isOn = mb.m_Enabled) ? "OnEnable" : "OnDisable");
        else if (!active) Disable(mb);
    }

    internal static void Refresh(GameObject go)
    {
        foreach (var c in go.components.ToArray()) if (c is MonoBehaviour mb) Refresh(mb);
        foreach (var t in go.transform.children.ToArray()) Refresh(t.gameObject);
    }

    internal static void Kill(MonoBehaviour mb)
    {
        Disable(mb);
        if (mb.awoken) Call(mb, "OnDestroy");
        behaviours.Remove(mb);
    }

    internal static void Disable(MonoBehaviour mb)
    {
        if (!mb.isOn) return;
        mb.isOn = false;
        Call(mb, "OnDisable");
    }

    internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
    {
        if (owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
        {
            Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
            return null;
        }
        var co = new Coroutine { owner = owner };
        co.stack.Push(routine);
        coroutines.Add(co);
        Step(co);
        return co;
    }

    // A coroutine stops when its owner is destroyed or its object deactivated.
    private static void StepCoroutines(bool endOfFrame)
    {
        foreach (var co in coroutines.ToArray())
        {
            if (!co.done && (!Object.Alive(co.owner) || !co.owner.m_GameObject.activeInHierarchy)) co.done = true;
            if (co.done) continue;
            // Any yielded object other than these three resumes on the next frame, whatever it
            // asks for, whereas Unity waits out the seconds of a WaitForSeconds.
            bool ready = co.wait switch
            {
                WaitForEndOfFrame _ => endOfFrame,
                Coroutine c => !endOfFrame && c.done,
                AsyncOperation op => !endOfFrame && op.isDone,
                _ => !endOfFrame && co.frame < Time.frameCount,
            };
            if (ready) Step(co);
        }
        coroutines.RemoveAll(c => c.done);
    }

    // Runs the coroutine to its next yield; a yielded IEnumerator runs as a sub-coroutine.
    private static void Step(Coroutine co)
    {
        while (!co.done)
        {
            var top = co.stack.Peek();
            bool more;
            try
            {
                more = top.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                co.done = true;
                return;
            }
            if (!more)
            {
                co.stack.Pop();
                co.done = co.stack.Count == 0;
            }
            else if (top.Current is IEnumerator sub)
            {
                co.stack.Push(sub);
            }
            else
            {
                co.wait = top.Current;
                co.frame = Time.frameCount;
                return;
            }
        }
    }
}
