// Stand-in for UnityEngine (Unity engine): Object, GameObject, Component, Behaviour, MonoBehaviour,
// Instantiate/Destroy, coroutine handles, attributes. Not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    internal bool destroyed;
    internal string m_Name = "";

    public string name
    {
        get => this is Component c && c.m_GameObject != null ? c.m_GameObject.m_Name : m_Name;
        set { if (this is Component c && c.m_GameObject != null) c.m_GameObject.m_Name = value; else m_Name = value; }
    }

    public override string ToString() => destroyed ? "null" : name + " (" + GetType().FullName + ")";
    public override bool Equals(object other) => (other == null || other is Object) && this == (Object)other;

    // Unity's null: a destroyed object compares equal to null.
    internal static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
    public static bool operator ==(Object a, Object b) { bool x = Alive(a), y = Alive(b); return x && y ? ReferenceEquals(a, b) : x == y; }
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => Alive(o);

    // Destroy happens at the end of the current (or next) Player.Frame.
    public static void Destroy(Object obj) { if (Alive(obj)) Player.destroys.Add(obj); }
    public static void DestroyImmediate(Object obj) { if (Alive(obj)) obj.DestroyNow(); }
    internal virtual void DestroyNow() => destroyed = true;
    internal virtual Object CloneAsset() => (Object)MemberwiseClone();

    public static T Instantiate<T>(T original) where T : Object => (T)Instantiate(original, null, true);

    // A GameObject (or a component's) is cloned with its hierarchy, references inside it remapped;
    // other objects are copied memberwise.
    public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
    {
        if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
        GameObject go = original as GameObject ?? (original as Component)?.gameObject;
        if (go == null)
        {
            var a = original.CloneAsset();
            a.m_Name = original.m_Name + "(Clone)";
            return a;
        }
        var map = new Dictionary<Object, Object>();
        GameObject clone = go.CloneTree(map);
        foreach (var kv in map)
        {
            if (kv.Key is Transform st) ((Transform)kv.Value).CopyFrom(st);
            else if (kv.Key is Component c) Serializer.Copy(c, kv.Value, map);
        }
        clone.m_Name = go.m_Name + "(Clone)";
        Transform t = clone.transform;
        if (parent == null || instantiateInWorldSpace)
        {
            t.localPosition = go.transform.position;
            t.localRotation = go.transform.rotation;
        }
        if (parent != null) t.SetParent(parent, instantiateInWorldSpace);
        Player.Refresh(clone);
        return map[original];
    }
}

// Unity serialisation as far as cloning needs it: public or [SerializeField] fields of
// serialisable types, by value (arrays, lists, [Serializable] classes), with references to
// UnityEngine objects remapped; and a serialised field is never left null.
internal static class Serializer
{
    private static IEnumerable<FieldInfo> Fields(Type type)
    {
        for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
        {
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Can(f.FieldType)) yield return f;
            }
        }
    }

    private static bool Can(Type t) => t.IsArray ? t.GetArrayRank() == 1 && Can(t.GetElementType()) : IsList(t) ? Can(t.GetGenericArguments()[0])
        : t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsClass(t);
    private static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
    private static bool IsClass(Type t) => t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
        && !(t.Namespace ?? "").StartsWith("System") && t.GetConstructor(Type.EmptyTypes) != null;

    internal static void Copy(object src, object dst, Dictionary<Object, Object> map)
    {
        if (dst is Behaviour b) b.m_Enabled = ((Behaviour)src).m_Enabled;
        foreach (var f in Fields(src.GetType())) f.SetValue(dst, Value(f.GetValue(src), map));
    }

    private static object Value(object v, Dictionary<Object, Object> map)
    {
        if (v == null || v is string || v.GetType().IsValueType) return v;
        if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
        if (v is Array a)
        {
            var n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
            for (int i = 0; i < a.Length; i++) n.SetValue(Value(a.GetValue(i), map), i);
            return n;
        }
        var r = Activator.CreateInstance(v.GetType());
        if (v is IList l) foreach (var e in l) ((IList)r).Add(Value(e, map));
        else Copy(v, r, map);
        return r;
    }

    internal static void Fill(object obj, int depth = 0)
    {
        foreach (var f in Fields(obj.GetType()))
        {
            Type t = f.FieldType;
            if (f.GetValue(obj) != null || typeof(Object).IsAssignableFrom(t) || depth > 7) continue;
            var v = t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Activator.CreateInstance(t);
            if (IsClass(t)) Fill(v, depth + 1);
            f.SetValue(obj, v);
        }
    }
}

public sealed class GameObject : Object
{
    internal readonly List<Component> components = new List<Component>();
    internal bool m_Active = true;

    public GameObject(string name) : this(name, true) => Attach(new Transform()).SetParentRaw(null);
    private GameObject(string name, bool bare) => m_Name = name;

    public Transform transform => components.Count > 0 ? components[0] as Transform : null;
    public bool activeSelf => m_Active;

    // What the native side's UnitySendMessage reaches: each script's method of that name.
    public void SendMessage(string methodName, object value)
    {
        // A method name that no script has is skipped here without a word. With its default
        // RequireReceiver option, Unity's SendMessage logs an error for that case.
        foreach (var c in components.ToArray())
        {
            var m = c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (!(c is MonoBehaviour) || m == null) continue;
            try { m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { value }, null); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
    public bool activeInHierarchy { get { var p = transform?.m_Parent; return m_Active && !destroyed && (p == null || p.gameObject.activeInHierarchy); } }

    public void SetActive(bool value)
    {
        if (m_Active == value) return;
        m_Active = value;
        Player.Refresh(this);
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public Component AddComponent(Type type)
    {
        if (typeof(Transform).IsAssignableFrom(type)) return ReplaceTransform(type);
        var c = Attach((Component)Activator.CreateInstance(type, true));
        Serializer.Fill(c);
        if (c is MonoBehaviour mb) Player.Refresh(mb);
        return c;
    }

    internal T Attach<T>(T c) where T : Component
    {
        c.m_GameObject = this;
        components.Add(c);
        if (c is MonoBehaviour mb) Player.behaviours.Add(mb);
        return c;
    }

    // AddComponent<RectTransform>() replaces the Transform in place (parent, children, sibling
    // index and local position kept).
    private Component ReplaceTransform(Type type)
    {
        Transform old = transform;
        if (old.GetType() == type) return old;
        var n = (Transform)Activator.CreateInstance(type, true);
        n.m_GameObject = this;
        n.m_Parent = old.m_Parent;
        n.children.AddRange(old.children);
        foreach (var c in n.children) c.m_Parent = n;
        var sib = old.Siblings;
        sib[sib.IndexOf(old)] = n;
        n.CopyFrom(old);
        n.localPosition = old.localPosition;
        components[0] = n;
        old.destroyed = true;
        return n;
    }

    public T GetComponent<T>() { foreach (var c in components) if (c is T t) return t; return default; }
    public T[] GetComponents<T>() { var l = new List<T>(); foreach (var c in components) if (c is T t) l.Add(t); return l.ToArray(); }

    // "a/b/c": an active object named a, then its descendants by name.
    public static GameObject Find(string name)
    {
        var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
        var all = new List<Transform>(Player.roots);
        for (int i = 0; i < all.Count; i++)
        {
            var t = all[i];
            if (!t.gameObject.activeInHierarchy) continue;
            var r = t.name != parts[0] ? null : parts.Length == 1 ? t : t.Find(parts[1]);
            if (r != null && r.gameObject.activeInHierarchy) return r.gameObject;
            all.AddRange(t.children);
        }
        return null;
    }

    internal GameObject CloneTree(Dictionary<Object, Object> map)
    {
        var g = new GameObject(m_Name, true) { m_Active = m_Active };
        map[this] = g;
        foreach (var c in components) map[c] = g.Attach((Component)Activator.CreateInstance(c.GetType(), true));
        g.transform.SetParentRaw(null);
        foreach (var child in transform.children) child.gameObject.CloneTree(map).transform.SetParentRaw(g.transform);
        return g;
    }

    internal override void DestroyNow()
    {
        if (destroyed) return;
        foreach (var c in components.ToArray()) c.DestroyNow();
        foreach (var child in transform.children.ToArray()) child.gameObject.DestroyNow();
        transform.Detach();
        transform.destroyed = destroyed = true;
    }
}

public class Component : Object
{
    internal GameObject m_GameObject;
    public GameObject gameObject => m_GameObject;
    public Transform transform => m_GameObject?.transform;
    public T GetComponent<T>() => m_GameObject.GetComponent<T>();
    public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();

    internal override void DestroyNow()
    {
        // Destroying a Transform does nothing here and gives no message. Unity refuses it and logs
        // an error; the Transform goes only with its GameObject.
        if (destroyed || this is Transform) return;
        if (this is MonoBehaviour mb) Player.Kill(mb);
        m_GameObject?.components.Remove(this);
        destroyed = true;
    }
}

public class Behaviour : Component
{
    internal bool m_Enabled = true;
    public bool enabled
    {
        get => m_Enabled;
        set { if (m_Enabled == value) return; m_Enabled = value; if (this is MonoBehaviour mb) Player.Refresh(mb); }
    }
    public bool isActiveAndEnabled => m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy;
}

// Script callbacks (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy) are found
// by name and called by Player.
public class MonoBehaviour : Behaviour
{
    internal bool awoken, isOn, started;
    public Coroutine StartCoroutine(IEnumerator routine) => Player.StartCoroutine(this, routine);
}

public class YieldInstruction { }
public sealed class WaitForEndOfFrame : YieldInstruction { }

public sealed class Coroutine : YieldInstruction
{
    internal MonoBehaviour owner;
    internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
    internal object wait;
    internal int frame;
    internal bool done;
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute { }

[AttributeUsage(AttributeTargets.Class)]
public sealed class AddComponentMenu : Attribute
{
    public AddComponentMenu(string menuName) { }
}
