// Stand-in for UnityEngine.UI.ScrollRect and Slider (Unity UI package). ScrollRect: content moved
// by code raises onValueChanged with normalizedPosition in the next LateUpdate (no drag handling:
// nothing delivers drags here). Positions assume content is a child of the viewport.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        private RectTransform prevContent;
        private Vector2 prevPosition;

        private RectTransform viewRect { get { return viewport != null ? viewport : GetComponent<RectTransform>(); } }

        protected override void OnEnable()
        {
            prevContent = content;
            prevPosition = content != null ? content.anchoredPosition : Vector2.zero;
        }

        protected virtual void LateUpdate()
        {
            if (content != prevContent)
            {
                OnEnable();
                return;
            }
            // Only a change of anchoredPosition raises the event here; Unity's ScrollRect also
            // raises it when the content's or the view's bounds change.
            if (content != null && content.anchoredPosition != prevPosition)
            {
                prevPosition = content.anchoredPosition;
                onValueChanged.Invoke(normalizedPosition);
            }
        }

        // Content's rect min corner in its parent's (the view's) space.
        private Vector2 ContentMin()
        {
            var p = content.parent as RectTransform;
            Rect pr = p != null ? p.rect : new Rect(0, 0, 0, 0);
            Rect cr = content.rect;
            Vector2 a0 = content.anchorMin, a1 = content.anchorMax, pv = content.pivot, ap = content.anchoredPosition;
            // Ignores the content's scale and rotation, which Unity's ScrollRect takes in through
            // the content's bounds in view space.
            float x = pr.xMin + (a0.x + (a1.x - a0.x) * pv.x) * pr.width + ap.x - pv.x * cr.width;
            float y = pr.yMin + (a0.y + (a1.y - a0.y) * pv.y) * pr.height + ap.y - pv.y * cr.height;
            return new Vector2(x, y);
        }

        // 0 when content's left/bottom edge is at the view's, 1 at the right/top edge.
        private float GetNormalized(int axis)
        {
            if (content == null)
            {
                return 0;
            }
            float viewMin = axis == 0 ? viewRect.rect.xMin : viewRect.rect.yMin;
            float viewSize = axis == 0 ? viewRect.rect.width : viewRect.rect.height;
            float contentMin = axis == 0 ? ContentMin().x : ContentMin().y;
            float contentSize = axis == 0 ? content.rect.width : content.rect.height;
            if (contentSize <= viewSize)
            {
                return viewMin > contentMin ? 1 : 0;
            }
            return (viewMin - contentMin) / (contentSize - viewSize);
        }

        public Vector2 normalizedPosition
        {
            // Read-only here; Unity's ScrollRect also lets code set it.
            get { return new Vector2(GetNormalized(0), GetNormalized(1)); }
        }
    }

    public class Slider : UIBehaviour
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float m_MinValue = 0;
        [SerializeField] private float m_MaxValue = 1;
        [SerializeField] protected float m_Value;
        public SliderEvent onValueChanged = new SliderEvent();

        public virtual float value
        {
            get { return m_Value; }
            set { Set(value, true); }
        }

        protected virtual void Set(float input, bool sendCallback)
        {
            // No wholeNumbers rounding and no fill or handle update here, unlike Unity's Slider.
            float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (v == m_Value)
            {
                return;
            }
            m_Value = v;
            if (sendCallback)
            {
                onValueChanged.Invoke(v);
            }
        }
    }
}
