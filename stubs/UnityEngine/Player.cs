// Stand-in for the Unity player loop (Unity engine): Player.Frame runs one frame of script
// callbacks, coroutines and deferred destroys. Stand-in only; not a Unity API. Not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Player
    {
        public static bool quitRequested;
        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // Advances Time, finishes pending async loads, then runs Start, Update, LateUpdate,
        // coroutines (yield null, then WaitForEndOfFrame) and the queued destroys.
        public static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            Input.NextFrame();
            foreach (var op in operations.ToArray()) op.Finish();
            operations.Clear();
            foreach (var mb in behaviours.ToArray())
            {
                if (mb.started || !mb.isOn || mb.destroyed) continue;
                mb.started = true;
                if (Call(mb, "Start") is IEnumerator e) StartCoroutine(mb, e);
            }
            foreach (var mb in behaviours.ToArray()) if (mb.started && mb.isOn && !mb.destroyed) Call(mb, "Update");
            foreach (var mb in behaviours.ToArray()) if (mb.started && mb.isOn && !mb.destroyed) Call(mb, "LateUpdate");
            StepCoroutines(false);
            StepCoroutines(true);
            for (bool any = true; any;)
            {
                any = false;
                foreach (var kv in destroys.ToArray())
                {
                    if (kv.Value > Time.time) continue;
                    destroys.Remove(kv);
                    Object.DestroyImmediate(kv.Key);
                    any = true;
                }
            }
        }

        // Destroys every object (OnDestroy runs), drops coroutines, loads and bundles, and sets
        // Time back to 0.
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
            Input.Reset();
            quitRequested = false;
        }

        internal static void QueueDestroy(Object obj, float t) { destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }

        internal static MethodInfo Method(Type type, string name)
        {
            lock (methods)
            {
                if (methods.TryGetValue((type, name), out var m)) return m;
                for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                return methods[(type, name)] = m;
            }
        }

        // Calls a script callback by name; an exception is logged as Unity does and swallowed.
        internal static object Call(MonoBehaviour mb, string name)
        {
            var m = Method(mb.GetType(), name);
            return m == null ? null : Invoke(mb, m, null);
        }

        internal static object Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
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
            bool on = active && mb.m_Enabled;
            if (on == mb.isOn) return;
            mb.isOn = on;
            Call(mb, on ? "OnEnable" : "OnDisable");
        }

        internal static void Refresh(GameObject go)
        {
            if (go == null) return;
            foreach (var c in go.components.ToArray()) if (c is MonoBehaviour mb) Refresh(mb);
            foreach (var t in go.transform.children.ToArray()) Refresh(t.gameObject);
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (!mb.isOn) return;
            mb.isOn = false;
            Call(mb, "OnDisable");
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in coroutines)
            {
                if (co.owner == owner && (routine == null || co.stack.ToArray()[co.stack.Count - 1] == routine)) co.done = true;
            }
        }

        private static void StepCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (!Object.Alive(co.owner) || !co.owner.m_GameObject.activeInHierarchy)
                {
                    co.done = true;
                    continue;
                }
                if (endOfFrame ? co.wait is WaitForEndOfFrame : Ready(co)) Step(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        private static bool Ready(Coroutine co)
        {
            switch (co.wait)
            {
                case WaitForEndOfFrame _: return false;
                case WaitForSeconds _: return Time.time >= co.until;
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone;
                default: return co.frame < Time.frameCount;
            }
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
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                object cur = top.Current;
                if (cur is IEnumerator sub)
                {
                    co.stack.Push(sub);
                    continue;
                }
                co.wait = cur;
                co.frame = Time.frameCount;
                if (cur is WaitForSeconds w) co.until = Time.time + w.seconds;
                return;
            }
        }
    }
}
