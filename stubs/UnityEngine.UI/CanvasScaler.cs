// Stand-in for UnityEngine.UI.CanvasScaler (Unity UI package). No Canvas here: the scaler sets the
// RectTransform on its own object to the canvas size, anchors at (0,0) as for a root canvas, on
// enable, each Update, and when any of its settings is assigned. Stand-in default: ScaleWithScreenSize
// with a 720x1280 portrait reference (the game's design size), matching width (0).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode
        {
            ConstantPixelSize,
            ScaleWithScreenSize,
            ConstantPhysicalSize,
        }

        [SerializeField] private ScaleMode m_UiScaleMode = ScaleMode.ScaleWithScreenSize;
        [SerializeField] private Vector2 m_ReferenceResolution = new Vector2(720, 1280);
        [SerializeField] private float m_MatchWidthOrHeight = 0;
        [SerializeField] private float m_ScaleFactor = 1;

        public ScaleMode uiScaleMode { get { return m_UiScaleMode; } set { m_UiScaleMode = value; Handle(); } }
        public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; Handle(); } }
        public float matchWidthOrHeight { get { return m_MatchWidthOrHeight; } set { m_MatchWidthOrHeight = value; Handle(); } }
        // ConstantPixelSize's factor; in ScaleWithScreenSize it reads back the computed factor.
        public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = Mathf.Max(0.01f, value); Handle(); } }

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
            if (m_UiScaleMode == ScaleMode.ScaleWithScreenSize)
            {
                float lw = Mathf.Log(w / m_ReferenceResolution.x, 2);
                float lh = Mathf.Log(h / m_ReferenceResolution.y, 2);
                float s = Mathf.Lerp(lw, lh, m_MatchWidthOrHeight);
                m_ScaleFactor = Mathf.Pow(2, s);
            }
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.zero;
            rt.sizeDelta = new Vector2(w / m_ScaleFactor, h / m_ScaleFactor);
        }
    }
}
