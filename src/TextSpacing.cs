/*
 * Widens the gaps between characters of a UI Text by moving its mesh vertices. A Line is built for
 * each text line, and each character after the first is shifted right by _textSpacing times its
 * index in that line.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/TextSpacing")]
public class TextSpacing : BaseMeshEffect {
    public float _textSpacing = 1.0f;

    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive() || (vh.currentVertCount == 0))
        {
            return;
        }

        Text text = GetComponent<Text>();

        if (text == null)
        {
            Debug.LogError("Missing Text component");
            return;
        }

        List<UIVertex> verList = new List<UIVertex>();
        vh.GetUIVertexStream(verList);
 
        // Every line but the last gets one extra character for its newline, so the six-vertex
        // ranges line up with the stream.
        string[] lines = text.text.Split('\n');
        Line[] lineList = new Line[lines.Length];

        for (int i = 0; i < lineList.Length; i++)
        {
            if (i == 0)
            {
                lineList[i] = new Line(0, lines[i].Length+1);
            }
            else if (i < lineList.Length - 1)
            {
                lineList[i] = new Line(lineList[i - 1].EndVertexIndex + 1, lines[i].Length + 1);
            }
            else
            {
                lineList[i] = new Line(lineList[i - 1].EndVertexIndex + 1, lines[i].Length);
            }
        }

        for (int i = 0; i < lineList.Length; i++) {

            for (int x = lineList[i].StartVertexIndex + 6; x <= lineList[i].EndVertexIndex ; x++) 
            {
                if (x >= 0 && x < verList.Count)
                {
                    UIVertex vt = verList[x];
                    // Integer division gives the character's index in its line; with spacing 2,
                    // the third character moves 4 units.
                    vt.position += new Vector3(_textSpacing * ((x - lineList[i].StartVertexIndex)/6), 0, 0);
                    verList[x] = vt;

                    // The stream holds six vertices per quad, 0,1,2,2,3,0, against four stored
                    // ones. Stream slots 0 to 2 map straight to quad vertices and slot 4 maps to
                    // vertex 3. For example, x 10 writes stored vertex 7.
                    if (x % 6 <= 2)
                    {
                        vh.SetUIVertex(vt, x / 6 * 4 + x % 6);
                    }

                    if (x % 6 == 4)
                    {
                        vh.SetUIVertex(vt, x / 6 * 4 + x % 6 - 1);
                    }
                }
            }
        }
    }
}
