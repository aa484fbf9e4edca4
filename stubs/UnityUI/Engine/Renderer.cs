// Stand-in for the Unity engine (UnityEngine.Renderer): the base of the renderers. Keeps enabled, the shared
// materials (reading material/materials gives this renderer its own copies, as the engine does), the sorting layer and
// order; bounds are the world box of what it would draw. Nothing is drawn.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        bool[] m_Owned = new bool[0];
        [SerializeField] int m_SortingOrder;
        [SerializeField] int m_SortingLayerID;
        [SerializeField] string m_SortingLayerName = "Default";

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        public int sortingLayerID
        {
            get { return m_SortingLayerID; }
            set { m_SortingLayerID = value; }
        }

        public string sortingLayerName
        {
            get { return m_SortingLayerName; }
            set { m_SortingLayerName = value; }
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[1];
                    m_Owned = new bool[1];
                }
                m_Materials[0] = value;
                m_Owned[0] = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set
            {
                m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
                m_Owned = new bool[m_Materials.Length];
            }
        }

        public Material material
        {
            get
            {
                // A renderer of a prefab view comes without its art: its material is a blank placeholder.
                if (m_Materials.Length == 0) sharedMaterial = Material.Placeholder(name);
                return Instance(0);
            }
            set
            {
                sharedMaterial = value;
                if (m_Owned.Length > 0) m_Owned[0] = true;
            }
        }

        public Material[] materials
        {
            get
            {
                Material[] r = new Material[m_Materials.Length];
                for (int i = 0; i < r.Length; i++) r[i] = Instance(i);
                return r;
            }
            set
            {
                sharedMaterials = value;
                for (int i = 0; i < m_Owned.Length; i++) m_Owned[i] = true;
            }
        }

        // The engine gives a renderer its own copy of a shared material the first time material(s) is read.
        Material Instance(int i)
        {
            if (!m_Owned[i] && m_Materials[i] != null)
            {
                Material copy = new Material(m_Materials[i]);
                copy.name = m_Materials[i].name + " (Instance)";
                m_Materials[i] = copy;
            }
            m_Owned[i] = true;
            return m_Materials[i];
        }

        // The local box of what is drawn (empty for the base).
        internal virtual Bounds LocalBounds()
        {
            return new Bounds(Vector3.zero, Vector3.zero);
        }

        // The world-space box around the eight corners of the local box.
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds();
                Transform t = transform;
                if (t == null) return local;
                Vector3 c = local.center, e = local.extents;
                Vector3 min = Vector3.zero, max = Vector3.zero;
                bool first = true;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 p = t.TransformPoint(new Vector3(
                        c.x + ((i & 1) == 0 ? -e.x : e.x),
                        c.y + ((i & 2) == 0 ? -e.y : e.y),
                        c.z + ((i & 4) == 0 ? -e.z : e.z)));
                    if (first) { min = p; max = p; first = false; }
                    else
                    {
                        min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                        max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
                    }
                }
                return new Bounds(new Vector3((min.x + max.x) * 0.5f, (min.y + max.y) * 0.5f, (min.z + max.z) * 0.5f),
                    new Vector3(max.x - min.x, max.y - min.y, max.z - min.z));
            }
        }
    }
}
