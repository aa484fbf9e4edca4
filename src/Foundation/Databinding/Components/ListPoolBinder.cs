/*
 * Keeps a virtualised, pooled grid of prefab views for a bound list, creating views only for rows
 * near the visible part of a scrolling content rect. Bind copies the source items into
 * DataObjects, subscribes to the collection's add, insert, remove and clear events, and AddAsync
 * feeds every index through OnAdd into DoAdd, which reuses a parked view or instantiates Prefab.
 * Each frame Update frees views whose item has left the visible band and adds neighbours in the
 * scroll direction. When HasSegment is set, ISort items are grouped by SortKey into SortDatas, and
 * each group starts on a fresh row under a header view; item positions, visibility checks and the
 * list height all allow for those headers. Views are found by name, the zero-padded item index, so
 * names must be rewritten whenever DataObjects shifts.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Foundation.Databinding.View;
using Foundation.Databinding.Components;
using Foundation.Databinding.Model;

namespace Foundation.Databinding.Components
{
    /// <summary>
    /// Bind each items from list to Prefab instances.
    /// Note: The Prefab must have a Binding Root in component tree.
    /// </summary>
    [AddComponentMenu("Foundation/Databinding/ListPoolBinder")]
    public class ListPoolBinder : BindingBase
    {
        // prefab
        public GameObject Prefab;

        /// <summary>
        /// When true, a header from SegmentTemplate is drawn above each run of items sharing a
        /// SortKey, and the last row of each group is padded so the next group starts on a new row.
        /// </summary>
        public bool HasSegment;
        public GameObject SegmentTemplate;

        /// <summary>
        /// Shown while AddAsync is feeding items and hidden when it finishes; Awake also hides it.
        /// </summary>
        public GameObject LoadingMask;

        /// <summary>
        /// Once a bind has loaded, UpdateSource ignores later source values until OnClear resets
        /// IsLoaded.
        /// </summary>
        public bool OneTime;
        /// <summary>
        /// The observable collection whose events are currently subscribed; Bind unsubscribes from
        /// it before replacing it.
        /// </summary>
        protected IObservableCollection DataList;

        protected bool IsLoaded;

        protected bool IsInit;
        /// <summary>
        /// While true, IsRowInView doubles its buffer so the first fill shows more rows; it is
        /// cleared the first time an item is found outside the band.
        /// </summary>
        protected bool IsFirstShow;
        /// <summary>
        /// The content rect this component sits on: its localPosition.y is the scroll offset and
        /// its sizeDelta height is set by CalculateListSize.
        /// </summary>
        protected RectTransform RectTransform;
        /// <summary>
        /// Prefab's own RectTransform; its localScale is copied onto every new item view and header
        /// view.
        /// </summary>
        protected RectTransform RectTransform2;
        public bool SetAsFirstSibling;
        /// <summary>
        /// Viewport whose rect size drives the row maths; if unset, DetectLayout takes it from
        /// GetComponentInParent, which in Unity also checks this object itself.
        /// </summary>
        public RectTransform ParentRectTransform;
        /// <summary>
        /// When set, group counts are updated lazily in DoAdd, headers are not hidden when items
        /// scroll away, the flat height formula is used and new headers go to first sibling.
        /// </summary>
        public bool IsRewardGachi;
        /// <summary>
        /// Local copy of the bound items; an item's index here is its index everywhere else, in
        /// view names, positions and visibility.
        /// </summary>
        public List<object> DataObjects;
        /// <summary>
        /// SortKeys whose header is parked off-screen and whose header height is left out of
        /// positions and list height.
        /// </summary>
        public List<string> IgnoreHeader = new List<string>();

        /// <summary>
        /// Invoked after each height computation that has data; the empty-list path returns before
        /// it.
        /// </summary>
        public UnityEvent OnAfterCalculateListSize;

        bool _isLayoutDetected;
        /// <summary>
        /// Last integer scroll offset seen by Update; comparing against it tells which way the list
        /// moved.
        /// </summary>
        int _currentListY;

        /// <summary>
        /// Viewport size from DetectLayout; _startPosition holds half its height as the reference y
        /// for the visible band and the reset scroll position.
        /// </summary>
        Vector2 _parentDeltaSize;
        Vector2 _startPosition;
        /// <summary>
        /// While set, CalculateSegmentOnAdd returns at once, so SortDatas is neither created nor
        /// counted.
        /// </summary>
        public bool IsForceQuickScroll;
        /// <summary>
        /// Lazily set to half ItemHeight using integer division and then cached, e.g. ItemHeight 5
        /// gives 2; later changes to ItemHeight do not update it.
        /// </summary>
        public float DeltaCheckRefill
        {
            get
            {
                if (_deltaCheckRefill < 0)
                    _deltaCheckRefill = this.ItemHeight / 2;

                return _deltaCheckRefill;
            }
        }
        float _deltaCheckRefill = -1;

        /// <summary>
        /// Columns per row: viewport width minus side paddings, integer-divided by ItemWidth, at
        /// least 1. The first positive result is cached, so it reflects the viewport size at first
        /// read, which should follow DetectLayout. deltaCenterFix gets half the leftover width,
        /// clamped at 0: width 500, paddings 5 and 5, ItemWidth 100 give 490 / 100 = 4 columns and
        /// (500 - 410) / 2 = 45.
        /// </summary>
        public int ItemNumInOneRow
        {
            get
            {
                if (_itemNumInOneRow > 0)
                    return _itemNumInOneRow;

                var result = (int)_parentDeltaSize.x - PadingLeft - PadingRight;

                result = result / ItemWidth;

                if (this.deltaCenterFix < 0)
                {
                    this.deltaCenterFix = (int)_parentDeltaSize.x - (result * ItemWidth + PadingLeft + PadingRight);
                    this.deltaCenterFix = this.deltaCenterFix / 2;
                    if (this.deltaCenterFix < 0)
                        this.deltaCenterFix = 0;
                }

                _itemNumInOneRow = result > 0 ? result : 1;

                return _itemNumInOneRow;
            }
        }

        /// <summary>
        /// -1 means not yet computed.
        /// </summary>
        int _itemNumInOneRow = -1;

        public int ItemWidth = 5;
        public int ItemHeight = 5;

        /// <summary>
        /// Paddings are in the content rect's local units; PadingLeft and PadingTop also offset
        /// every item position.
        /// </summary>
        public int PadingLeft = 5;
        public int PadingTop = 5;
        public int PadingRight = 5;
        public int PadingBot = 5;


        /// <summary>
        /// Rows that fit in the viewport plus three spare; height 400, paddings 10, ItemHeight 100
        /// give 390 / 100 + 3 = 6.
        /// </summary>
        public int TotalRowInView
        {
            get
            {
                return ((int)_parentDeltaSize.y - PadingTop - PadingBot) / ItemHeight + 3;
            }

        }

        /// <summary>
        /// Item heights of slack kept above and below the viewport in IsRowInView, doubled while
        /// IsFirstShow is true.
        /// </summary>
        public int BufferLoad = 2;


        /// <summary>
        /// Rows in view times columns plus two extra rows, e.g. 6 * 4 + 4 * 2 = 32.
        /// </summary>
        public int TotalPoolItem
        {
            get
            {
                return this.TotalRowInView * this.ItemNumInOneRow + this.ItemNumInOneRow * 2;
            }
        }


        /// <summary>
        /// Local euler angles given to each newly instantiated view.
        /// </summary>
        public Vector3 TemplateRotate = Vector3.zero;

        /// <summary>
        /// Returns the local centre of an item. x is measured from the content's horizontal centre,
        /// and y runs downward from the top as a negative value. With ItemWidth 100, PadingLeft 5,
        /// deltaCenterFix 45 and width 500, column 0 gets 0 + 5 + 45 - 250 + 50 = -150. For ISort
        /// items the index is shifted by the empty cells that end earlier groups, and y drops by
        /// the header heights above.
        /// </summary>
        public Vector3 GetLocalPositionItem(int itemIndex, object data)
        {
            int numOneRow = this.ItemNumInOneRow;
            if (itemIndex == 39)
            {
                numOneRow = this.ItemNumInOneRow;
            }
            float deltaYFix = 0;  // To align items on top of Segment
            int x = itemIndex % numOneRow;
            int y = itemIndex / numOneRow;

            if (data is ISort)
            {
                ISort sortData = data as ISort;
                // If the key is missing, sort stays null, sortIndex stays 0, and the item gets no
                // header offset and no padding shift.
                SortingData sort = SortDatas.Where(o => o.Key == sortData.SortKey).FirstOrDefault();
                int sortIndex = 0;
                for (int i = 0; i < SortDatas.Count; i++)
                {
                    if (sort != null && SortDatas[i].Key == sort.Key)
                    {
                        sortIndex = i;
                    }
                }
                if (sortIndex >= 0 && sort != null && !IgnoreHeader.Contains(sort.Key))
                {
                    int ignoreCount = 0;
                    for (int i = 0; i < SortDatas.Count; i++)
                    {
                        foreach (string item in IgnoreHeader)
                        {
                            if (item == SortDatas[i].Key)
                            {
                                // Counts the ignored keys in SortDatas, matching the header offset.
                                ignoreCount++;
                            }
                        }
                    }
                    // Push the item down by one header height for each segment up to and including
                    // its own, minus the ignored headers.
                    deltaYFix = ((sortIndex + 1 - ignoreCount) * SegmentHeight);
                }
                // Empty cells closing each earlier group: with 4 columns and a first group of 6, 6
                // % 4 = 2 leaves 2 blanks, so item 6 lands at (6 + 2) / 4 = row 2, column 0.
                int countDelta = 0;
                for (int i = 0; i < sortIndex; i++)
                {
                    int deltaItem = SortDatas[i].Count % numOneRow;
                    if (deltaItem > 0)
                    {
                        countDelta += (numOneRow - deltaItem);
                    }
                }
                y = (itemIndex + countDelta) / numOneRow;
                x = (itemIndex + countDelta) % numOneRow;
            }
            return new Vector3(ItemWidth * x + PadingLeft + deltaCenterFix - _parentDeltaSize.x / 2f + ItemWidth / 2f, (ItemHeight * y + PadingTop + ItemHeight / 2f) * -1f - deltaYFix);
        }

        /// <summary>
        /// Returns a header's local position: x = 0, and y just above the first item of its group.
        /// deltaY lifts the header by one SegmentHeight per earlier segment and adds SegmentHeight
        /// back for each ignored key. Example: segment 1, item 6, 4 columns, first group 6,
        /// SegmentHeight 50, ItemHeight 100, PadingTop 5: countDelta 2, row 2, deltaY = -50 + 50 -
        /// 25 = -25, so y = -25 - 255 = -280. The item itself sits at -255 - 100 = -355, 75 lower,
        /// which is half a header plus half an item.
        /// </summary>
        public Vector3 GetLocalPositionOfSegment(int segmentIndex, int itemIndex)
        {
            int countDelta = 0;
            int numOneRow = this.ItemNumInOneRow;
            if (HasSegment)
            {
                for (int i = 0; i < segmentIndex; i++)
                {
                    int deltaItem = SortDatas[i].Count % numOneRow;
                    if (deltaItem > 0)
                    {
                        countDelta += (numOneRow - deltaItem);
                    }
                }
            }

            float deltaY = -(SegmentHeight * segmentIndex) + ItemHeight / 2 - SegmentHeight / 2;
            for (int i = 0; i < SortDatas.Count; i++)
            {
                foreach (string item in IgnoreHeader)
                {
                    if (item == SortDatas[i].Key)
                    {
                        deltaY = deltaY + SegmentHeight;
                    }
                }
            }
            return new Vector3(0, deltaY + (ItemHeight * ((itemIndex + countDelta) / ItemNumInOneRow) + PadingTop + ItemHeight / 2f) * -1f);
        }

        /// <summary>
        /// The `this == null` test uses Unity's overloaded equality, so calls made after the
        /// component is destroyed report false. The row is found from the index plus the padding
        /// cells before it.
        /// </summary>
        public bool IsItemInView(int itemIndex)
        {
            if (this == null)
                return false;
            return this.IsRowInView((itemIndex + GetPaddingCellsBefore(itemIndex)) / this.ItemNumInOneRow, itemIndex);
        }

        /// <summary>
        /// Number of blank cells that earlier groups add before this item; it is 0 without
        /// segments, for out-of-range indices, for non-ISort items, and when the key is missing,
        /// since FindIndex then gives -1 and the loop is skipped.
        /// </summary>
        private int GetPaddingCellsBefore(int itemIndex)
        {
            if (!HasSegment || itemIndex < 0 || itemIndex >= DataObjects.Count)
                return 0;
            var isort = DataObjects[itemIndex] as ISort;
            if (isort == null)
                return 0;
            var indexsortdata = SortDatas.FindIndex(o => o.Key == isort.SortKey);
            int countDelta = 0;
            for (int i = 0; i < indexsortdata; i++)
            {
                int deltaItem = SortDatas[i].Count % ItemNumInOneRow;
                if (deltaItem > 0)
                    countDelta += ItemNumInOneRow - deltaItem;
            }
            return countDelta;
        }

        /// <summary>
        /// posY is the row's centre relative to the viewport, found by adding the scroll offset to
        /// the row's local y. The row counts as visible when posY lies between the top reference
        /// plus slack and that reference minus the viewport height and slack. delta shifts the band
        /// by the header heights up to the item's group. With segments, indices beyond DataObjects
        /// are never visible.
        /// </summary>
        public bool IsRowInView(int rowIndex, int itemIndex)
        {
            float delta = 0;
            if (HasSegment)
            {
                if (itemIndex >= DataObjects.Count) return false;
                var data = DataObjects[itemIndex];
                var sortData = data as ISort;
                if (sortData != null && !string.IsNullOrEmpty(sortData.SortKey))
                {
                    SortingData seg = null;
                    if (SortDatas.Count > 0)
                        foreach (var segmentData in SortDatas)
                        {
                            if (segmentData != null && segmentData.Key.Equals(sortData.SortKey))
                            {
                                seg = segmentData;
                                break;
                            }
                        }

                    if (seg != null)
                    {
                        var indexSeg = SortDatas.IndexOf(seg);
                        if (indexSeg >= 0){
                            delta = (indexSeg + 1) * SegmentHeight;
                        }
                    }
                }
            }
            var posY = ((ItemHeight * rowIndex + PadingTop + ItemHeight / 2f) * -1f) + this.RectTransform.localPosition.y;

            int bufferLoad = 1;
            if (IsFirstShow) bufferLoad = 2;
            // With ItemHeight 100 and BufferLoad 2, the slack is 200 normally and 400 during the
            // first show.
            if ((posY > _startPosition.y + delta + this.ItemHeight * BufferLoad * bufferLoad) || (posY < _startPosition.y + delta - this.ItemHeight * BufferLoad * bufferLoad - _parentDeltaSize.y))
                return false;
            return true;
        }

        /// <summary>
        /// Scroll offset past the start reference in whole item heights, truncated toward zero: y
        /// 650, start 200, ItemHeight 100 give 4.
        /// </summary>
        public int RowIndexFromY(float y)
        {
            var deltaY = y - _startPosition.y;
            deltaY = deltaY / ItemHeight;
            return (int)deltaY;
        }

        /// <summary>
        /// Six-digit zero-padded index, e.g. 42 becomes "000042"; Update parses these names back to
        /// ints, so views in ObjectsInView must keep this form.
        /// </summary>
        public string GetItemName(int itemIndex)
        {
            return itemIndex.ToString("000000");
        }

        /// <summary>
        /// Set once by ItemNumInOneRow; -1 until then.
        /// </summary>
        private int deltaCenterFix = -1;

        #region Update
        /// <summary>
        /// Does nothing until at least one view has ever been created. A first pass frees views
        /// that left the band while recording the lowest and highest index among all views. A zero
        /// or negative scroll delta takes the branch that extends upward from the lowest index.
        /// </summary>
        void Update()
        {
            var currentY = (int)this.RectTransform.localPosition.y;
            var deltaY = currentY - this._currentListY;
            if (ObjectsInPool == null || ObjectsInPool.Count() == 0)
                return;
            this._currentListY = currentY;

            if (ObjectsInView.Count > 0)
            {
                var idx = 0;
                // int.Parse depends on each view being named by GetItemName; freed views carry a
                // suffix and are already out of this list.
                var maxItemIdxInView = int.Parse(ObjectsInView[idx].name);
                var minItemIdxInView = maxItemIdxInView;

                while (idx < ObjectsInView.Count)
                {
                    var item = ObjectsInView[idx];
                    var itemIdx = int.Parse(item.name);
                    maxItemIdxInView = Math.Max(maxItemIdxInView, itemIdx);
                    minItemIdxInView = Math.Min(minItemIdxInView, itemIdx);
                    if (IsItemInView(itemIdx))
                    {
                        idx++;
                    }
                    else
                    {
                        // The index is not advanced after RemoveAt, because the next view has
                        // moved into this slot.
                        ObjectsInView.RemoveAt(idx);
                        this.FreeObject(item);
                        this.HideSortSegmentFromItemIndex(itemIdx);
                    }
                }

                // Content moved up, so items after the highest shown index may have entered the
                // band.
                if (deltaY > 0)// add new item
                {
                    idx = maxItemIdxInView + 1;
                    while (idx < DataObjects.Count && IsItemInView(idx))
                    {
                        DoAdd(idx);
                        idx++;
                    }
                }
                else
                {
                    idx = minItemIdxInView - 1;
                    while (idx >= 0 && idx < DataObjects.Count && IsItemInView(idx))
                    {
                        DoAdd(idx);
                        idx--;
                    }
                }
            }
            else
            {
                // With no views shown, the first visible row is estimated from the scroll offset.
                // Up to 50 indices are skipped forward to reach one that is in view; the list is
                // then filled forward from it and backward from just before it.
                var rowIndexFirstInView = this.RowIndexFromY(this.RectTransform.localPosition.y);
                var idx = rowIndexFirstInView * ItemNumInOneRow;
                if (idx >= 0 && idx < DataObjects.Count)
                {
                    var timeout = 0;
                    while (!this.IsItemInView(idx) && timeout < 50)
                    {
                        idx++;
                        timeout++;
                    }

                    var startIdx = idx;
                    while (idx < DataObjects.Count && this.IsItemInView(idx))
                    {
                        this.DoAdd(idx);
                        idx++;
                    }

                    idx = startIdx - 1;

                    while (idx >= 0 && idx < DataObjects.Count && IsItemInView(idx))
                    {
                        this.DoAdd(idx);
                        idx--;
                    }
                }
            }

        }
        #endregion

        /// <summary>
        /// Called after DataObjects has shifted. Each view still in the band at or after fromIndex
        /// looks up its bound instance to learn its new index, then is renamed and moved. Earlier
        /// views only have their header refreshed, and views outside the band are freed.
        /// </summary>
        public void RePositionFromIndex(int fromIndex, bool addFinishItem = false)
        {
            var maxItemIndex = 0;
            // Views are renamed and placed again wherever the change is, on screen or above it.
            if (ObjectsInView.Count > 0)
            {
                for (int i = 0; i < ObjectsInView.Count; i++)
                {
                    var item = ObjectsInView[i];
                    var itemIdx = int.Parse(item.name);
                    if (this.IsItemInView(itemIdx))
                    {
                        if (itemIdx >= fromIndex)
                        {
                            var idx = DataObjects.IndexOf(item.GetComponent<IBinding>().DataInstance);
                            item.name = GetItemName(idx);
                            item.transform.localPosition = GetLocalPositionItem(idx, item.GetComponent<IBinding>().DataInstance);
                            ShowSortSegmentFromItemIndex(idx);
                            maxItemIndex = Math.Max(maxItemIndex, idx);
                        }
                        else
                        {
                            ShowSortSegmentFromItemIndex(itemIdx);
                        }
                    }
                    else
                    {
                        ObjectsInView.RemoveAt(i);
                        // Steps back so the element that slid into slot i is not skipped.
                        i--;
                        this.FreeObject(item);
                        HideSortSegmentFromItemIndex(itemIdx);
                    }
                }
            }
            // After a removal, this adds the item that follows the highest repositioned one,
            // filling the slot opened at the end of the band; if none was repositioned, index 1 is
            // tried.
            if (addFinishItem)
            {
                this.DoAdd(maxItemIndex + 1);
            }
        }

        #region FreeObject
        /// <summary>
        /// Parks a view for reuse. The "Tmp" suffix stops name lookups by index from matching it.
        /// It is moved off-screen and scaled to zero instead of deactivated, its reference-type
        /// binding is cleared, and it is queued for GetNext, which restores scale.
        /// </summary>
        public void FreeObject(GameObject obj)
        {
            if (obj != null)
            {
                obj.name += "Tmp";
                obj.GetComponent<RectTransform>().localPosition = TEMPLATE_POSITION;
                var bind = obj.GetComponent<IBinding>();
                if (bind != null && !(bind.DataInstance is ValueType))
                    bind.DataInstance = null;
                obj.transform.localScale = Vector3.zero;
                ObjectsInFree.Enqueue(obj);
            }
        }
        #endregion

        #region Calculate segment

        /// <summary>
        /// Sets the content height and keeps its width; an empty list zeroes both. Flat mode rounds
        /// rows up: 10 items in 4 columns pad by 2, so 12 / 4 = 3 rows and 10 + 300 = 310. Segment
        /// mode rounds each group separately and then adds one SegmentHeight per non-ignored group:
        /// groups of 6 and 3 in 4 columns give 2 + 1 rows plus 100. DetectLayout runs first so the
        /// viewport size is current.
        /// </summary>
        public void CalculateListSize()
        {
            if (this.RectTransform == null)
                return;

            if (this.DataObjects == null || this.DataObjects.Count == 0)
            {
                this.RectTransform.sizeDelta = Vector2.zero;
                return;
            }

            this.DetectLayout();

            var countDelta = 0;
            var numOneRow = this.ItemNumInOneRow;
            int ignoreCount = 0;
            int segmentExtHeight = 0;
            if (this.HasSegment)
            {
                foreach (var seg in SortDatas)
                {
                    if (!IgnoreHeader.Contains(seg.Key))
                    {
                        var delta = seg.Count % numOneRow;
                        if (delta > 0)
                        {
                            countDelta += (numOneRow - delta);
                        }
                    }
                    else
                    {
                        ignoreCount++;
                    }
                }
                // Ignored groups still add rows in the segment branch; only their header height is
                // left out here.
                segmentExtHeight = SegmentHeight * (SortDatas.Count - ignoreCount);
            }
            else
            {
                var delta = this.DataObjects.Count % numOneRow;
                if (delta > 0)
                {
                    countDelta += (numOneRow - delta);
                }
            }

            int newHeight = 0;

            // In IsRewardGachi mode the flat formula is used, but with HasSegment set, countDelta
            // already carries the padding of the non-ignored groups.
            if (!IsRewardGachi)
            {
                if (!HasSegment)
                {
                    newHeight = PadingTop + PadingBot + (ItemHeight * ((this.DataObjects.Count + countDelta) / numOneRow +
                    ((this.DataObjects.Count + countDelta) % numOneRow == 0 ? 0 : 1)));
                }
                else
                {
                    var childRow = 0;
                    foreach(var seg in SortDatas)
                    {
                        childRow += seg.Count / numOneRow +
                       (seg.Count % numOneRow == 0 ? 0 : 1);
                    }
                    newHeight = PadingTop + PadingBot + ItemHeight * childRow;
                }
            }
            else
            {
                newHeight = PadingTop + PadingBot + (ItemHeight * ((this.DataObjects.Count + countDelta) / numOneRow +
                ((this.DataObjects.Count + countDelta) % numOneRow == 0 ? 0 : 1)));
            }

            this.RectTransform.sizeDelta = new Vector2(this.RectTransform.sizeDelta.x, newHeight + segmentExtHeight);
            if (this.OnAfterCalculateListSize != null)
                this.OnAfterCalculateListSize.Invoke();
        }

        /// <summary>
        /// Counts items whose SortKey equals sortKey; it is 0 when HasSegment is false.
        /// </summary>
        public int CountByKey(string sortKey)
        {
            int result = 0;
            if (HasSegment)
            {
                foreach (var item in this.DataObjects)
                {
                    var obj = item as ISort;
                    if (item is ISort && sortKey.Equals(obj.SortKey))
                    {
                        result++;
                    }
                }
                return result;
            }
            return result;
        }

        /// <summary>
        /// Keeps SortDatas in step as items arrive. A known key is incremented; a new key gets a
        /// group starting at Count 1, appended at index 0 or inserted right after the previous
        /// item's group, so group order follows item order. If the previous item's key has no
        /// group, the new group is not recorded. Height is recalculated here only when a group is
        /// created.
        /// </summary>
        private void CalculateSegmentOnAdd(int index)
        {
            if (HasSegment)
            {
                if (IsForceQuickScroll) return;
                if (index < DataObjects.Count)
                {
                    object dataObj = DataObjects[index];
                    ISort sort = dataObj as ISort;
                    if (sort != null)
                    {
                        var seg = SortDatas.Where(o => o.Key == sort.SortKey).FirstOrDefault();
                        if (seg != null)
                        {
                            seg.Count++;
                        }
                        else
                        {
                            var newData = new SortingData(sort.SortKey);
                            if (index == 0)
                            {
                                SortDatas.Add(newData);
                                CalculateListSize();
                            }
                            else
                            {
                                ISort preSort = DataObjects[index - 1] as ISort;
                                var old = SortDatas.Where(o => o.Key == preSort.SortKey).FirstOrDefault();
                                if (old != null)
                                {
                                    var pos = SortDatas.IndexOf(old);
                                    SortDatas.Insert(pos + 1, newData);
                                    CalculateListSize();
                                }
                            }
                        }
                    }
                }
                else
                    Logger.Log("CalculateSegment Error: Out of range, index {0}", index.ToString(), string.Empty);
            }
        }

        /// <summary>
        /// A header is placed only at the first item of a group: at index 0 it uses SortDatas[0],
        /// and otherwise only when the previous item's key differs.
        /// </summary>
        private void ShowSortSegmentFromItemIndex(int itemIndex)
        {
            if (itemIndex >= 0 && HasSegment && DataObjects.Count > itemIndex)
            {
                var objData = DataObjects[itemIndex];
                ISort sort = objData as ISort;

                if (itemIndex == 0)
                {
                    if (SortDatas.Count > 0)
                    {
                        ShowSortingSegment(SortDatas[0], objData, itemIndex);
                    }
                }
                else
                {
                    ISort preSort = DataObjects[itemIndex - 1] as ISort;
                    if (preSort != null && !preSort.SortKey.Equals(sort.SortKey))
                    {
                        SortingData sortData = null;
                        foreach (var segmentData in this.SortDatas)
                            if (segmentData != null && !string.IsNullOrEmpty(segmentData.Key) && segmentData.Key.Equals(sort.SortKey))
                            {
                                sortData = segmentData;
                                break;
                            }

                        ShowSortingSegment(sortData, objData, itemIndex);
                    }
                }

            }
        }

        /// <summary>
        /// Returns null when the item's key has no group; itemIndex must be within DataObjects.
        /// </summary>
        private SortingData GetSegmentDataFromItemIndex(int itemIndex)
        {
            var objData = DataObjects[itemIndex];
            ISort sort = objData as ISort;
            return SortDatas.Where(o => o.Key == sort.SortKey).FirstOrDefault();
        }

        /// <summary>
        /// Frees the header only when this item is the first of its group; when the previous item
        /// shares the group, that earlier item owns the header. The header view is found by the
        /// segment index name.
        /// </summary>
        private void HideSortSegmentFromItemIndex(int itemIndex, bool forceHide = false)
        {
            if (this.HasSegment && this.SortDatas.Count() > 0 && !this.IsRewardGachi)
            {
                var currentSegment = this.GetSegmentDataFromItemIndex(itemIndex);
                if (itemIndex > 0)
                {
                    var preSegment = this.GetSegmentDataFromItemIndex(itemIndex - 1);
                    if (currentSegment != null && currentSegment.Equals(preSegment))
                    {
                        return;
                    }
                }
                var segmentIndex = SortDatas.IndexOf(currentSegment);
                GameObject seg = SegmentsInView.Where(o => o.name == GetSegmentName(segmentIndex, string.Empty)).FirstOrDefault();
                if (seg != null)
                {
                    SegmentsInView.Remove(seg);
                    this.FreeSegmentObject(seg);
                }
            }
        }

        /// <summary>
        /// The name depends only on the segment index, four digits with zero padding, e.g. 3
        /// becomes "0003"; the sortKey argument does not affect it.
        /// </summary>
        private string GetSegmentName(int segmentIndex, string sortKey)
        {
            return segmentIndex.ToString("0000");
        }

        /// <summary>
        /// If a header view for this segment already exists, it is moved into place, or parked if
        /// its key is ignored. Otherwise a free or new header is taken, bound to the group's first
        /// item, positioned, shown and recorded under its name.
        /// </summary>
        private void ShowSortingSegment(SortingData sortData, object objData, int itemIndex)
        {
            if (sortData != null)
            {
                var indexSegment = 0;
                for (int i = 0; i < SortDatas.Count; i++)
                {
                    if (sortData.Key == SortDatas[i].Key)
                    {
                        indexSegment = i;
                    }
                }
                GameObject seg = SegmentsInView.Where(o => o.name == GetSegmentName(indexSegment, string.Empty)).FirstOrDefault();
                if (seg != null)
                {
                    if (IgnoreHeader.Contains(sortData.Key))
                    {
                        seg.transform.localPosition = TEMPLATE_POSITION;
                        return;
                    }
                    seg.transform.localPosition = GetLocalPositionOfSegment(indexSegment, itemIndex);
                    seg.transform.localScale = Vector3.one;
                    return;
                }

                GameObject segItem = this.GetFreeSegment();
                // A free segment taken here for an ignored key is parked and put back in
                // SegmentsInFree.
                if (IgnoreHeader.Contains(sortData.Key))
                {
                    segItem.transform.localPosition = TEMPLATE_POSITION;
                    SegmentsInFree.Enqueue(segItem);
                    return;
                }
                segItem.name = GetSegmentName(indexSegment, string.Empty);

                var bind = segItem.GetComponent<IBinding>();
                bind.DataInstance = objData;
                segItem.transform.localPosition = GetLocalPositionOfSegment(indexSegment, itemIndex);
                segItem.transform.localScale = Vector3.one;
                SegmentsInView.Add(segItem);
            }
        }

        /// <summary>
        /// Far off-screen parking spot for freed views, freed headers and the templates.
        /// </summary>
        private readonly Vector3 TEMPLATE_POSITION = new Vector3(-100000, -100000, 0);
        /// <summary>
        /// Unlike FreeObject, this keeps scale and binding; ShowSortingSegment sets both again on
        /// reuse.
        /// </summary>
        private void FreeSegmentObject(GameObject obj)
        {
            if (obj != null)
            {
                obj.name += "Tmp";
                obj.GetComponent<RectTransform>().localPosition = TEMPLATE_POSITION;
                SegmentsInFree.Enqueue(obj);
            }
        }
        /// <summary>
        /// Views parked for reuse, served first by GetNext.
        /// </summary>
        private Queue<GameObject> ObjectsInFree = new Queue<GameObject>();
        /// <summary>
        /// Views currently showing items, each named by its item index.
        /// </summary>
        private List<GameObject> ObjectsInView = new List<GameObject>();
        /// <summary>
        /// Every item view ever instantiated; Update uses it only to tell whether anything has been
        /// created.
        /// </summary>
        private List<GameObject> ObjectsInPool = new List<GameObject>();
        private Queue<GameObject> SegmentsInFree = new Queue<GameObject>();
        private List<GameObject> SegmentsInView = new List<GameObject>();
        private List<GameObject> SegmentsInPool = new List<GameObject>();
        private Coroutine _addAsyncRoutine;
        /// <summary>
        /// Indices already counted into SortDatas in IsRewardGachi mode, so repeated DoAdd calls
        /// while scrolling count an item only once; OnClear empties it.
        /// </summary>
        private readonly HashSet<int> _rewardCountedIndices = new HashSet<int>();

        /// <summary>
        /// Destroys only parked views and headers; ObjectsInPool and SegmentsInPool keep their
        /// entries.
        /// </summary>
        public void ClearCache()
        {
            while (ObjectsInFree.Count > 0)
            {
                var item = ObjectsInFree.Dequeue();
                Destroy(item);
            }
            while (SegmentsInFree.Count > 0)
            {
                var item = SegmentsInFree.Dequeue();
                Destroy(item);
            }
        }

        /// <summary>
        /// Reuses a parked header when one exists; otherwise clones SegmentTemplate under the
        /// content rect, using the item prefab's scale.
        /// </summary>
        private GameObject GetFreeSegment()
        {
            if (SegmentsInFree.Count == 0)
            {
                var segmentObj = Instantiate(SegmentTemplate, RectTransform.position,
                    RectTransform.rotation) as GameObject;
                segmentObj.transform.SetParent(RectTransform);
                segmentObj.transform.localScale = RectTransform2.localScale;
                if (IsRewardGachi)
                    segmentObj.transform.SetAsFirstSibling();
                segmentObj.SetActive(true);
                SegmentsInPool.Add(segmentObj);
                return segmentObj;
            }
            else
            {
                return SegmentsInFree.Dequeue();
            }

        }


        #endregion
        /// <summary>
        /// Height of one group header, in the same units as ItemHeight.
        /// </summary>
        public int SegmentHeight = 50;

        #region Size
        /// <summary>
        /// Measures the viewport and sets the start reference to half its height; CalculateListSize
        /// and the first DelayBind call this.
        /// </summary>
        private void DetectLayout()
        {
            if (this == null)
                return;
            if (this.ParentRectTransform == null)
                this.ParentRectTransform = this.GetComponentInParent<RectTransform>();
            this._parentDeltaSize = this.ParentRectTransform.rect.size;
            // x is 0, so OnClear resets horizontal scroll as well.
            this._startPosition = new Vector2(0, this._parentDeltaSize.y / 2);

            this._isLayoutDetected = true;
        }

        #endregion
        void Awake()
        {
            this._isLayoutDetected = false;
            RectTransform = this.GetComponent<RectTransform>();
            // Prefab must be assigned before Awake, because its RectTransform is read here.
            RectTransform2 = Prefab.GetComponent<RectTransform>();
            StartCoroutine(FixTemplate());
            this.IsFirstShow = true;
            if(LoadingMask)
            {
                LoadingMask.SetActive(false);
            }
            // Init runs here, so the source binding is wired before any value arrives.
            this.Init();
        }

        /// <summary>
        /// Runs at end of frame and anchors the prefab at top-centre, matching the centre-x,
        /// downward-y maths of GetLocalPositionItem. In play mode both templates move to the parent
        /// and are parked. The prefab is deactivated, so its clones start inactive until DoAdd
        /// activates them. A template without an IBinding disables this component.
        /// </summary>
        IEnumerator FixTemplate()
        {
            yield return new WaitForEndOfFrame();
            // change to middle anchor for calculations
            RectTransform2.anchorMin = new Vector2(0.5f, 1);
            RectTransform2.anchorMax = new Vector2(0.5f, 1);
            if (Prefab)
            {
                // put the prefab to inactive, because it is not a real instance
                if (Application.isPlaying)
                {
                    Prefab.transform.SetParent(this.transform.parent);
                    Prefab.transform.localPosition = TEMPLATE_POSITION;
                    Prefab.transform.localScale = Vector3.one;
                    Prefab.SetActive(false);
                }

                // Checks if out prefab has a binding root in its component tree
                if (Prefab.GetComponent<IBinding>() == null)
                {
                    Debug.LogError("template item must have an Root.");
                    this.enabled = false;
                }
            }
            if (SegmentTemplate)
            {
                if (Application.isPlaying)
                {
                    SegmentTemplate.transform.SetParent(this.transform.parent);
                    SegmentTemplate.transform.localPosition = TEMPLATE_POSITION;
                    // The segment template stays active; GetFreeSegment activates its clones
                    // anyway.
                    SegmentTemplate.SetActive(true);
                }
                if (SegmentTemplate.GetComponent<IBinding>() == null)
                {
                    Debug.LogError("Segment item must have an Root.");
                    this.enabled = false;
                }
            }
        }

        // initialize the binder
        public override void Init()
        {
            // Repeat calls leave the existing wiring untouched.
            if (this.IsInit)
                return;

            this.IsInit = true;

            // the binding for source
            this.SourceBinding.Action = this.UpdateSource;

            // we bind the properties of the source value only
            this.SourceBinding.Filters = BindingFilter.Properties;
            this.SourceBinding.FilterTypes = new Type[] { typeof(IEnumerable) };
        }
        /// <summary>
        /// Update binding source
        /// </summary>
        /// <param name="value"></param>
        protected void UpdateSource(object value)
        {
            // A OneTime binder ignores new values until a clear resets IsLoaded.
            if (OneTime && this.IsLoaded)
                return;
            this.StartCoroutine(DelayBind(value));
        }


        IEnumerator DelayBind(object value)
        {
            // With async binding, the bind waits until the end of frame so layout sizes are
            // settled.
            if (IsAsyncBind) yield return new WaitForEndOfFrame();
            if (!this._isLayoutDetected)
            {
                this.DetectLayout();
                // On the first bind a null value is dropped; later nulls reach Bind, which clears
                // the list.
                if (value != null)
                    this.Bind(value);
            }
            else
                this.Bind(value);
        }

        // binds the collection
        public void Bind(object data)
        {
            if (this.DataList != null)  // update was called: remove any registered callbacks from the collection first
            {
                this.DataList.OnObjectAdd -= this.OnAdd;
                this.DataList.OnObjectInsert -= this.OnInsert;
                this.DataList.OnClear -= this.OnClear;
                this.DataList.OnObjectRemove -= this.OnRemove;
            }
            // Stops a running fill so it does not keep feeding indices from the old list.
            if (this._addAsyncRoutine != null)
                this.StopCoroutine(this._addAsyncRoutine);

            this.DataList = null;

            // Resets scroll, frees all views and headers, and empties the old data and groups
            // before the new copy is made.
            this.OnClear();
            if (data is IObservableCollection)
            {
                this.DataList = data as IObservableCollection;
                // A snapshot copy; later changes arrive through the subscribed events.
                DataObjects = DataList.GetObjects().ToList();
                this._addAsyncRoutine = this.StartCoroutine(this.AddAsync(DataObjects));
                // add new callbacks
                this.DataList.OnObjectAdd += this.OnAdd;
                this.DataList.OnObjectInsert += this.OnInsert;
                this.DataList.OnClear += this.OnClear;
                this.DataList.OnObjectRemove += this.OnRemove;
                this.IsLoaded = true;
            }
            else if (data is IEnumerable) // bind as static
            {
                // A plain enumerable has no events, so later changes to it are not reflected until
                // the next bind. A value of any other type, or null, leaves the list cleared with
                // IsLoaded false.
                var col = data as IEnumerable;
                DataObjects = col.Cast<object>().ToList();

                this._addAsyncRoutine = this.StartCoroutine(this.AddAsync(col.Cast<object>()));
                this.IsLoaded = true;
            }
        }


        private void OnClear()
        {
            // Also used as the collection's clear handler. It returns the content to its start
            // position, parks every view and header, empties data, groups and reward indices, and
            // zeroes the height.
            if (RectTransform != null)
                this.RectTransform.localPosition = _startPosition;
            foreach (var item in this.ObjectsInView)
            {
                this.FreeObject(item);
            }
            this.ObjectsInView.Clear();
            if (DataObjects != null)
                this.DataObjects.Clear();
            foreach (var item in this.SegmentsInView)
            {
                this.FreeSegmentObject(item);
            }
            this.SegmentsInView.Clear();
            if (SortDatas != null)
                this.SortDatas.Clear();
            this._rewardCountedIndices.Clear();
            this.CalculateListSize();
            // Clearing IsLoaded lets a OneTime binder accept the next source value.
            this.IsLoaded = false;
        }

        private void OnRemove(object obj)
        {
            // Must run while obj is still in DataObjects, since its index decides which view and
            // group are affected.
            var idx = this.DataObjects.IndexOf(obj);
            if (idx < 0) return;
            var itemName = GetItemName(idx);
            // The view is null when the item was not shown; FreeObject ignores null.
            var itemGo = this.ObjectsInView.Where(o => o.name == itemName).FirstOrDefault();
            if (this.HasSegment && !IsRewardGachi)
            {
                ISort currentSort = DataObjects[idx] as ISort;
                var sortdata = this.SortDatas.Where(o => o.Key.Equals(currentSort.SortKey)).FirstOrDefault();
                // The header is freed as the segment empties, whether or not a later item exists.
                if (DataObjects.Count > idx + 1)
                {
                    if (sortdata != null)
                    {

                        if (sortdata.Count == 1)
                        {
                            this.HideSortSegmentFromItemIndex(idx);
                            this.SortDatas.Remove(sortdata);
                        }
                        else
                        {
                            sortdata.Count--;
                        }
                    }
                }
                else
                {
                    if (sortdata != null)
                    {
                        if (sortdata.Count == 1)
                        {
                            this.HideSortSegmentFromItemIndex(idx);
                            this.SortDatas.Remove(sortdata);
                        }
                        else
                        {
                            sortdata.Count--;
                        }
                    }
                }
            }
            // Height is recalculated after the item leaves the list. Later views then have their
            // index looked up again and move up, and one more item is added to fill the band.
            this.ObjectsInView.Remove(itemGo);
            this.FreeObject(itemGo);
            this.DataObjects.Remove(obj);

            this.CalculateListSize();

            this.RePositionFromIndex(idx, true);
        }

        private void OnAdd(object obj)
        {
            if (DataObjects == null)
            {
                Logger.Log("Object list is null!" + this, string.Empty, string.Empty);
                return;
            }
            // Appends, runs the index path for the new last item, then recomputes height.
            this.DataObjects.Add(obj);
            this.OnAdd(this.DataObjects.Count - 1);
            this.CalculateListSize();
        }

        private void OnAdd(int index)
        {
            // Rejects indices at or past the end of DataObjects.
            if (DataObjects == null || DataObjects.Count <= index)
            {
                Logger.Log("Object list is null! " + this, string.Empty, string.Empty);
                return;
            }

            // For this mode, segment counts are updated in DoAdd instead, the first time an item
            // is shown.
            if (!this.IsRewardGachi)
            {
                this.CalculateSegmentOnAdd(index);
            }

            // Coroutines cannot start on an inactive object, so views are created only while
            // active; data and groups are still updated.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(OnAddDelay(index));
            }
        }

        private IEnumerator OnAddDelay(int index)
        {
            if (IsAsyncBind) yield return new WaitForEndOfFrame();
            if (this.gameObject != null)
            {
                // Visibility is checked after the optional frame wait, because the scroll may have
                // moved.
                if (this.IsItemInView(index))
                {
                    this.DoAdd(index);
                }
                else
                {
                    // The first item found outside the band ends first-show mode and shrinks the
                    // buffer.
                    this.IsFirstShow = false;
                }
            }
        }

        private void DoAdd(int index)
        {
            // HashSet.Add returns true only on the first visit, so each index is counted once.
            if (IsRewardGachi && _rewardCountedIndices.Add(index))
            {
                CalculateSegmentOnAdd(index);
            }
            // Show pool item if in view
            if (!this.IsItemInView(index) || index >= DataObjects.Count)
            {
                // Out-of-band or out-of-range items get no view and end first-show mode.
                IsFirstShow = false;
                return;
            }

            this.ShowSortSegmentFromItemIndex(index);
            var objName = GetItemName(index);

            var existed = this.ObjectsInView.Where(o => objName.Equals(o.name)).FirstOrDefault();
            // A view with this index name already exists, so repeated calls from Update or
            // OnAddDelay do not duplicate it.
            if (existed)
                return;

            GameObject go = GetNext(index);
            var bind = go.GetComponent<IBinding>();
            // The view is bound and positioned before it is named and activated.
            bind.DataInstance = DataObjects.ElementAt(index);
            go.GetComponent<RectTransform>().localPosition = GetLocalPositionItem(index, bind.DataInstance);

            go.name = objName;

            ObjectsInView.Add(go);
            // Clones of the inactive prefab start inactive, so activation happens here.
            go.SetActive(true);

            if (SetAsFirstSibling)
            {
                go.transform.SetAsFirstSibling();
            }

            if (onAddItem != null)
            {
                onAddItem.Invoke(go);
            }
        }

        private void OnInsert(int location, object obj)
        {
            // Inserts the item, counts its group, resizes, then shifts the views at and after
            // location. Repositioning comes before DoAdd, because a view still named with this
            // index would make DoAdd skip the new item.
            this.DataObjects.Insert(location, obj);
            if (!this.IsRewardGachi)
                this.CalculateSegmentOnAdd(location);
            this.CalculateListSize();
            this.RePositionFromIndex(location);
            this.DoAdd(location);
        }

        private IEnumerator AddAsync(IEnumerable<object> objects)
        {
            // Height is set once up front, so the scroll range is right before views appear.
            CalculateListSize();
            if (LoadingMask)
                LoadingMask.SetActive(true);
            // The count is taken at the start; items added through events during the fill go
            // through their own OnAdd.
            int count = this.DataObjects.Count();
            if(IsAsyncBind)
            yield return null;
            for (int i = 0; i < count; i++)
            {
                // With async binding, the fill yields one frame per row: with 4 columns it yields
                // before indices 3, 7, 11 and so on.
                if ((i + 1) % ItemNumInOneRow == 0 && IsAsyncBind)
                    yield return null;
                this.OnAdd(i);
            }
            if (LoadingMask)
                LoadingMask.SetActive(false);
            if(IsAsyncBind)
                yield return 1;
        }

        /// <summary>
        /// Restores the scale that FreeObject set to zero.
        /// </summary>
        public void ActiveObj(GameObject obj)
        {
            obj.transform.localScale = Vector3.one;
        }

        private GameObject GetNext(int index)
        {
            // check if have old object to reuse
            if (ObjectsInFree.Count() > 0)
            {
                // Parked views are reused before any new one is instantiated.
                var item = ObjectsInFree.Dequeue();
                ActiveObj(item);
                return item;
            }

            // New views are parented to the content rect, take the prefab rect's scale and
            // TemplateRotate, and are recorded in ObjectsInPool.
            if (RectTransform && RectTransform2)
            {
                var g = Instantiate(Prefab, RectTransform.position, RectTransform.rotation) as GameObject;
                g.transform.SetParent(RectTransform);
                g.transform.localScale = RectTransform2.localScale;
                g.transform.localEulerAngles = TemplateRotate;
                ActiveObj(g);
                ObjectsInPool.Add(g);
                return g;
            }
            else
            {
                var g = Instantiate(Prefab, this.transform.position, this.transform.rotation) as GameObject;
                g.transform.SetParent(RectTransform);
                g.transform.localScale = Prefab.transform.localScale;
                g.transform.localEulerAngles = TemplateRotate;
                ActiveObj(g);
                ObjectsInPool.Add(g);
                return g;
            }



        }

        private void Recycle(GameObject instance)
        {
            Destroy(instance);
        }

        /// <summary>
        /// Invoked by DoAdd with each view after it is bound, positioned and activated.
        /// </summary>
        [SerializeField]
        public AddItemListener onAddItem;


        [SerializeField]
        public InsertItemListener onInsertItem;

        [SerializeField]
        public RemoveItemListener onRemoveItem;

        /// <summary>
        /// Concrete UnityEvent subclasses marked Serializable so Unity can serialize and show them
        /// in the Inspector.
        /// </summary>
        [Serializable]
        public class AddItemListener : UnityEvent<GameObject> { }

        [Serializable]
        public class InsertItemListener : UnityEvent<GameObject, int> { }

        [Serializable]
        public class RemoveItemListener : UnityEvent<GameObject> { }

        /// <summary>
        /// Shows only views whose world y is within 5.5 of zero and scales the rest to zero; views
        /// stay in ObjectsInView either way.
        /// </summary>
        public void OnValueChange()
        {
            foreach (var item in ObjectsInView)
            {
                if (Math.Abs(item.transform.position.y) < 5.5f)
                {
                    item.transform.localScale = Vector3.one;
                }
                else
                {
                    item.transform.localScale = Vector3.zero;
                }
            }
        }

        /// <summary>
        /// Source binding named "DataSource"; Init points its action at UpdateSource.
        /// </summary>
        [HideInInspector]
        public BindingInfo SourceBinding = new BindingInfo { BindingName = "DataSource" };

        /// <summary>
        /// When true, DelayBind, OnAddDelay and AddAsync wait frames; when false, they run in full
        /// within the call.
        /// </summary>
        public bool IsAsyncBind =  true;
        /// <summary>
        /// One group of consecutive items sharing Key. Count is the number of items in it and
        /// starts at 1 because a group is created for its first item; UnderRowIndex starts at -1.
        /// </summary>
        public class SortingData
        {
            public SortingData(string key)
            {
                this.Key = key;
                Count = 1;
                this.UnderRowIndex = -1;
            }
            public string Key
            {
                get;
                set;
            }
            public int Count
            {
                get;
                set;
            }

            public int UnderRowIndex
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Groups in display order; a group's index here is its segment index in header names,
        /// header positions and padding sums.
        /// </summary>
        public List<SortingData> SortDatas = new List<SortingData>();
    }

}
