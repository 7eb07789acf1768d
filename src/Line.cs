/*
 * Maps one line of text to an inclusive range in a flat UI vertex stream at six vertices per
 * character, as TextSpacing uses it.
 */
using UnityEngine;

public class Line  {
 
    private int _startVertexIndex;
 
    private int _endVertexIndex;
 
    private int _vertexCount;
 
    public int StartVertexIndex {
        get { return _startVertexIndex; }
    }
 
    public int EndVertexIndex {
        get { return _endVertexIndex; }
    }
 
    public int VertexCount {
        get { return _vertexCount; }
    }

	public Line(int startVertexIndex, int length) 
	{
        _startVertexIndex = startVertexIndex;
 
        // For example, start 12 and length 3 give a count of 18 and an end index of 29.
        _endVertexIndex = length * 6 - 1 + startVertexIndex;
 
        _vertexCount = length * 6;
    }
}
