/*
 * An Image whose setHole writes its own size, the border and alpha widths, and a hole rectangle
 * into float properties on its material.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using LuaInterface;

public class UIHollowImage : Image
{
    /// <summary>
    /// Sent to the shader as _roundSize.
    /// </summary>
    public float borderSize = 30;
    public float alphaSize = 20;

    public void setHole(float x, float y, float w, float h)
    {
        material.SetFloat("_imageWidth", rectTransform.sizeDelta.x);
        material.SetFloat("_imageHeight", rectTransform.sizeDelta.y);
        material.SetFloat("_roundSize", borderSize);
        material.SetFloat("_alphaSize", alphaSize);

        material.SetFloat("_holeX", x);
        material.SetFloat("_holeY", y);
        material.SetFloat("_holeWidth", w);
        material.SetFloat("_holeHeight", h);
    }
}
