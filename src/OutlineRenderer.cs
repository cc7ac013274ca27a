/*
 * Draws a fixed two-segment line from (0,0) through (4,0) to (4,4) at z -4 on this object's
 * LineRenderer, set up once in Awake.
 */
using UnityEngine;

public class OutlineRenderer : MonoBehaviour {

    LineRenderer _lineRenderer;
    public Color c1 = Color.yellow;
    public Color c2 = Color.red;
    public int lengthOfLineRenderer = 3;

    float zPos = -4f;

    void Awake()
    {
        _lineRenderer = GetComponent<LineRenderer>();
        _lineRenderer.SetWidth(0.2f, 0.2f);
        // The three positions below use indices 0 to 2, so the vertex count must be at least
        // three.
        _lineRenderer.SetVertexCount(lengthOfLineRenderer);

        int ptr = 0;
        _lineRenderer.SetPosition(ptr, new Vector3(0, 0, zPos));
        ptr++;
        _lineRenderer.SetPosition(ptr, new Vector3(4, 0, zPos));
        ptr++;
        _lineRenderer.SetPosition(ptr, new Vector3(4, 4, zPos));
    }
    
    // Update is called once per frame
    void Update () {
		
	}
}
