/*
 * An Image that can restrict raycast hits to the polygon of a PolygonCollider2D on the same object
 * and can build a mask texture with clear rectangles for its material.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIImage : Image
{
	private PolygonCollider2D polygonCollider;

	protected override void Awake()
	{
		base.Awake();
		polygonCollider = GetComponent<PolygonCollider2D>();
	}

	public override bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
	{
		// Without a collider the default rectangle test applies.
		if (polygonCollider == null)
		{
			return base.IsRaycastLocationValid(screenPoint, eventCamera);
		}
        return intersect(screenPoint, polygonCollider.points, eventCamera);
	}

    /// <summary>
    /// Draws a segment from a fixed far point to the click point in the rect's local space and
    /// counts polygon edges it crosses; an odd count means inside. The collider points are used as
    /// local coordinates, and the last edge closes back to the first point.
    /// </summary>
    private bool intersect(Vector2 target, Vector2[] points, Camera eventCamera)
    {
        Vector2 p1 = new Vector2(-10000, -10000);
        Vector2 p2;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, target, eventCamera, out p2);
        int n = 0;
        for (int i = 0; i != points.Length; i++)
        {
            Vector2 p3 = points[i];
            Vector2 p4 = i == points.Length - 1 ? points[0] : points[i + 1];
            if (intersectLine(p1, p2, p3, p4))
            {
                n++;
            }

        }
        return (n & 1) == 1;
    }

    private bool intersectLine(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
    {
        float cd_a = Vector3.Cross(c - a, d - a).z;
        float cd_b = Vector3.Cross(c - b, d - b).z;
        float ab_c = Vector3.Cross(a - c, b - c).z;
        float ab_d = Vector3.Cross(a - d, b - d).z;

        // Strict signs mean segments that only touch at an endpoint or lie on one line are not
        // counted.
        return cd_a * cd_b < 0 && ab_c * ab_d < 0;
    }

    /// <summary>
    /// Fills a texture the size of the rect with opaque black, then clears each rectangle given in
    /// coordinates centred on the texture. For example, centre (0,0) and size 20 by 10 on a 200 by
    /// 100 texture clears pixels 90 to 110 by 45 to 55, clamped to the edges.
    /// </summary>
    public void setHollws(Rect[] hollows)
    {
        Texture2D hollowTex = new Texture2D((int)rectTransform.sizeDelta.x, (int)rectTransform.sizeDelta.y, TextureFormat.RGBA32, false);
        Color color = new Color(0, 0, 0, 1);
        Color[] colors = new Color[hollowTex.width * hollowTex.height];
        for (int i = 0; i != colors.Length; i++)
        {
            colors[i] = color;
        }
        hollowTex.SetPixels(0, 0, hollowTex.width, hollowTex.height, colors);

        for (int i = 0; i != hollows.Length; i++)
        {
            Rect rect = hollows[i];
            
            // A fresh array holds default colours, all components zero, so the written area
            // becomes transparent.
            colors = new Color[hollowTex.width * hollowTex.height];
            rect = Rect.MinMaxRect(Mathf.Max(rect.x - (rect.width / 2) + (hollowTex.width / 2), 0),
                Mathf.Max(rect.y - (rect.height / 2) + (hollowTex.height / 2), 0),
                Mathf.Min(rect.x + (rect.width / 2) + (hollowTex.width / 2), hollowTex.width),
                Mathf.Min(rect.y + (rect.height / 2) + (hollowTex.height / 2), hollowTex.height));
            hollowTex.SetPixels((int)rect.xMin, (int)rect.yMin, (int)rect.width, (int)rect.height, colors);
        }
        hollowTex.Apply();

        material.SetTexture("_HollowTex", hollowTex);
    }
}
