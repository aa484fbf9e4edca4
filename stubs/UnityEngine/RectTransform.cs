// Stand-in for the Unity engine (UnityEngine.RectTransform): the Transform of UI objects, with anchors, pivot, size and
// anchored position computed from the parent's rect as plain 2D math (no layout pass).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Keeps anchors, pivot and sizeDelta, and derives rect from the parent's rect, or from the
    /// Screen size when the parent is not a RectTransform. anchoredPosition is the local position
    /// minus the anchor reference point, and the anchor and pivot setters keep anchoredPosition
    /// fixed.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        Vector2 m_SizeDelta = new Vector2(100f, 100f);

        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }
        public enum Axis { Horizontal = 0, Vertical = 1 }

        public delegate void ReapplyDrivenProperties(RectTransform driven);
        public static event ReapplyDrivenProperties reapplyDrivenProperties;

        internal override void CopyTransformFrom(Transform other)
        {
            base.CopyTransformFrom(other);
            if (other is RectTransform r)
            {
                m_AnchorMin = r.m_AnchorMin; m_AnchorMax = r.m_AnchorMax; m_Pivot = r.m_Pivot; m_SizeDelta = r.m_SizeDelta;
            }
        }

        Vector2 ParentSize()
        {
            if (m_Parent is RectTransform pr) return pr.rect.size;
            return new Vector2(Screen.width, Screen.height);
        }

        Vector2 AnchorReference()
        {
            if (!(m_Parent is RectTransform pr)) return Vector2.zero;
            Rect r = pr.rect;
            Vector2 a = m_AnchorMin + Vector2.Scale(m_AnchorMax - m_AnchorMin, m_Pivot);
            return new Vector2(r.x + r.width * a.x, r.y + r.height * a.y);
        }

        public Vector2 anchorMin { get { return m_AnchorMin; } set { Vector2 ap = anchoredPosition; m_AnchorMin = value; anchoredPosition = ap; } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { Vector2 ap = anchoredPosition; m_AnchorMax = value; anchoredPosition = ap; } }
        public Vector2 pivot { get { return m_Pivot; } set { Vector2 ap = anchoredPosition; m_Pivot = value; anchoredPosition = ap; } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; hasChanged = true; } }

        public Vector2 anchoredPosition
        {
            get { Vector2 r = AnchorReference(); return new Vector2(m_LocalPosition.x - r.x, m_LocalPosition.y - r.y); }
            set { Vector2 r = AnchorReference(); m_LocalPosition = new Vector3(value.x + r.x, value.y + r.y, m_LocalPosition.z); hasChanged = true; }
        }
        public Vector3 anchoredPosition3D
        {
            get { Vector2 a = anchoredPosition; return new Vector3(a.x, a.y, m_LocalPosition.z); }
            set { anchoredPosition = new Vector2(value.x, value.y); m_LocalPosition.z = value.z; }
        }

        public Rect rect
        {
            get
            {
                Vector2 ps = ParentSize();
                Vector2 size = m_SizeDelta + Vector2.Scale(ps, m_AnchorMax - m_AnchorMin);
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                m_SizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
            }
        }
        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                m_SizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, m_Pivot);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 ps = ParentSize();
            Vector2 sd = m_SizeDelta;
            sd[i] = size - ps[i] * (m_AnchorMax[i] - m_AnchorMin[i]);
            sizeDelta = sd;
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int axis = (edge == Edge.Top || edge == Edge.Bottom) ? 1 : 0;
            bool end = edge == Edge.Top || edge == Edge.Right;
            float anchorValue = end ? 1f : 0f;
            Vector2 amin = m_AnchorMin, amax = m_AnchorMax;
            amin[axis] = anchorValue; amax[axis] = anchorValue;
            m_AnchorMin = amin; m_AnchorMax = amax;
            Vector2 sd = m_SizeDelta; sd[axis] = size; m_SizeDelta = sd;
            Vector2 ap = anchoredPosition;
            ap[axis] = end ? -inset - size * (1f - m_Pivot[axis]) : inset + size * m_Pivot[axis];
            anchoredPosition = ap;
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4) { Debug.LogError("Calling GetLocalCorners with an array that is null or has less than 4 elements."); return; }
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            if (fourCornersArray == null || fourCornersArray.Length < 4) return;
            for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
        }

        /// <summary>
        /// Does nothing in this stub, unlike Unity, which recomputes the rect data at once; here
        /// rect and anchoredPosition are computed whenever they are read.
        /// </summary>
        public void ForceUpdateRectTransforms() { }
    }
}
