// Stand-in for UnityEngine (Unity engine): Transform, RectTransform, RectTransformUtility, and the
// plain components CanvasGroup, Camera, PolygonCollider2D. Not the real engine.
using System.Collections.Generic;

namespace UnityEngine;

public class Transform : Component
{
    internal Transform m_Parent;
    internal readonly List<Transform> children = new List<Transform>();
    internal Vector3 m_Pos;
    internal Quaternion m_Rot = Quaternion.identity;
    internal Vector3 m_Scale = new Vector3(1, 1, 1);

    internal Transform() { }

    internal List<Transform> Siblings => m_Parent != null ? m_Parent.children : Player.roots;

    // Moves this transform under p (or to the roots) as last sibling, keeping local values.
    internal void SetParentRaw(Transform p)
    {
        Detach();
        m_Parent = p;
        Siblings.Add(this);
    }

    internal void Detach()
    {
        Siblings.Remove(this);
        m_Parent = null;
    }

    internal virtual void CopyFrom(Transform o)
    {
        m_Pos = o.m_Pos;
        m_Rot = o.m_Rot;
        m_Scale = o.m_Scale;
    }

    public Transform parent => m_Parent;
    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];

    public void SetAsLastSibling()
    {
        Siblings.Remove(this);
        Siblings.Add(this);
    }

    public void SetParent(Transform p, bool worldPositionStays)
    {
        if (p == m_Parent) return;
        for (var q = p; q != null; q = q.m_Parent) if (q == this) return;
        Vector3 wp = position, ws = lossyScale;
        Quaternion wr = rotation;
        SetParentRaw(p);
        if (worldPositionStays)
        {
            rotation = wr;
            localScale = p == null ? ws : Div(ws, p.lossyScale);
            position = wp;
        }
        Player.Refresh(gameObject);
    }

    // "a/b" walks children by name, inactive ones included.
    public Transform Find(string n)
    {
        Transform t = this;
        foreach (var part in n.Split('/'))
        {
            if (part.Length > 0) t = t.children.Find(c => c.name == part);
            if (t == null) return null;
        }
        return t;
    }

    public virtual Vector3 localPosition { get => m_Pos; set => m_Pos = value; }
    public Quaternion localRotation { get => m_Rot; set => m_Rot = value; }
    public Vector3 localScale { get => m_Scale; set => m_Scale = value; }
    /// <summary>
    /// Read-only in this stub; Unity's Transform lets both localEulerAngles and eulerAngles be set.
    /// </summary>
    public Vector3 localEulerAngles => m_Rot.eulerAngles;
    public Vector3 eulerAngles => rotation.eulerAngles;
    public Quaternion rotation
    {
        get => m_Parent == null ? m_Rot : m_Parent.rotation * m_Rot;
        set => m_Rot = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
    }
    public Vector3 position
    {
        get => m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition);
        set => localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
    }
    public Vector3 lossyScale => m_Parent == null ? m_Scale : Vector3.Scale(m_Parent.lossyScale, m_Scale);

    public Vector3 TransformPoint(Vector3 p)
    {
        p = localPosition + m_Rot * Vector3.Scale(m_Scale, p);
        return m_Parent == null ? p : m_Parent.TransformPoint(p);
    }

    public Vector3 InverseTransformPoint(Vector3 p)
    {
        if (m_Parent != null) p = m_Parent.InverseTransformPoint(p);
        return Div(Quaternion.Inverse(m_Rot) * (p - localPosition), m_Scale);
    }

    private static float Div(float a, float b) => b == 0 ? 0 : a / b;
    private static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(Div(a.x, b.x), Div(a.y, b.y), Div(a.z, b.z));
}

// rect: size = sizeDelta + (anchorMax - anchorMin) * parent size (a root's size is its sizeDelta).
// localPosition is derived: the anchor reference point in the parent's rect plus anchoredPosition.
public sealed class RectTransform : Transform
{
    public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
    public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
    public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
    public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
    public Vector2 anchoredPosition { get; set; }

    public Rect rect
    {
        get
        {
            var p = m_Parent as RectTransform;
            Vector2 s = sizeDelta + Vector2.Scale(anchorMax - anchorMin, p == null ? Vector2.zero : p.rect.size);
            return new Rect(-pivot.x * s.x, -pivot.y * s.y, s.x, s.y);
        }
    }

    private Vector2 AnchorReference()
    {
        if (!(m_Parent is RectTransform p)) return Vector2.zero;
        Rect r = p.rect;
        return new Vector2(r.xMin + r.width * Mathf.Lerp(anchorMin.x, anchorMax.x, pivot.x), r.yMin + r.height * Mathf.Lerp(anchorMin.y, anchorMax.y, pivot.y));
    }

    public override Vector3 localPosition
    {
        get { Vector2 o = AnchorReference() + anchoredPosition; return new Vector3(o.x, o.y, m_Pos.z); }
        set { anchoredPosition = (Vector2)value - AnchorReference(); m_Pos.z = value.z; }
    }

    internal override void CopyFrom(Transform o)
    {
        base.CopyFrom(o);
        if (!(o is RectTransform r)) return;
        anchorMin = r.anchorMin;
        anchorMax = r.anchorMax;
        pivot = r.pivot;
        sizeDelta = r.sizeDelta;
        anchoredPosition = r.anchoredPosition;
    }
}

// No cameras render here: a screen point is taken as a world point (an overlay canvas).
public static class RectTransformUtility
{
    /// <summary>
    /// Ignores cam and always returns true; Unity's version casts a ray and returns false when it
    /// misses the rectangle's plane.
    /// </summary>
    public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
    {
        localPoint = rect.InverseTransformPoint(screenPoint);
        return true;
    }
}

/// <summary>
/// Only alpha here; Unity's CanvasGroup also has interactable, blocksRaycasts and
/// ignoreParentGroups.
/// </summary>
public sealed class CanvasGroup : Behaviour
{
    [field: SerializeField] public float alpha { get; set; } = 1;
}

/// <summary>
/// Has no members in this stub, unlike Unity's Camera.
/// </summary>
public sealed class Camera : Behaviour { }

/// <summary>
/// Derives from Behaviour and has only points here; Unity's PolygonCollider2D is a Collider2D with
/// paths, offset and more.
/// </summary>
public sealed class PolygonCollider2D : Behaviour
{
    [field: SerializeField] public Vector2[] points { get; set; } = new Vector2[0];
}
