/*
 * Generates flat quad and arc-strip meshes for a MeshFilter and remaps their UVs into rows of a
 * texture atlas. Create derives a step count from the arc angle and calls CreateCricle, which lays
 * an inner and an outer vertex per step and triangulates them with GenTrisFormNumGen;
 * SetUVAttribute then rewrites the UVs of the current mesh to pick an atlas row.
 */
using UnityEngine;
using System.Collections.Generic;

public class MeshGen : MonoBehaviour
{
    public MeshFilter meshFilter;
    public MeshRenderer meshRender;
    public Mesh mesh;
    public Texture mainTex;
    public float width = 50;
    public float height = 50;
    public float radius = 5;
    public float circleHeight = 3;
    public float angle = 90f;
    public int numGen = 10;

    public void SetMesh(Mesh _m)
    {
        mesh = _m;
        meshFilter.mesh = mesh;
    }

    [ContextMenu("Apply MainTex")]
    public void ApplyMainTex()
    {
        SetTexture(mainTex);
    }

    public void SetMaterial(Material material)
    {
        meshRender.material = material;
    }

    public void SetTexture(Texture tex)
    {
        meshRender.material.SetTexture("_MainTex",tex);
    }
    [ContextMenu("Apply Mesh")]
    void ApplyMesh()
    {
        meshFilter = GetComponent<MeshFilter>();
        mesh = new Mesh();
        meshFilter.mesh = mesh;
        Vector3[] vertices = new Vector3[4]
        {
            new Vector3(0,0,0),
            new Vector3(0,height,0),
            new Vector3(width,height,0),
            new Vector3(width,0,0),
        };
        Vector2[] uvs = new Vector2[4]
        {
            new Vector2(0,0),
            new Vector2(0,1),
            new Vector2(1,1),
            new Vector2(1,0),
        };
        mesh.Clear();
        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.RecalculateBounds();
        mesh.RecalculateNormals();
    }

    public void Create(float _angle, int num = 0)
    {
        angle = _angle;
        // One step per 5 degrees plus one, at least one: angle 90 gives 19, angle -12 gives 3.
        numGen = Mathf.Max(1, (int)(Mathf.Abs(angle) / 5 + 1));
        CreateCricle(num);
    }


	
	public void SetUVAttribute(AttributeTypeEnum attribute, SkillAliasTypeEnum SkillAliasType, bool isLit, bool isMiss, bool isCoop = false, bool isChao = false, bool isSeal = false)
    {
        int count = mesh.uv.Length;
        Vector2[] uvs = new Vector2[count];
        int elementId = (int)attribute;

        // The flags are tested in this order, so chao beats coop, coop beats seal and seal beats
        // miss; with none set the attribute's enum value picks the row.
        if (isChao)
        {
            // null skill slot, used as chao
            elementId = 11;
        }
        else if (isCoop)
        {
            // coop skill
            elementId = 10;
        }
        else if (isSeal)
        {
            // seal mark
            elementId = 8;
        }
        else if (isMiss)
        {
            // miss fx
            elementId = 9;
        }

        // Rows are 33 of 512 tall and 40 apart from the top, e.g. elementId 2 gives (512 - 80 -
        // 33) / 512 = 399/512; unlit shifts to the right half of the atlas.
        float xOffset = isLit ? 0 : 0.5f;
        float yOffset = (512 - elementId * 40 - 33) / 512f;
        float switchOffset = 0f;
        int rowCounter = 1;
        // Each vertex pair shares an x running from 0 to 101/256 along the strip; y follows 0,
        // top, top, 0, so the inner vertex of each step gets the row bottom even where
        // CreateCricle reversed the pair.
        for (int i = 0; i < count; i++)
        {
            float x = (float)(i / 2) / (float)(count / 2 - 1) * 101f / 256f + xOffset;
            float y = switchOffset + yOffset;
            uvs[i] = new Vector2(x, y);
            ++rowCounter;
            if (rowCounter % 2 == 0)
            {
                rowCounter = 0;
                switchOffset = switchOffset == 0 ? 33f / 512f : 0;
            }
        }
        mesh.uv = uvs;
    }

    [ContextMenu("Create Circle")]
    void CreateCricle(int num)
    {
        List<Vector3> verticeLst = new List<Vector3>();
        List<Vector2> uvLst = new List<Vector2>();
        // numGen + 1 steps from 0 to angle, each adding a vertex at radius and one at radius +
        // circleHeight, with sin on x and cos on y so angle 0 points up; odd steps store the pair
        // outer first.
        for (int i = 0; i <= numGen; i++)
        {
            float uvx = (float)i / (float)numGen;
            float rad = angle * uvx * Mathf.Deg2Rad;
            List<Vector2> uvs = new List<Vector2>();
            List<Vector3> verts = new List<Vector3>();

            uvs.Add(new Vector2(uvx, 0));
            uvs.Add(new Vector2(uvx, 1));

            verts.Add(new Vector3(Mathf.Sin(rad) * radius, Mathf.Cos(rad) * radius, 0));
            verts.Add(new Vector3(Mathf.Sin(rad) * (radius + circleHeight), Mathf.Cos(rad) * (radius + circleHeight), 0));

            if (i % 2 != 0)
            {
                uvs.Reverse();
                verts.Reverse();
            }
            uvLst.AddRange(uvs);
            verticeLst.AddRange(verts);
        }
        mesh = new Mesh();
        mesh.Clear();
        mesh.name = string.Format("Skill_{0}", num);
        mesh.vertices = verticeLst.ToArray();
        mesh.uv = uvLst.ToArray();
        mesh.triangles = GenTrisFormNumGen(numGen).ToArray();
        mesh.RecalculateBounds();
        mesh.RecalculateNormals();
        meshFilter.mesh = mesh;
    }

    /// <summary>
    /// Two triangles join step i to step i+1 through vertex ids 2i to 2i+3; odd steps swap index
    /// order to undo the reversed pairs, so every step gives the same inner/outer triangle shape.
    /// </summary>
    public List<int> GenTrisFormNumGen(int numGen)
    {
        List<int> tris = new List<int>();
        for (int i = 0;i < numGen;i++)
        {
            if (i % 2 == 0)
            {
                int id = i * 2;
                tris.Add(id);
                tris.Add(id + 1);
                tris.Add(id + 2);
                tris.Add(id + 2);
                tris.Add(id + 3);
                tris.Add(id);
            }
            else
            {
                int id = i * 2;
                tris.Add(id + 1);
                tris.Add(id);
                tris.Add(id + 3);
                tris.Add(id + 3);
                tris.Add(id + 2);
                tris.Add(id + 1);
            }
        }
        return tris;
    }
}
