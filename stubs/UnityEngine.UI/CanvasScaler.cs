// Stand-in for UnityEngine.UI.CanvasScaler (Unity UI package). No Canvas here: the scaler sets the
// RectTransform on its own object to the canvas size, anchors at (0,0) as for a root canvas, on
// enable, each Update, and when matchWidthOrHeight is assigned. Always ScaleWithScreenSize with a
// 720x1280 portrait reference (the game's design size), matching width (0) by default.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] private Vector2 m_ReferenceResolution = new Vector2(720, 1280);
        [SerializeField] private float m_MatchWidthOrHeight = 0;

        public float matchWidthOrHeight { get { return m_MatchWidthOrHeight; } set { m_MatchWidthOrHeight = value; Handle(); } }

        protected override void OnEnable()
        {
            Handle();
        }

        protected virtual void Update()
        {
            Handle();
        }

        protected virtual void Handle()
        {
            var rt = GetComponent<RectTransform>();
            float w = Screen.width, h = Screen.height;
            if (rt == null || w <= 0 || h <= 0)
            {
                return;
            }
            float lw = Mathf.Log(w / m_ReferenceResolution.x, 2);
            float lh = Mathf.Log(h / m_ReferenceResolution.y, 2);
            float s = Mathf.Lerp(lw, lh, m_MatchWidthOrHeight);
            float scaleFactor = Mathf.Pow(2, s);
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.zero;
            rt.sizeDelta = new Vector2(w / scaleFactor, h / scaleFactor);
        }
    }
}
