// Stand-in for EnhancedScroller (EnhancedUI.EnhancedScroller.EnhancedScroller), the recycling list view of src's
// scroll lists, written from its callers (FlyChatScroll, ScrollGuildRanking, ScrollPersonalRanking,
// ScrollRewardPoint, ScrollGuildDetailRanking). It works over the engine stand-in's objects:
// - ReloadData asks Delegate for the number of cells and each cell's size, lays the cells out one after another
//   along the scroll axis (vertical, or horizontal when a ScrollRect on the same object scrolls only horizontally)
//   and asks Delegate.GetCellView for each cell "in view". There is no screen here, so every cell from the one at
//   ScrollPosition to the end of the list is in view, up to MaxActiveCells views at once; the scroller's own
//   RectTransform size (the visible window) only sets how far it can scroll (ScrollPositionForBottom).
// - GetCellView(prefab) hands out a recycled view made from that prefab, or instantiates the prefab under the
//   scroller's container (its first child, made on Awake); views that leave the view or are reloaded are
//   deactivated and kept for reuse.
// - ScrollPosition (setter, JumpToDataIndex, TweenPosition) moves the container and updates the views in view.
// Members of this project's own version of the library, as its callers use them: ReloadDataSingle reloads and keeps
// the scroll position (ReloadData starts again at the top); AppendCell reloads after a cell was added at the end
// and keeps the position; RefreshCurActiveCell asks the delegate again for every view in view, and
// RefreshActiveOneCell(id, hide) does the same (the scroller has no way to map the caller's id to a row, and the
// caller has already changed that row's data).
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace EnhancedUI.EnhancedScroller
{
    public class EnhancedScroller : MonoBehaviour
    {
        public enum TweenType
        {
            immediate,
            easeInOutCubic,
        }

        /// <summary>Upper bound on cell views that exist at once.</summary>
        public const int MaxActiveCells = 100;

        private readonly List<float> sizes = new List<float>();
        private readonly List<float> offsets = new List<float>();
        private readonly List<EnhancedScrollerCellView> activeViews = new List<EnhancedScrollerCellView>();
        private readonly Dictionary<EnhancedScrollerCellView, EnhancedScrollerCellView> prefabOfView = new Dictionary<EnhancedScrollerCellView, EnhancedScrollerCellView>();
        private readonly Dictionary<EnhancedScrollerCellView, List<EnhancedScrollerCellView>> recycled = new Dictionary<EnhancedScrollerCellView, List<EnhancedScrollerCellView>>();
        private RectTransform container;
        private float scrollPosition;
        private float totalSize;
        private int activeStart;
        private int activeEnd = -1;

        public IEnhancedScrollerDelegate Delegate { get; set; }

        /// <summary>Distance scrolled from the start of the list, from 0 to ScrollPositionForBottom.</summary>
        public float ScrollPosition
        {
            get { return scrollPosition; }
            set
            {
                scrollPosition = Clamp(value);
                PlaceContainer();
                UpdateActiveCells(false);
            }
        }

        /// <summary>The scroll position that shows the end of the list.</summary>
        public float ScrollPositionForBottom
        {
            get
            {
                float window = WindowSize();
                return window > 0f ? Mathf.Max(0f, totalSize - window) : 0f;
            }
        }

        private void Awake()
        {
            EnsureContainer();
        }

        public void ReloadData()
        {
            Reload(0f);
        }

        public void ReloadDataSingle()
        {
            Reload(scrollPosition);
        }

        public void AppendCell()
        {
            Reload(scrollPosition);
        }

        /// <summary>Scrolls so that the cell of this data index starts the view (past the end: the bottom).</summary>
        public void JumpToDataIndex(int dataIndex)
        {
            float target = dataIndex >= offsets.Count ? ScrollPositionForBottom : dataIndex <= 0 ? 0f : offsets[dataIndex];
            ScrollPosition = target;
        }

        /// <summary>Moves the scroll position from start to end over time seconds of the engine clock.</summary>
        public IEnumerator TweenPosition(TweenType tweenType, float time, float start, float end)
        {
            if (tweenType == TweenType.immediate || time <= 0f)
            {
                ScrollPosition = end;
                yield break;
            }
            float elapsed = 0f;
            ScrollPosition = start;
            while (elapsed < time)
            {
                yield return null;
                elapsed += Time.deltaTime;
                float t = Mathf.Clamp01(elapsed / time);
                ScrollPosition = start + (end - start) * EaseInOutCubic(t);
            }
            ScrollPosition = end;
        }

        public void RefreshCurActiveCell()
        {
            UpdateActiveCells(true);
        }

        public void RefreshActiveOneCell(string id, bool isHide)
        {
            UpdateActiveCells(true);
        }

        /// <summary>A view of this prefab for the delegate to fill: a recycled one, or a new copy.</summary>
        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            EnsureContainer();
            EnhancedScrollerCellView view = null;
            List<EnhancedScrollerCellView> pool;
            if (recycled.TryGetValue(cellPrefab, out pool))
            {
                while (pool.Count > 0 && view == null)
                {
                    view = pool[pool.Count - 1];
                    pool.RemoveAt(pool.Count - 1);
                }
            }
            if (view == null)
            {
                view = Instantiate(cellPrefab, container);
                prefabOfView[view] = cellPrefab;
            }
            view.gameObject.SetActive(true);
            return view;
        }

        private void Reload(float position)
        {
            EnsureContainer();
            RecycleAll();
            sizes.Clear();
            offsets.Clear();
            totalSize = 0f;
            int count = Delegate != null ? Delegate.GetNumberOfCells(this) : 0;
            for (int i = 0; i < count; i++)
            {
                float size = Mathf.Max(0f, Delegate.GetCellViewSize(this, i));
                offsets.Add(totalSize);
                sizes.Add(size);
                totalSize += size;
            }
            Vector2 containerSize = container.sizeDelta;
            if (Horizontal())
            {
                containerSize.x = totalSize;
            }
            else
            {
                containerSize.y = totalSize;
            }
            container.sizeDelta = containerSize;
            scrollPosition = Clamp(position);
            PlaceContainer();
            UpdateActiveCells(true);
        }

        // Works out which cells are in view (from the one at ScrollPosition on, see the header) and asks the delegate
        // for them; with force the views in view are asked for again even when the range has not changed.
        private void UpdateActiveCells(bool force)
        {
            int start = 0;
            while (start < sizes.Count && offsets[start] + sizes[start] <= scrollPosition && offsets[start] < scrollPosition)
            {
                start++;
            }
            int end = sizes.Count - 1;
            if (end - start + 1 > MaxActiveCells)
            {
                end = start + MaxActiveCells - 1;
            }
            if (!force && start == activeStart && end == activeEnd)
            {
                return;
            }
            RecycleAll();
            activeStart = start;
            activeEnd = end;
            if (Delegate == null)
            {
                return;
            }
            for (int i = start; i <= end; i++)
            {
                EnhancedScrollerCellView view = Delegate.GetCellView(this, i, i);
                if (view == null)
                {
                    continue;
                }
                view.dataIndex = i;
                view.cellIndex = i;
                if (!view.gameObject.activeSelf)
                {
                    view.gameObject.SetActive(true);
                }
                if (view.transform.parent != container)
                {
                    view.transform.SetParent(container, false);
                }
                PlaceCell(view, i);
                if (!activeViews.Contains(view))
                {
                    activeViews.Add(view);
                }
            }
        }

        private void RecycleAll()
        {
            foreach (EnhancedScrollerCellView view in activeViews)
            {
                if (view == null)
                {
                    continue;
                }
                view.dataIndex = -1;
                view.cellIndex = -1;
                view.gameObject.SetActive(false);
                EnhancedScrollerCellView prefab;
                if (!prefabOfView.TryGetValue(view, out prefab))
                {
                    continue;
                }
                List<EnhancedScrollerCellView> pool;
                if (!recycled.TryGetValue(prefab, out pool))
                {
                    pool = new List<EnhancedScrollerCellView>();
                    recycled[prefab] = pool;
                }
                if (!pool.Contains(view))
                {
                    pool.Add(view);
                }
            }
            activeViews.Clear();
            activeEnd = -1;
        }

        private void PlaceCell(EnhancedScrollerCellView view, int dataIndex)
        {
            RectTransform rt = view.transform as RectTransform;
            if (rt == null)
            {
                return;
            }
            Vector2 size = rt.sizeDelta;
            if (Horizontal())
            {
                size.x = sizes[dataIndex];
                rt.sizeDelta = size;
                rt.anchoredPosition = new Vector2(offsets[dataIndex], 0f);
            }
            else
            {
                size.y = sizes[dataIndex];
                rt.sizeDelta = size;
                rt.anchoredPosition = new Vector2(0f, -offsets[dataIndex]);
            }
        }

        private void PlaceContainer()
        {
            if (container == null)
            {
                return;
            }
            container.anchoredPosition = Horizontal() ? new Vector2(-scrollPosition, 0f) : new Vector2(0f, scrollPosition);
        }

        private void EnsureContainer()
        {
            if (container != null)
            {
                return;
            }
            GameObject holder = new GameObject("Container", typeof(RectTransform));
            container = holder.transform as RectTransform;
            if (container == null)
            {
                container = holder.GetComponent<RectTransform>();
            }
            container.SetParent(transform, false);
            container.SetAsFirstSibling();
        }

        private bool Horizontal()
        {
            ScrollRect scrollRect = GetComponent<ScrollRect>();
            return scrollRect != null && scrollRect.horizontal && !scrollRect.vertical;
        }

        private float WindowSize()
        {
            RectTransform own = transform as RectTransform;
            if (own == null)
            {
                return 0f;
            }
            return Horizontal() ? own.rect.width : own.rect.height;
        }

        private float Clamp(float position)
        {
            return Mathf.Clamp(position, 0f, ScrollPositionForBottom);
        }

        private static float EaseInOutCubic(float t)
        {
            return t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 3f) / 2f;
        }
    }
}
