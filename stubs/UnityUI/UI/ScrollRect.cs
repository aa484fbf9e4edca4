// Stand-in for the Unity engine (UnityEngine.UI.ScrollRect): keeps its content, viewport, scroll axes, scrollbars and
// velocity. The normalized positions are computed from, and set by moving, the content's position against the viewport,
// as the engine does; a drag moves the content with the pointer; every move raises onValueChanged(normalizedPosition)
// and updates the linked scrollbars. Nothing is drawn and no inertia runs.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] RectTransform m_Content;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField, HideInInspector] RectTransform m_Viewport;
        [SerializeField, HideInInspector] Scrollbar m_HorizontalScrollbar;
        [SerializeField, HideInInspector] Scrollbar m_VerticalScrollbar;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        Vector2 m_Velocity;
        bool m_Dragging;
        Vector2 m_PointerStartPosition;
        Vector3 m_ContentStartPosition;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

        // A linked scrollbar's value moves the content, and the content's moves set the scrollbar's value.
        public Scrollbar horizontalScrollbar
        {
            get { return m_HorizontalScrollbar; }
            set
            {
                if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.onValueChanged.RemoveListener(SetHorizontalNormalizedPosition);
                m_HorizontalScrollbar = value;
                if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.onValueChanged.AddListener(SetHorizontalNormalizedPosition);
            }
        }

        public Scrollbar verticalScrollbar
        {
            get { return m_VerticalScrollbar; }
            set
            {
                if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
                m_VerticalScrollbar = value;
                if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.AddListener(SetVerticalNormalizedPosition);
            }
        }

        protected RectTransform viewRect
        {
            get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; }
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return GetNormalizedPosition(0); }
            set { SetNormalizedPosition(value, 0); }
        }

        public float verticalNormalizedPosition
        {
            get { return GetNormalizedPosition(1); }
            set { SetNormalizedPosition(value, 1); }
        }

        protected virtual void SetHorizontalNormalizedPosition(float value) { SetNormalizedPosition(value, 0); }

        protected virtual void SetVerticalNormalizedPosition(float value) { SetNormalizedPosition(value, 1); }

        // The content's lower-left corner in the view's local space: its local position less its pivot share of its
        // size, plus the local positions of any parents between it and the view (scale and rotation are ignored).
        Vector2 ContentMin()
        {
            Rect r = m_Content.rect;
            Vector3 p = m_Content.localPosition;
            Vector2 min = new Vector2(p.x + r.x, p.y + r.y);
            RectTransform view = viewRect;
            Transform t = m_Content.parent;
            while (t != null && t != view)
            {
                Vector3 lp = t.localPosition;
                min = new Vector2(min.x + lp.x, min.y + lp.y);
                t = t.parent;
            }
            return min;
        }

        Vector2 ViewMin()
        {
            Rect r = viewRect.rect;
            return new Vector2(r.x, r.y);
        }

        static float Axis(Vector2 v, int axis) { return axis == 0 ? v.x : v.y; }

        float GetNormalizedPosition(int axis)
        {
            if (m_Content == null) return 0f;
            float contentSize = axis == 0 ? m_Content.rect.width : m_Content.rect.height;
            float viewSize = axis == 0 ? viewRect.rect.width : viewRect.rect.height;
            float contentMin = Axis(ContentMin(), axis);
            float viewMin = Axis(ViewMin(), axis);
            if (contentSize <= viewSize || Mathf.Approximately(contentSize, viewSize))
                return viewMin > contentMin ? 1f : 0f;
            return (viewMin - contentMin) / (contentSize - viewSize);
        }

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null) return;
            float contentSize = axis == 0 ? m_Content.rect.width : m_Content.rect.height;
            float viewSize = axis == 0 ? viewRect.rect.width : viewRect.rect.height;
            float hidden = contentSize - viewSize;
            float contentMin = Axis(ContentMin(), axis);
            float viewMin = Axis(ViewMin(), axis);
            float newContentMin = viewMin - value * hidden;
            float delta = newContentMin - contentMin;
            if (Mathf.Abs(delta) <= 0.01f) return;
            Vector3 p = m_Content.localPosition;
            if (axis == 0) p.x += delta; else p.y += delta;
            m_Content.localPosition = p;
            m_Velocity = axis == 0 ? new Vector2(0f, m_Velocity.y) : new Vector2(m_Velocity.x, 0f);
            ContentMoved();
        }

        /// <summary>
        /// This stub updates the scrollbars and raises onValueChanged as soon as the content moves;
        /// Unity's ScrollRect does both from LateUpdate, at most once a frame, when the content or
        /// view has changed.
        /// </summary>
        void ContentMoved()
        {
            Vector2 n = normalizedPosition;
            if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.SetValueWithoutNotify(n.x);
            if (m_VerticalScrollbar != null) m_VerticalScrollbar.SetValueWithoutNotify(n.y);
            if (m_OnValueChanged != null) m_OnValueChanged.Invoke(n);
        }

        public virtual void StopMovement()
        {
            m_Velocity = Vector2.zero;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || m_Content == null) return;
            m_PointerStartPosition = eventData.position;
            m_ContentStartPosition = m_Content.localPosition;
            m_Dragging = true;
        }

        // The content follows the pointer on the enabled axes (screen and canvas units taken as equal).
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging) return;
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || m_Content == null) return;
            // The content is never clamped or sprung back in this stub. Unity, unless the movement
            // type is Unrestricted, keeps the content inside the viewport or pulls it back, so
            // here a drag can leave the normalized positions outside 0..1.
            Vector2 d = eventData.position - m_PointerStartPosition;
            Vector3 p = m_ContentStartPosition;
            if (m_Horizontal) p.x += d.x;
            if (m_Vertical) p.y += d.y;
            p.z = m_Content.localPosition.z;
            m_Content.localPosition = p;
            ContentMoved();
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Dragging = false;
        }
    }
}
