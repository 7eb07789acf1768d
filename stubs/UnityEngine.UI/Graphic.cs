// Stand-in for UnityEngine.UI (Unity UI package): Graphic, MaskableGraphic, Image, Text. Nothing is
// drawn; a graphic builds its mesh on demand (stand-in GetVertices/Rebuild) so tests can read it.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] protected Material m_Material;
        private RectTransform m_RectTransform;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        // A Material of this graphic's own, made on first access (the stand-in has no shared default).
        public virtual Material material
        {
            get
            {
                if (m_Material == null)
                {
                    m_Material = new Material(Shader.Find("UI/Default"));
                }
                return m_Material;
            }
        }

        public RectTransform rectTransform
        {
            get
            {
                if (m_RectTransform == null)
                {
                    m_RectTransform = GetComponent<RectTransform>();
                }
                return m_RectTransform;
            }
        }

        public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
        {
            return true;
        }

        // Default mesh: one quad over the rect, in the graphic's colour.
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            Rect r = rectTransform != null ? rectTransform.rect : new Rect(0, 0, 0, 0);
            AddQuad(vh, r.xMin, r.yMax, r.xMax, r.yMin, color);
        }

        // Quad corners: top-left, top-right, bottom-right, bottom-left.
        protected static void AddQuad(VertexHelper vh, float x0, float yTop, float x1, float yBottom, Color32 c)
        {
            var q = new UIVertex[4];
            q[0] = Vert(new Vector3(x0, yTop, 0), c, new Vector2(0, 1));
            q[1] = Vert(new Vector3(x1, yTop, 0), c, new Vector2(1, 1));
            q[2] = Vert(new Vector3(x1, yBottom, 0), c, new Vector2(1, 0));
            q[3] = Vert(new Vector3(x0, yBottom, 0), c, new Vector2(0, 0));
            vh.AddUIVertexQuad(q);
        }

        private static UIVertex Vert(Vector3 p, Color32 c, Vector2 uv)
        {
            var v = UIVertex.simpleVert;
            v.position = p;
            v.color = c;
            v.uv0 = uv;
            return v;
        }

        // Stand-in only: builds the mesh into vh, then runs every enabled mesh modifier on this object.
        public void Rebuild(VertexHelper vh)
        {
            OnPopulateMesh(vh);
            foreach (var c in GetComponents<Component>())
            {
                var b = c as Behaviour;
                if (c is IMeshModifier m && (b == null || b.enabled))
                {
                    m.ModifyMesh(vh);
                }
            }
        }

        // Stand-in only: the built mesh's vertices, 4 per quad.
        public List<UIVertex> GetVertices()
        {
            var vh = new VertexHelper();
            Rebuild(vh);
            return vh.GetVertices();
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
    }

    // Monospaced layout: character i of line k (a '\n' takes a cell at the end of its line) is a quad
    // x in [xMin + i*w, xMin + (i+1)*w], y in [yMax - (k+1)*h, yMax - k*h] of the rect, with
    // w = fontSize / 2 and h = fontSize * lineSpacing. Every character, tags included, gets a quad.
    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        public int fontSize = 14;
        public float lineSpacing = 1;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            Rect r = rectTransform != null ? rectTransform.rect : new Rect(0, 0, 0, 0);
            float w = fontSize * 0.5f;
            float h = fontSize * lineSpacing;
            int col = 0, line = 0;
            foreach (char ch in m_Text)
            {
                float yTop = r.yMax - line * h;
                AddQuad(vh, r.xMin + col * w, yTop, r.xMin + (col + 1) * w, yTop - h, color);
                col++;
                if (ch == '\n')
                {
                    col = 0;
                    line++;
                }
            }
        }
    }
}
