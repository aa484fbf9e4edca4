/*
 * Builds a ring or filled disc sector into the MeshFilter mesh and colors it with a two-color
 * gradient. Update clamps thikness and calls Rebuild every frame, also in edit mode. Rebuild adds
 * one quad per angular step through a UI VertexHelper, then ModifyMesh reads the triangles back as
 * a UIVertex stream, ModifyVertices recolors them, and the stream is written into the same mesh.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[ExecuteInEditMode]
public class MeshCircle : MonoBehaviour
{

    [SerializeField] Texture                m_Texture;
    [Range(0, 100)]
    public int fillPercent;
    public Color color;
    [SerializeField]
    [Range(-1.5f, 1.5f)] public float Offset = 0;
    [SerializeField] public Type GradientType;
    public bool fill = true;
	public int thikness = 5;
    [Range(0, 360)]
    public int segments = 360;
    [SerializeField] Color32 StartColor = Color.white;
    [SerializeField] Color32 EndColor = Color.black;

    public enum Type
    {
        Vertical,
        Horizontal
    }

    /// <summary>
    /// The input arrays must hold at most four entries, since the output always has four vertices.
    /// </summary>
    protected UIVertex[] SetVbo(Vector2[] vertices, Vector2[] uvs, Color32[] colors)
    {
        UIVertex[] vbo = new UIVertex[4];
        for (int i = 0; i < vertices.Length; i++)
        {
            var vert = UIVertex.simpleVert;
            vert.color = colors[i];
            vert.position = vertices[i];
            vert.uv0 = uvs[i];
            vbo[i] = vert;
        }
        return vbo;
    }

    public void Rebuild()
    {


        var mf = GetComponent<MeshFilter>();
		if (mf == null)
        {
            Logger.Log("MeshFilter not found!", string.Empty);
            return;
        }
		
		// Outer points sit at radius -0.5, opposite the step's angle; inner is -0.5 + thikness,
		// e.g. thikness 5 gives 4.5.
		float outer = - 0.5f;
		float inner = -0.5f + thikness;

		// The shared mesh is reused and cleared on each rebuild; a new Mesh is assigned only when
		// none exists.
		Mesh mesh = mf.sharedMesh;

		if (mesh == null)
		{
			mf.mesh = new Mesh();
			mesh = mf.sharedMesh;
		}		
		mesh.Clear();

		var vh = new VertexHelper(mesh);

        var left = Vector2.zero;
        var right = Vector2.zero;
        Vector2 uv0 = new Vector2(0, 0);
        Vector2 uv1 = new Vector2(0, 1);
        Vector2 uv2 = new Vector2(1, 1);
        Vector2 uv3 = new Vector2(1, 0);
        Vector2 p1, p2, p3, p4;

        Color32 color0 = color;
        Color32 color1 = color;
        Color32 color2 = color;
        Color32 color3 = color;

        float percent = (float)fillPercent / 100;
        float degree = 360f / segments;
        // Step count: segments 360 and fillPercent 50 give degree 1 and (int)(361 * 0.5) = 180
        // quads; fillPercent 100 gives 361, covering 0 through 360 degrees.
        var vMax = (int)((segments + 1) * percent);
        for (int i = 0; i < vMax; i++)
        {
            float rad = Mathf.Deg2Rad * (i * degree);
            float c = Mathf.Cos(rad);
            float s = Mathf.Sin(rad);

            uv0 = new Vector2(0, 1);
            uv1 = new Vector2(1, 1);
            uv2 = new Vector2(1, 0);
            uv3 = new Vector2(0, 0);

            // Each quad starts at the previous step's outer point and, in ring mode, ends at its
            // inner point, so neighbouring quads share an edge; on the first step both are the
            // origin.
            p1 = left;
            p2 = new Vector2(outer * c, outer * s);
            // With fill set the two inner corners collapse to the center, making each quad a
            // wedge.
            if (fill)
            {
                p3 = Vector2.zero;
                p4 = Vector2.zero;
            }
            else
            {
                p3 = new Vector2(inner * c, inner * s);
                p4 = right;
            }

            left = p2;
            right = p3;
            vh.AddUIVertexQuad(
                SetVbo(new[] { p1, p2, p3, p4 },
                       new[] { uv0, uv1, uv2, uv3 },
                       new[] { color0, color1, color2, color3 }
                ));
        }

        // Fewer than four vertices means no quad was added, and the cleared mesh is kept.
        if (vh.currentVertCount > 3)
            vh.FillMesh(mesh);

        ModifyMesh(mesh);
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
	}

    /// <summary>
    /// Finds the min and max y (or x) of all vertices, maps each vertex to 0 at the min and 1 at
    /// the max minus Offset, and uses that as the Lerp parameter, which Color32.Lerp clamps to
    /// 0..1. Vertical goes from EndColor at the bottom to StartColor at the top, Horizontal from
    /// StartColor at left to EndColor at right. Example: y from -0.5 to 4.5 with Offset 0 gives a
    /// vertex at y 2 the value 0.5.
    /// </summary>
    public void ModifyVertices(List<UIVertex> _vertexList)
    {
        int count = _vertexList.Count;
        if (count == 0)
            return;
        switch (GradientType)
        {
            case Type.Vertical:
                float bottomY = _vertexList[0].position.y;
                float topY = _vertexList[0].position.y;
                float y = 0;
                for (int i = count - 1; i >= 1; --i)
                {
                    y = _vertexList[i].position.y;
                    if (y > topY)
                    {
                        topY = y;
                    }
                    else if (y < bottomY)
                    {
                        bottomY = y;
                    }
                }
                float uiElementHeight = topY - bottomY;
                float uiElementHeightRcp = 1.0f / uiElementHeight;
                for (int i = count - 1; i >= 0; --i)
                {
                    UIVertex uiVertex = _vertexList[i];
                    uiVertex.color = Color32.Lerp(
                        EndColor,
                        StartColor,
                        ((uiVertex.position.y - bottomY) * uiElementHeightRcp) - Offset);
                    _vertexList[i] = uiVertex;
                }
                break;
            case Type.Horizontal:
                float leftX = _vertexList[0].position.x;
                float rightX = _vertexList[0].position.x;
                float x = 0;
                for (int i = count - 1; i >= 1; --i)
                {
                    x = _vertexList[i].position.x;
                    if (x > rightX)
                    {
                        rightX = x;
                    }
                    else if (x < leftX)
                    {
                        leftX = x;
                    }
                }
                float uiElementWidth = rightX - leftX;
                float uiElementWidthRcp = 1.0f / uiElementWidth;
                for (int i = count - 1; i >= 0; --i)
                {
                    UIVertex uiVertex = _vertexList[i];
                    uiVertex.color = Color32.Lerp(
                        StartColor,
                        EndColor,
                        ((uiVertex.position.x - leftX) * uiElementWidthRcp) - Offset);
                    _vertexList[i] = uiVertex;
                }
                break;
        }
    }

    public void ModifyMesh(Mesh mesh)
    {
		// The stream read through VertexHelper has three vertices per triangle, and the second
		// helper writes it back in that form, so the mesh ends up with recolored, unshared
		// vertices.
		List<UIVertex> _verts = new List<UIVertex> ();
		using (VertexHelper _vertexHelper = new VertexHelper (mesh)) {
			_vertexHelper.GetUIVertexStream (_verts);
		}
		ModifyVertices (_verts);
		using (VertexHelper _vh = new VertexHelper ())
		{
			_vh.AddUIVertexTriangleStream (_verts);
			_vh.FillMesh (mesh);
		}
	}

    void Start()
    {
    }

    void Update()
    {
		// Pulls any inspector value back into 0-50 before each rebuild.
		thikness = Mathf.Clamp (thikness, 0, 50);
        Rebuild();
    }

}
