using System.Collections.Generic;
using Foundation.Databinding.View;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The effort chart of a monster (monster detail, my page, strengthen dialog, guild member row):
/// a four-axis polygon, HP up, ATK right, DEF down and SPEED left, each axis as long as the
/// monster's effort points in that stat against the effort limit (GameDefine.LIMIT_EFFORT_VALUE).
/// The monster comes from CurrentMonster, set by code or bound to the screen's monster through
/// MonsterBinding. Nothing is drawn while IsShowEffort is off (the user option hides the chart) or
/// no monster is set. Reload rebuilds the mesh.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class ImageMeshControl : BindingBase
{
    /// <summary>
    /// Length of a full axis (a stat holding every effort point), in local units.
    /// </summary>
    public float Radius = 100f;
    public Color color = Color.white;

    [SerializeField]
    private bool _isShowEffort = true;

    private AppData.UserMonster _currentMonster;

    protected bool IsInit = false;

    [HideInInspector]
    public BindingInfo MonsterBinding = new BindingInfo
    {
        BindingName = "CurrentMonster"
    };

    public AppData.UserMonster CurrentMonster
    {
        get
        {
            return _currentMonster;
        }
        // A new monster is drawn at once.
        set
        {
            _currentMonster = value;
            Reload();
        }
    }

    public bool IsShowEffort
    {
        get
        {
            return _isShowEffort;
        }
        set
        {
            _isShowEffort = value;
        }
    }

    protected void Awake()
    {
        this.Init();
    }

    public override void Init()
    {
        if (IsInit)
            return;

        IsInit = true;

        MonsterBinding.Action = UpdateMonster;
        MonsterBinding.Filters = BindingFilter.Properties;
        MonsterBinding.FilterTypes = new[] { typeof(AppData.UserMonster) };
    }

    private void UpdateMonster(object arg)
    {
        CurrentMonster = arg as AppData.UserMonster;
    }

    /// <summary>
    /// Rebuilds the chart mesh from CurrentMonster and IsShowEffort; an empty mesh when there is
    /// nothing to show.
    /// </summary>
    public void Reload()
    {
        var mf = GetComponent<MeshFilter>();
        if (mf == null)
        {
            Logger.Log("MeshFilter not found!", string.Empty);
            return;
        }

        Mesh mesh = mf.sharedMesh;
        if (mesh == null)
        {
            mf.mesh = new Mesh();
            mesh = mf.sharedMesh;
        }
        mesh.Clear();

        if (!_isShowEffort || _currentMonster == null)
        {
            return;
        }

        // Order of the axes, clockwise from the top.
        float[] values = new float[]
        {
            _currentMonster.EffortHp,
            _currentMonster.EffortAtk,
            _currentMonster.EffortDef,
            _currentMonster.EffortSpeed
        };

        List<UIVertex> stream = new List<UIVertex>();
        Color32 color32 = color;
        UIVertex center = UIVertex.simpleVert;
        center.position = Vector3.zero;
        center.color = color32;
        center.uv0 = new Vector2(0.5f, 0.5f);

        for (int i = 0; i < values.Length; i++)
        {
            int next = (i + 1) % values.Length;
            stream.Add(center);
            stream.Add(AxisVertex(i, values.Length, values[i], color32));
            stream.Add(AxisVertex(next, values.Length, values[next], color32));
        }

        using (VertexHelper vh = new VertexHelper())
        {
            vh.AddUIVertexTriangleStream(stream);
            vh.FillMesh(mesh);
        }
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
    }

    /// <summary>
    /// The point on axis index (0 is straight up, then clockwise) for an effort value: e.g. 255 of
    /// a 510 limit lies halfway out. Values are clamped to the limit.
    /// </summary>
    private UIVertex AxisVertex(int index, int axisCount, float value, Color32 color32)
    {
        float ratio = Mathf.Clamp01(value / GameDefine.LIMIT_EFFORT_VALUE);
        float rad = Mathf.PI / 2f - index * (2f * Mathf.PI / axisCount);
        Vector2 direction = new Vector2(Mathf.Cos(rad), Mathf.Sin(rad));
        UIVertex vert = UIVertex.simpleVert;
        vert.position = direction * (Radius * ratio);
        vert.color = color32;
        vert.uv0 = new Vector2(0.5f + direction.x * ratio * 0.5f, 0.5f + direction.y * ratio * 0.5f);
        return vert;
    }
}
