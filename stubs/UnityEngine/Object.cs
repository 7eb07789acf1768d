// Stand-in for UnityEngine (Unity engine): Object, GameObject, Component, Behaviour, MonoBehaviour,
// Instantiate/Destroy, attributes. Not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        private static int nextId;
        private readonly int id = ++nextId;
        internal bool destroyed;
        internal string m_Name = "";
        public HideFlags hideFlags;

        public string name
        {
            get { var c = this as Component; return c != null && c.m_GameObject != null ? c.m_GameObject.m_Name : m_Name; }
            set { var c = this as Component; if (c != null && c.m_GameObject != null) c.m_GameObject.m_Name = value; else m_Name = value; }
        }

        public int GetInstanceID() { return id; }
        public override int GetHashCode() { return id; }
        public override string ToString() { return destroyed ? "null" : name + " (" + GetType().FullName + ")"; }
        public override bool Equals(object other) { return (other == null || other is Object) && this == (Object)other; }

        internal static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b) { bool x = Alive(a), y = Alive(b); return x && y ? ReferenceEquals(a, b) : x == y; }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return Alive(o); }

        // Destroy happens at the end of the current (or next) Player.Frame, as in Unity.
        public static void Destroy(Object obj) { Destroy(obj, 0); }
        public static void Destroy(Object obj, float t) { if (Alive(obj)) Player.QueueDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { if (Alive(obj)) obj.DestroyNow(); }
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }
        public static void DontDestroyOnLoad(Object target) { }
        internal virtual void DestroyNow() { destroyed = true; }
        internal virtual Object CloneAsset() { return (Object)MemberwiseClone(); }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var r in Player.roots.ToArray())
            {
                var c = r.gameObject.GetComponentInChildren(typeof(T), false);
                if (c != null) return c as T;
            }
            return null;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original, null, true); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
        public static Object Instantiate(Object original) { return Instantiate(original, null, true); }
        public static Object Instantiate(Object original, Transform parent) { return Instantiate(original, parent, false); }

        // Clones a GameObject hierarchy (or a component's), remapping references inside it; other
        // objects (assets) are copied memberwise.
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
                if (kv.Key is Component src) CopyFields(src, (Component)kv.Value, map);
            }
            clone.m_Name = go.m_Name + "(Clone)";
            Transform t = clone.transform, ot = go.transform;
            if (parent == null || instantiateInWorldSpace)
            {
                t.localPosition = ot.position;
                t.localRotation = ot.rotation;
            }
            if (parent != null) t.SetParent(parent, instantiateInWorldSpace);
            Player.Refresh(clone);
            return map[original];
        }

        private static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Transform st)
            {
                ((Transform)dst).CopyFrom(st);
                return;
            }
            if (src is Behaviour sb) ((Behaviour)dst).m_Enabled = sb.m_Enabled;
            CopySerialized(src, dst, map);
        }

        // Unity serialisation: public or [SerializeField] fields of serialisable types, by value
        // (arrays, lists, [Serializable] classes), with UnityEngine.Object references remapped.
        private static void CopySerialized(object src, object dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Serialized(f)) continue;
                    f.SetValue(dst, Copy(f.GetValue(src), map));
                }
            }
        }

        private static bool Serialized(FieldInfo f)
        {
            return !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && CanSerialize(f.FieldType);
        }

        // As Unity's serialisation leaves them on a new component: no serialisable class field,
        // array or list is null (nested classes filled too, to a small depth).
        internal static void FillSerialized(object o, int depth)
        {
            for (Type t = o.GetType(); depth < 8 && t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type ft = f.FieldType;
                    if (!Serialized(f) || f.GetValue(o) != null || ft.IsValueType || ft == typeof(string) || typeof(Object).IsAssignableFrom(ft)) continue;
                    if (ft.IsArray)
                    {
                        f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
                    }
                    else if (!ft.IsAbstract && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                    {
                        var v = Activator.CreateInstance(ft, true);
                        if (!(v is IList)) FillSerialized(v, depth + 1);
                        f.SetValue(o, v);
                    }
                }
            }
        }

        private static bool CanSerialize(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && CanSerialize(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return CanSerialize(t.GetGenericArguments()[0]);
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System"));
        }

        private static object Copy(object v, Dictionary<Object, Object> map)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is Array a)
            {
                var n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), map), i);
                return n;
            }
            var r = Activator.CreateInstance(v.GetType(), true);
            if (v is IList l)
            {
                foreach (var e in l) ((IList)r).Add(Copy(e, map));
            }
            else
            {
                CopySerialized(v, r, map);
            }
            return r;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool m_Active = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            m_Name = name;
            var t = new Transform();
            Attach(t);
            t.SetParentRaw(null);
        }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var c in components) AddComponent(c);
        }
        private GameObject(string name, bool bare) { m_Name = name; }

        public Transform transform { get { return components.Count > 0 ? components[0] as Transform : null; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_Active; } }
        public bool activeInHierarchy { get { var p = transform?.m_Parent; return m_Active && !destroyed && (p == null || p.gameObject.activeInHierarchy); } }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            m_Active = value;
            Player.Refresh(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return ReplaceTransform(type);
            var c = (Component)Activator.CreateInstance(type, true);
            FillSerialized(c, 0);
            Attach(c);
            if (c is MonoBehaviour mb) Player.Refresh(mb);
            return c;
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb) Player.behaviours.Add(mb);
        }

        // AddComponent<RectTransform>() replaces the Transform in place, keeping parent, children,
        // sibling index and local position.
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
            n.localRotation = old.localRotation;
            n.localScale = old.localScale;
            n.localPosition = old.localPosition;
            components[0] = n;
            old.destroyed = true;
            return n;
        }

        public T GetComponent<T>() { foreach (var c in components) if (c is T t) return t; return default(T); }
        public Component GetComponent(Type type) { foreach (var c in components) if (type.IsInstanceOfType(c)) return c; return null; }
        public T[] GetComponents<T>() { var l = new List<T>(); foreach (var c in components) if (c is T t) l.Add(t); return l.ToArray(); }
        public Component[] GetComponents(Type type) { return components.FindAll(type.IsInstanceOfType).ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { var a = GetComponentsInChildren<T>(includeInactive); return a.Length > 0 ? a[0] : default(T); }
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (var c in GetComponentsInChildren<Component>(includeInactive)) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var l = new List<T>();
            Collect(l, includeInactive);
            return l.ToArray();
        }
        private void Collect<T>(List<T> l, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            l.AddRange(GetComponents<T>());
            foreach (var c in transform.children) c.gameObject.Collect(l, includeInactive);
        }
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.m_Parent) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default(T);
        }

        // Calls the named method (no argument, or one) on every MonoBehaviour here.
        public void SendMessage(string methodName) { SendMessage(methodName, null); }
        public void SendMessage(string methodName, object value)
        {
            bool found = false;
            foreach (var c in components.ToArray())
            {
                if (!(c is MonoBehaviour mb)) continue;
                for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    var m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                    if (m == null) continue;
                    found = true;
                    var ps = m.GetParameters().Length;
                    Player.Invoke(mb, m, ps == 0 ? null : new object[] { value });
                    break;
                }
            }
            if (!found) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // Path search: "a/b/c" matches an object named a (a root with a leading '/'), then its
        // descendants by name; a plain name matches any active object.
        public static GameObject Find(string name)
        {
            bool fromRoot = name.StartsWith("/");
            var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
            var stack = new List<Transform>(Player.roots);
            for (int i = 0; i < stack.Count; i++)
            {
                var t = stack[i];
                if (!t.gameObject.activeInHierarchy) continue;
                if (t.name == parts[0])
                {
                    var r = parts.Length == 1 ? t : t.Find(parts[1]);
                    if (r != null && r.gameObject.activeInHierarchy) return r.gameObject;
                }
                if (!fromRoot) stack.AddRange(t.children);
            }
            return null;
        }

        internal GameObject CloneTree(Dictionary<Object, Object> map)
        {
            var g = new GameObject(m_Name, true);
            g.m_Active = m_Active;
            g.tag = tag;
            g.layer = layer;
            map[this] = g;
            foreach (var c in components)
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(n);
                map[c] = n;
            }
            g.transform.SetParentRaw(null);
            foreach (var child in transform.children)
            {
                child.gameObject.CloneTree(map).transform.SetParentRaw(g.transform);
            }
            return g;
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            var comps = components.ToArray();
            foreach (var c in comps) if (c is MonoBehaviour mb) Player.Disable(mb);
            foreach (var c in comps) if (c is MonoBehaviour mb && mb.awoken) Player.Call(mb, "OnDestroy");
            foreach (var child in transform.children.ToArray()) child.gameObject.DestroyNow();
            transform.Detach();
            foreach (var c in comps)
            {
                c.destroyed = true;
                if (c is MonoBehaviour mb) Player.behaviours.Remove(mb);
            }
            destroyed = true;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject?.transform; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
        public void SendMessage(string methodName, object value = null) { m_GameObject.SendMessage(methodName, value); }

        internal override void DestroyNow()
        {
            if (destroyed || this is Transform) return;
            if (this is MonoBehaviour mb)
            {
                Player.Disable(mb);
                if (mb.awoken) Player.Call(mb, "OnDestroy");
                Player.behaviours.Remove(mb);
            }
            m_GameObject?.components.Remove(this);
            destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        public bool enabled
        {
            get { return m_Enabled; }
            set { if (m_Enabled == value) return; m_Enabled = value; if (this is MonoBehaviour mb) Player.Refresh(mb); }
        }
        public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; } }
    }

    // Script callbacks (Awake, Start, Update, LateUpdate, OnEnable, OnDisable, OnDestroy) are
    // found by name and called by Player.
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, isOn, started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Player.StartCoroutine(this, routine); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopCoroutine(IEnumerator routine) { Player.StopCoroutines(this, routine); }
        public void StopAllCoroutines() { Player.StopCoroutines(this, null); }
        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int frame;
        internal float until;
        internal bool done;
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { componentMenu = menuName; }
        public AddComponentMenu(string menuName, int order) : this(menuName) { componentOrder = order; }
        public string componentMenu { get; }
        public int componentOrder { get; }
    }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
