/*
 * Shows a bound collection as a pooled grid in which only the items whose rows fall inside the
 * viewport band, plus a buffer, get a view, and freed views are queued for reuse. Data arrives
 * through SourceBinding, then UpdateSource, DelayBind and Bind, which copies the items into
 * DataObjects, fills the grid row by row in AddAsync and follows the collection's add, insert,
 * remove and clear events. Each view is named after its zero-padded index in DataObjects, and
 * Update parses these names to free views that scroll out and to add their neighbours. With
 * HasSegment, ISort items are grouped by SortKey into SortDatas; each group gets a header view and
 * padding cells that complete its last row, which shifts item positions and the list height.
 * Update also runs an expand/collapse tween that moves the content and the views below a chosen
 * item, and an auto snap that lerps ScrollRectThreshold's verticalNormalizedPosition.
 */
#define LOGGER

using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Foundation.Databinding.Model;
using System.Linq;

using UnityEngine.UI;


namespace Foundation.Databinding.Components
{
    /// <summary>
    /// Component on the list content: its own RectTransform is moved and resized, and every pooled
    /// item and header view is parented under it.
    /// </summary>
    [AddComponentMenu("Foundation/Databinding/ListPoolSnapBinderThres")]
    public class ListPoolSnapBinderThres : Foundation.Databinding.View.BindingBase
    {

        #region Define

        #region EventDelegate

        /// <summary>
        /// Serializable UnityEvent type that carries one GameObject, so listeners can be set in the
        /// Inspector.
        /// </summary>
        [System.Serializable]
        public class AddItemListener : UnityEngine.Events.UnityEvent<GameObject> { }

        /// <summary>
        /// Serializable UnityEvent type that carries a GameObject and an int.
        /// </summary>
        [System.Serializable]
        public class InsertItemListener : UnityEngine.Events.UnityEvent<GameObject, int> { }

        /// <summary>
        /// Serializable UnityEvent type that carries one GameObject.
        /// </summary>
        [System.Serializable]
        public class RemoveItemListener : UnityEngine.Events.UnityEvent<GameObject> { }

        #endregion


        /// <summary>
        /// Init points this binding's Action at UpdateSource and limits it to IEnumerable
        /// properties.
        /// </summary>
        [UnityEngine.HideInInspector]
        public Foundation.Databinding.View.BindingBase.BindingInfo SourceBinding = new BindingInfo() { BindingName = "DataSource" };

        //Item width
        public int ItemWidth = 5;
        //Item height
        public int ItemHeight = 5;
        //List padding left
        public int PadingLeft = 5;
        //List padding top
        public int PadingTop = 5;
        //List padding right
        public int PadingRight = 5;
        //List padding bot
        public int PadingBot = 5;
        /// <summary>
        /// Number of item heights added above and below the viewport band in IsRowInView, doubled
        /// while IsFirstShow holds; with ItemHeight 100 and BufferLoad 2, rows up to 200 (first
        /// show: 400) outside the viewport still count as in view.
        /// </summary>
        public int BufferLoad = 2;

        /// <summary>
        /// Vertical space of one group header: items of the group at SortDatas index k are pushed
        /// down by (k + 1) * SegmentHeight.
        /// </summary>
        public int SegmentHeight = 50;

        /// <summary>
        /// One entry per distinct SortKey, kept in header display order; Count is the number of
        /// DataObjects items with that key.
        /// </summary>
        public class SortingData
        {
            /// <summary>
            /// Count starts at 1 because an entry is created for the item that first brings its
            /// key.
            /// </summary>
            public SortingData(string key)
            {
                Key = key;
                Count = 1;
                UnderRowIndex = -1;
            }
            public string Key { get; set; }
            public int Count { get; set; }
            public int UnderRowIndex { get; set; }
        }

        /// <summary>
        /// The position of an entry in this list is its segment index, which names its header view
        /// and sets the header and padding offsets.
        /// </summary>
        List<SortingData> SortDatas = new List<SortingData>();
        /// <summary>
        /// Views released by FreeObject, parked off-screen; GetNext reuses them before
        /// instantiating.
        /// </summary>
        Queue<GameObject> ObjectsInFree = new Queue<GameObject>();
        /// <summary>
        /// Item views currently placed; each name is the six-digit index of its data in
        /// DataObjects, so reordering DataObjects means renaming views.
        /// </summary>
        List<GameObject> ObjectsInView = new List<GameObject>();
        /// <summary>
        /// Every item view GetNext instantiated; Update does no pooling work while this is empty.
        /// </summary>
        List<GameObject> ObjectsInPool = new List<GameObject>();

        /// <summary>
        /// Header views released by FreeSegmentObject, taken first by GetFreeSegment.
        /// </summary>
        Queue<GameObject> SegmentsInFree = new Queue<GameObject>();
        /// <summary>
        /// Header views currently shown, each named by the four-digit index of its group in
        /// SortDatas.
        /// </summary>
        List<GameObject> SegmentsInView = new List<GameObject>();
        /// <summary>
        /// Every header view GetFreeSegment instantiated.
        /// </summary>
        List<GameObject> SegmentsInPool = new List<GameObject>();
		/// <summary>
		/// Far off-screen spot where templates and freed views are parked.
		/// </summary>
		readonly Vector3 TEMPLATE_POSITION = new Vector3(-100000, -100000, 0);
        /// <summary>
        /// Horizontal offset that centres the columns in the parent width; -1 means not computed
        /// yet, and ItemNumInOneRow computes it once.
        /// </summary>
        private int deltaCenterFix = -1;

        public GameObject Prefab;
        public bool HasSegment = false;
        public GameObject SegmentTemplate;
        public GameObject LoadingMask;

        /// <summary>
        /// When true, UpdateSource ignores new values while a bind is loaded; OnClear resets
        /// IsLoaded, so a clear lets the next value through.
        /// </summary>
        public bool OneTime = false;


        /// <summary>
        /// The observable source whose events are subscribed; it stays null when a plain enumerable
        /// is bound.
        /// </summary>
        protected Foundation.Databinding.Model.IObservableCollection DataList;
        protected bool IsLoaded = false;

        protected bool IsInit = false;

        /// <summary>
        /// Set in Awake and cleared the first time DoAdd or OnAddDelay meets an item out of view;
        /// while set, IsRowInView doubles its buffer.
        /// </summary>
        protected bool IsFirstShow = false;

        //pool prefab
        protected UnityEngine.RectTransform RectTransform;
        /// <summary>
        /// The prefab's RectTransform; its scale is copied onto each new item and header view.
        /// </summary>
        protected UnityEngine.RectTransform RectTransform2;

        /// <summary>
        /// When set, each added view is moved to first sibling, so it draws behind earlier
        /// siblings.
        /// </summary>
        public bool SetAsFirstSibling;

        /// <summary>
        /// When found, Update skips pooling unless its Status is SHOW.
        /// </summary>
        private SceneContext CurrentContext;

        /// <summary>
        /// Cached on first read as ItemHeight / 2 with integer division, so ItemHeight 5 gives 2.
        /// </summary>
        private float _deltaCheckRefill = -1;
        public float DeltaCheckRefill { get
            {
                if(_deltaCheckRefill < 0)
                {
                    _deltaCheckRefill = (ItemHeight / 2);
                }
                return _deltaCheckRefill;
            } }

        /// <summary>
        /// Cached on first read with the parent width known at that moment; later size changes do
        /// not change the column count or deltaCenterFix.
        /// </summary>
        private int _itemNumInOneRow = -1;
        public int ItemNumInOneRow
        {
            get
            {
                if (_itemNumInOneRow > 0)
                    return _itemNumInOneRow;
                // Example: parent width 720, paddings 5 and 5, ItemWidth 100 gives (720 - 10) /
                // 100 = 7 columns, and deltaCenterFix = (720 - (700 + 10)) / 2 = 5.
                var amountRow = ((int)_parentDeltaSize.x - PadingLeft - PadingRight) / ItemWidth;
                if (deltaCenterFix < 0)
                {
                    deltaCenterFix = ((int)_parentDeltaSize.x - ((amountRow * (ItemWidth)) + (PadingLeft + PadingRight))) / 2;
                    if (deltaCenterFix < 0)
                        deltaCenterFix = 0;
                }

                // A parent narrower than one item still gives one column, which keeps later
                // divisions by this value away from zero.
                _itemNumInOneRow = amountRow>0? amountRow: 1;
                
                return _itemNumInOneRow;
            }
        }
        /// <summary>
        /// Rows that fit between the top and bottom paddings, plus 3.
        /// </summary>
        public int TotalRowInView { get { return (((int)_parentDeltaSize.y - PadingTop - PadingBot) / ItemHeight) + 3;  } }
        /// <summary>
        /// Item count for the rows in view plus two more rows' worth.
        /// </summary>
        public int TotalPoolItem { get { return (TotalRowInView * ItemNumInOneRow) + (ItemNumInOneRow * 2);  } }

        /// <summary>
        /// Looked up once at Start; when no SceneContext is found, Update never waits on a context
        /// status.
        /// </summary>
        private void Start()
        {
            CurrentContext = this.GetComponentInParent<SceneContext>();
        }

        /// <summary>
        /// Column is index % columns and row is index / columns; for ISort data, padding cells that
        /// complete each earlier group's last row are added first, and one SegmentHeight per header
        /// up to its own pushes it down. Example: 3 columns, group A with 4 items, item 5 in group
        /// B: fakeTotal = 3 - 1 = 2, cell 7 gives row 2, column 1, and exSize is 2 * SegmentHeight.
        /// </summary>
        public Vector3 GetLocalPositionItem(int itemIndex, object data)
        {
            var amountRow = ItemNumInOneRow;

            float exSize = 0;
            // Here y holds the column and offsetY the row.
            var y = (itemIndex % amountRow);
            var offsetY = (itemIndex / amountRow);

            {
                var isort = data as ISort;
                if (isort != null)
                {
                    // When the key has no entry, IndexOf gives -1, exSize stays 0 and the loop
                    // below does not run, so the item falls back to the plain grid position.
                    var sortdata = SortDatas.Where(o => o.Key == isort.SortKey).FirstOrDefault();
                    var indexsortdata = SortDatas.IndexOf(sortdata);
                    if(indexsortdata >= 0)
                        exSize = (indexsortdata+1) * SegmentHeight;

                    var fakeTotal = 0;
                    for (int i = 0; i < indexsortdata; i++)
                    {
                        int remaining = SortDatas[i].Count % amountRow;

                        if (remaining > 0)
                        {
                            fakeTotal += amountRow - remaining;
                        }
                    }

                    offsetY = (itemIndex+ fakeTotal) / amountRow;
                    y = (itemIndex + fakeTotal) % amountRow;
                }
            }

      
            // X is measured from the parent's horizontal centre, matching the top-centre anchors
            // set in FixTemplate; with ItemWidth 100, column 2, PadingLeft 5, deltaCenterFix 5 and
            // parent width 720, x = 200 + 5 + 5 - 360 + 50 = -100. Y grows downward: row 1 with
            // ItemHeight 100 and PadingTop 5 gives -(100 + 5 + 50) - exSize.
            return new Vector3((ItemWidth * y) + PadingLeft +deltaCenterFix-(_parentDeltaSize.x/2) + (ItemWidth / 2f), ((ItemHeight * offsetY) + PadingTop + (ItemHeight / 2f)) * -1 - exSize, 0);
        }


        /// <summary>
        /// Places group segmentIndex's header in the SegmentHeight band just above the top of the
        /// row holding itemIndex; the padding cells of the groups before it are added only when
        /// HasSegment is set, but the header offset of segmentIndex * SegmentHeight always applies.
        /// </summary>
        public Vector3 GetLocalPositionOfSegment(int segmentIndex, int itemIndex)
        {
            int fakeTotal = 0;

            var amountRow = ItemNumInOneRow;
            if (HasSegment)
            {
                for (int i = 0; i < segmentIndex; i++)
                {
                    int remaining = SortDatas[i].Count % amountRow;

                    if (remaining > 0)
                    {
                        fakeTotal += amountRow - remaining;
                    }
                }
            }
            // Combined with the row term below, this centres the header SegmentHeight / 2 above
            // the row's top edge, after the k earlier headers.
            var offsetSegment = (-SegmentHeight) * segmentIndex + ItemHeight / 2 - SegmentHeight / 2;


            return new Vector3(0, offsetSegment + ((ItemHeight * ((itemIndex + fakeTotal) / ItemNumInOneRow)) + PadingTop + (ItemHeight / 2f)) * -1, 0);
        }

        /// <summary>
        /// Converts a data index to its row on screen by first adding the padding cells of the
        /// groups before it.
        /// </summary>
        public bool IsItemInView(int itemIndex)
        {
            return IsRowInView((itemIndex + GetPaddingCellsBefore(itemIndex)) / ItemNumInOneRow, itemIndex);
        }

        /// <summary>
        /// Returns 0 with no segments, an index outside DataObjects or non-ISort data; an unknown
        /// key gives FindIndex -1, which also gives 0.
        /// </summary>
        private int GetPaddingCellsBefore(int itemIndex)
        {
            if (!HasSegment || itemIndex < 0 || itemIndex >= DataObjects.Count)
                return 0;
            var isort = DataObjects[itemIndex] as ISort;
            if (isort == null)
                return 0;
            var indexsortdata = SortDatas.FindIndex(o => o.Key == isort.SortKey);
            int fakeTotal = 0;
            for (int i = 0; i < indexsortdata; i++)
            {
                int remaining = SortDatas[i].Count % ItemNumInOneRow;
                if (remaining > 0)
                    fakeTotal += ItemNumInOneRow - remaining;
            }
            return fakeTotal;
        }

        /// <summary>
        /// Computes the y of the row centre as seen from the parent, -(row * ItemHeight + PadingTop
        /// + ItemHeight / 2) plus the content's local y, and accepts it when it lies between
        /// _startPosition.y + exSize + buffer and that value minus buffer minus the parent height.
        /// Example: parent height 800 (start 400), ItemHeight 100, BufferLoad 2, no headers: the
        /// band runs from -600 to 600; row 0 with content y 400 sits at 345, in view.
        /// </summary>
        public bool IsRowInView(int rowIndex, int itemIndex)
        {
            float exSize = 0;
            if (HasSegment == true)
            {
                // With segments, an index past the data counts as out of view, which ends the add
                // loops in Update.
                if (itemIndex >= DataObjects.Count)
                {
                    Debug.Log((itemIndex));
                    return false;
                }

                var isort = DataObjects[itemIndex] as ISort;
                if(isort != null)
                {
                    var sortdata = SortDatas.Where(o => o.Key.Equals(isort.SortKey)).FirstOrDefault();
                    if (sortdata != null)
                    {
                        var indexsortdata = SortDatas.IndexOf(sortdata);
                        if (indexsortdata >= 0)
                            exSize = (indexsortdata + 1) * SegmentHeight;
                    }
                }

            }

            float start = (ItemHeight * rowIndex) + this.PadingTop + (this.ItemHeight * 0.5f);
            start *= -1;
            start += this.RectTransform.localPosition.y;



            // The band is doubled on first show, so the first fill covers more rows than later
            // scrolling does.
            int delta = 1;
            if (this.IsFirstShow)
            {
                delta = 2;
            }

            if (start > (this._startPosition.y+exSize) + ((float)(ItemHeight * (float)BufferLoad)* delta) || start < ((this._startPosition.y + exSize) - (ItemHeight * (float)BufferLoad) * delta - _parentDeltaSize.y))
                return false;

            return true;
        }

        /// <summary>
        /// The difference is cast to int before the division: y 1000, start 400, ItemHeight 100
        /// gives row 6. Update uses it only as a first guess.
        /// </summary>
        public int RowIndexFromY(float y)
        {


            return (int)(y - _startPosition.y) / ItemHeight;
        }

        #endregion

        #region Sample_testsnap

        /// <summary>
        /// Invoked by DoAdd with each view it places.
        /// </summary>
        [SerializeField]
        public ListPoolBinder.AddItemListener onAddItem;
        [SerializeField]
        public ListPoolBinder.InsertItemListener onInsertItem;
        [SerializeField]
        public ListPoolBinder.RemoveItemListener onRemoveItem;


        /// <summary>
        /// Set by DetectLayout; DelayBind runs DetectLayout on the first bind only.
        /// </summary>
        private bool _isLayoutDetected = false;

        /// <summary>
        /// Local copy of the bound items, kept in step with the collection events; its indices are
        /// the ones encoded in view names.
        /// </summary>
        public List<object> DataObjects;

        private float lastItemsPos;
        /// <summary>
        /// Content anchored y when expansion started; collapsing returns the content here.
        /// </summary>
        private float lastListPost;
        /// <summary>
        /// True from DoExpand until a collapse starts; while true Update does no pooling, so the
        /// moved views keep their tweened positions.
        /// </summary>
        private bool isListExpand = false;
        /// <summary>
        /// Anchored y the expand or collapse tween moves the content toward.
        /// </summary>
        private float targetSnap;
        /// <summary>
        /// Normalized vertical position the auto snap moves toward.
        /// </summary>
        private float targetAutoSnap;

        /// <summary>
        /// Content anchored y at the start of the current expand or collapse tween.
        /// </summary>
        private float curPosY;

        
        /// <summary>
        /// Shared tween progress for the content and each moved view; Mathf.Lerp clamps it, so
        /// everything arrives once it reaches 1.
        /// </summary>
        private float timeZero;
        private bool _doExpand = false;
        /// <summary>
        /// Setting true snapshots the start y of each ObjectsInMove view and of the content and
        /// restarts progress, so ObjectsInMove must be filled first; listCurrentYPos[i] belongs to
        /// ObjectsInMove[i]. Setting false only stores the flag.
        /// </summary>
        private bool doExpand
        {
            get
            {
                return _doExpand;
            }
            set
            {
                if (value)
                {
                    listCurrentYPos.Clear();
                    foreach (var item in ObjectsInMove)
                    {
                        listCurrentYPos.Add(item.GetComponent<RectTransform>().anchoredPosition.y);
                    }

                    curPosY = RectTransform.anchoredPosition.y;
                    timeZero = 0;
                }


                _doExpand = value;
            }
        }

        /// <summary>
        /// True while the auto snap runs; it blocks new expand and snap requests.
        /// </summary>
        private bool doAutoExpand = false;





        /// <summary>
        /// Computed on each expand frame and kept, so the collapse frames that follow reuse it for
        /// the moved views' return targets.
        /// </summary>
        private float lastTargetSnap;
        private List<float> listCurrentYPos = new List<float>();


        /// <summary>
        /// Seconds an expand or collapse takes: progress grows by deltaTime / timeTween per frame.
        /// </summary>
        public float timeTween = 0.5f;



        /// <summary>
        /// Quartic ease-out: with t normalized by d it returns b + c * (1 - (t - 1)^4); halfway, t
        /// = d / 2, gives b + 0.9375c.
        /// </summary>
        private float TestEaseOutQuart(float t, float b, float c, float d)
        {
            t /= d;
            t--;
            return -c * (t * t * t * t - 1) + b;
        }

        /// <summary>
        /// Ignored while any expansion or tween is active; otherwise scrolling is turned off for
        /// the animation, and OnTweenScrollComplete turns it back on after a collapse.
        /// </summary>
        public void OnExpandList(object binding)
        {
            if (ScrollRectThreshold != null)
            {
                if (doExpand == false && isListExpand == false && doAutoExpand == false)
                {
                    ScrollRectThreshold.enabled = false;

                    int idx = DataObjects.IndexOf(binding);
                    DoExpand(idx);

                }
            }
            else
            {
                Debug.LogError("please! re-assign ScrollRect Component to ListPoolSnapBinder");
            }
        }

        /// <summary>
        /// Same as the object overload but takes the index directly and ignores indices at or past
        /// the end of DataObjects.
        /// </summary>
        public void OnExpandList(int index)
        {
            if (ScrollRectThreshold != null)
            {
                if (doExpand == false && isListExpand == false && doAutoExpand == false && index < DataObjects.Count)
                {
                    ScrollRectThreshold.enabled = false;
                    int idx = index;
                    DoExpand(idx);
                }
            }
            else
            {
                Debug.LogError("please! re-assign ScrollRect Component to ListPoolSnapBinder");
            }
        }

        /// <summary>
        /// The content target is the snap offset of the item's row, and the views below it are
        /// collected before doExpand is set, because the setter snapshots ObjectsInMove.
        /// </summary>
        void DoExpand(int index)
        {
            var idx = index;

            _parentDeltaSize = ParentRectTransform.rect.size;
            targetSnap = CalculationSnapPosition(idx);
            lastListPost = RectTransform.anchoredPosition.y;
            lastAnchor = Mathf.Abs(RectTransform.anchoredPosition.y);
            // When the target lies below the current y, lastAnchor loses twice the distance: at y
            // 500 with target 300, lastAnchor becomes 500 - 400 = 100.
            if (targetSnap < lastListPost)
            {
                lastAnchor -= Mathf.Abs(targetSnap - lastListPost) * 2;
            }

            itemMoveDistance = Mathf.Abs(ParentRectTransform.rect.height - Mathf.Abs(lastListPost - targetSnap) + OffsetHeight) + ItemHeight;

            ObtainExpandableItems(idx);

            isListExpand = true;
            doExpand = true;
        }

        /// <summary>
        /// Acts only when expanded and idle; setting doExpand re-snapshots the current positions,
        /// so the tween starts from where the expansion ended.
        /// </summary>
        public void OnCollapseList()
        {
            if (doExpand == false && isListExpand == true)
            {
                targetSnap = lastListPost ;
                isListExpand = false;
                doExpand = true;
            }
        }

        /// <summary>
        /// Records the item and whether to expand afterwards, then converts the item's index into a
        /// normalized target for Update to lerp toward; scrolling stays enabled during the snap.
        /// </summary>
        public void OnSnapToItem(object binding, bool isExpandAfterAuto = false)
        {
            if (ScrollRectThreshold != null)
            {
                if (doExpand == false && isListExpand == false && doAutoExpand == false)
                {
                    isExpandAfterTween = isExpandAfterAuto;
                    itemObj = binding;

                    var index = DataObjects.IndexOf(this.itemObj);
                    targetAutoSnap = OnGetScrollNormalized(index).y;

                    doAutoExpand = true;
                }

            }
            else
            {
                Debug.LogError("please! re-assign ScrollRect Component to ListPoolSnapBinder");
            }
        }

        /// <summary>
        /// Same as OnSnapToItem with an index; List indexing throws for an index outside
        /// DataObjects.
        /// </summary>
        public void OnSnapToItemWithIdx(int index, bool isExpandAfterAuto = false)
        {
            if (ScrollRectThreshold != null)
            {
                if (doExpand == false && isListExpand == false && doAutoExpand == false)
                {
                    isExpandAfterTween = isExpandAfterAuto;
                    itemObj = DataObjects[index];
  

                    targetAutoSnap = OnGetScrollNormalized(index).y;

                    doAutoExpand = true;
                }

            }
            else
            {
                Debug.LogError("please! re-assign ScrollRect Component to ListPoolSnapBinder");
            }
        }

        /// <summary>
        /// Snaps toward normalized 0 with isExpandAfterTween set; at completion
        /// OnAutoTweenScrollComplete expands only when itemObj still holds an item.
        /// </summary>
        public void OnSnapSpecialItem()
        {
            if (ScrollRectThreshold != null)
            {
                if (doExpand == false && isListExpand == false && doAutoExpand == false)
                {
                    isExpandAfterTween = true;
                    targetAutoSnap =0;

                    doAutoExpand = true;
                }
            }
            else
            {
                Debug.LogError("please! re-assign ScrollRect Component to ListPoolSnapBinder");
            }
        }

        /// <summary>
        /// Lerps one view with the shared progress, then compares the rounded current and target y
        /// with Battle.Utils.RoughlyEqual, passing 2; on a match it places the view exactly on the
        /// target and reports true.
        /// </summary>
        private bool OnDoMoveItemExpand(RectTransform rect, float from, float target)
        {
            var value = Mathf.Lerp(from, target, timeZero);
            rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, value);

            var isRounded = Battle.Utils.RoughlyEqual(Mathf.RoundToInt(rect.anchoredPosition.y), Mathf.RoundToInt(target), 2);
            if (isRounded)
            {
                rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, target);
                return true;
            }
            return false;
        }


        /// <summary>
        /// Each frame runs, in order of priority: an expand or collapse tween (which returns
        /// early), the auto snap, then, unless expanded or the context is not shown, pooling that
        /// frees views out of view and adds their neighbours.
        /// </summary>
        void Update()
        {
            if (doExpand == true)
            {

                // Example: timeTween 0.5 and deltaTime 0.02 add 0.04 per frame, so progress
                // reaches 1 after 25 frames.
                timeZero += Time.deltaTime * (1 / timeTween);
                var value = Mathf.Lerp(curPosY, targetSnap, timeZero);
                RectTransform.anchoredPosition = new Vector2(RectTransform.anchoredPosition.x, value);

                bool isCompleteMoveItem = true;
                for (int i = 0; i < ObjectsInMove.Count; i++)
                {
                    var obj = ObjectsInMove[i];
                    var rect = obj.GetComponent<RectTransform>();

                    var testTargetSnap = 0f;
                    var defaultSize = ItemHeight * .5f;

                    // Expanded targets stack the i-th moved view ItemHeight * i apart, below the
                    // parent height plus OffsetHeight, shifted by lastTargetSnap; which base
                    // lastTargetSnap uses depends on the sign of the saved content y.
                    if (isListExpand == true)
                    {
                        if (lastListPost < 0)
                        {
                            lastTargetSnap = Mathf.Abs(lastListPost - targetSnap) + lastListPost;
                        }

                        else
                        {
                            lastTargetSnap = Mathf.Abs(lastListPost - targetSnap) + lastAnchor;
                        }

                        testTargetSnap = -(ParentRectTransform.rect.height + OffsetHeight + (ItemHeight * (i)) + lastTargetSnap + defaultSize);
                    }
                    else
                    {
                        // Collapse targets reuse lastTargetSnap from the expand frames, starting
                        // 1.5 ItemHeight below it and stacking one ItemHeight per view.
                        testTargetSnap = -lastTargetSnap - (ItemHeight + defaultSize) - ((ItemHeight) * i);
                    }

                    bool isComplete = OnDoMoveItemExpand(rect, listCurrentYPos[i], testTargetSnap);
                    if (!isComplete)
                    {
                        isCompleteMoveItem = false;
                    }
                }

                // The tween ends only when the content and every moved view have arrived; the
                // completion handler runs before doExpand is cleared.
                var isRounded = Battle.Utils.RoughlyEqual(Mathf.RoundToInt(RectTransform.anchoredPosition.y), Mathf.RoundToInt(targetSnap), 2);
                if (isRounded && isCompleteMoveItem)
                {
                    RectTransform.anchoredPosition = new Vector2(RectTransform.anchoredPosition.x, targetSnap);
                    OnTweenScrollComplete();

                    doExpand = false;
                }
                // Returns on every tween frame, so no pooling happens while the content is
                // animating.
                return;
            }

            else if (doAutoExpand == true)
            {
     

                // The lerp covers a fixed share of the remaining gap each frame: snapSpeed 5 and
                // deltaTime 0.02 close 10% per frame.
                var newPosition = Mathf.Lerp(ScrollRectThreshold.verticalNormalizedPosition, targetAutoSnap, snapSpeed * Time.deltaTime);
                ScrollRectThreshold.verticalNormalizedPosition = newPosition;

                // Once the position sits exactly at 0 or 1, the target is moved to that end, which
                // lets the check below succeed at the boundary.
                if (ScrollRectThreshold.verticalNormalizedPosition == 0)
                {
                    targetAutoSnap = 0;
                }
                if (ScrollRectThreshold.verticalNormalizedPosition == 1)
                {
                    targetAutoSnap = 1;
                }


                // Compared in hundredths, so 0.503 and 0.49 become 50 and 49.
                var isRounded = Battle.Utils.RoughlyEqual(Mathf.RoundToInt(ScrollRectThreshold.verticalNormalizedPosition * 100), Mathf.RoundToInt(targetAutoSnap * 100), 2);
                if (isRounded)
                {
                    ScrollRectThreshold.verticalNormalizedPosition = targetAutoSnap;
                    doAutoExpand = false;

                    OnAutoTweenScrollComplete();
                }

            }

            if(isListExpand == true)
            {
                return;
            }

            if (CurrentContext != null && CurrentContext.Status != BaseContext.ContextStatus.SHOW)
                return;

            // The sign of delta gives the scroll direction: positive means the content's local y
            // grew, so new items appear after the highest index in view.
            var curListPosY = ((int)this.RectTransform.localPosition.y);
            int delta = curListPosY- _currentListY;
            // With nothing instantiated yet, the first fill comes from AddAsync and OnAddDelay;
            // _currentListY stays unchanged until then.
            if (ObjectsInPool == null || ObjectsInPool.Count() == 0)
                return;

            this._currentListY = curListPosY;
   

            // max and min are taken over every view checked, including those freed in this pass,
            // so the extension starts just past the range held at the start of the frame.
            if(ObjectsInView.Count > 0)
            {
                int current = 0;
                int max = int.Parse((ObjectsInView[current].name));
                int min = max;
                while (current < ObjectsInView.Count)
                {
                    var item = ObjectsInView[current];

                    var idx = int.Parse(item.name);
                    max = System.Math.Max(max, idx);
                    min = System.Math.Min(min, idx);

                    if (IsItemInView(idx) == false)
                    {
                        // The index is not advanced after RemoveAt, so the element that slides
                        // into this slot is checked next.
                        ObjectsInView.RemoveAt(current);
                        FreeObject(item);
                        HideSortSegmentFromItemIndex(idx);
                    }
                    else
                        current++;
                }

                // Example: views for 6 to 20 and the content moved up: 21, 22 and so on are added
                // until one is out of view or the data ends.
                if(delta > 0)
                {
                    current = max + 1;
                    while(current < DataObjects.Count && IsItemInView(current))
                    {
                        DoAdd(current);

                        current++;
                    }
                }
                else
                {
                    current = min - 1;
                    while (current >= 0 && current < DataObjects.Count && IsItemInView(current))
                    {
                        DoAdd(current);

                        current--;
                    }
                }
            }
            else
            {
                // With no views placed, the row under the content's y gives a first index; up to
                // 50 indices are stepped through to reach the first one in view, then the grid is
                // filled forward and backward from there.
                int currentRow = RowIndexFromY(this.RectTransform.localPosition.y);
                int itemIndex = currentRow * this.ItemNumInOneRow;
                if(itemIndex >= 0 && itemIndex < DataObjects.Count)
                {
                    int i = 0;
                    while (!IsItemInView(itemIndex) && i < 50)
                    {
                        ++itemIndex;
                        ++i;
                    }

                    var current = itemIndex;
                    while (current < DataObjects.Count && IsItemInView(current))
                    {
                        DoAdd(current);

                        ++current;
                    }

                    current = itemIndex - 1;
                    while (current >= 0 && current < DataObjects.Count && IsItemInView(current))
                    {

                        DoAdd(current);

                        --current;
                    }
                }

            }
        }

        /// <summary>
        /// After an insert or removal, views at or after fromIndex are renamed and moved to the
        /// current DataObjects index of their bound data, and their headers are refreshed; views
        /// that fail the view check under their old index are freed. With addFinishItem, the item
        /// after the highest renamed index is also tried, which is 1 when nothing was renamed.
        /// </summary>
        public  void RePositionFromIndex(int fromIndex, bool addFinishItem = false)
        {
            int lastIndex = 0;
            if (ObjectsInView.Count > 0)
            {
                for (int i = 0; i < ObjectsInView.Count; i++)
                {
                    var item = ObjectsInView[i];

                    var idx = int.Parse(item.name);

                    if (IsItemInView(idx))
                    {
                        if(idx >= fromIndex)
                        {
                            // The bound instance is the key, so duplicate instances resolve to the
                            // first occurrence in DataObjects.
                            var newIdx = DataObjects.IndexOf(item.GetComponent<IBinding>().DataInstance);
                            item.name = GetItemName(newIdx);
                            item.transform.localPosition = GetLocalPositionItem(newIdx, item.GetComponent<IBinding>().DataInstance);

                            ShowSortSegmentFromItemIndex(newIdx);
                            lastIndex = Math.Max(lastIndex, newIdx);
                        }
                        else
                        {
                            ShowSortSegmentFromItemIndex(idx);
                        }
                    }
                    else
                    {
                        // The view is removed and the loop index stepped back, so the element
                        // that slides into slot i is checked next.
                        ObjectsInView.RemoveAt(i);
                        FreeObject(item);
                        HideSortSegmentFromItemIndex(idx);
                        i--;
                    }
                }
            }

            if(addFinishItem)
                DoAdd(lastIndex + 1);
        }

        /// <summary>
        /// Callers remove the view from ObjectsInView first; the "Tmp" suffix keeps name lookups by
        /// index from matching it. It is parked, scaled to zero (ActiveObj restores the scale on
        /// reuse), and reference data is cleared while boxed value-type data stays.
        /// </summary>
        public void FreeObject(GameObject obj)
        {
            if (obj != null)
            {
                obj.name = obj.name + "Tmp";
                obj.GetComponent<RectTransform>().localPosition = TEMPLATE_POSITION;
                var binding = obj.GetComponent<IBinding>();
                if (binding != null)
                    if (!(binding.DataInstance is ValueType)) binding.DataInstance = null;
                obj.transform.localScale = Vector3.zero;

                ObjectsInFree.Enqueue(obj);
            }
        }

        /// <summary>
        /// Height is both paddings plus whole rows times ItemHeight plus one SegmentHeight per
        /// group; empty data sets the size to zero in both axes. Example: 3 columns, groups of 4
        /// and 2: fakeTotal = 2 + 1 = 3, 9 cells make 3 rows, so 10 + 300 + 2 * SegmentHeight.
        /// DetectLayout runs on each call, refreshing the parent size.
        /// </summary>
        public void CalculateListSize()
        {
            if (this.DataObjects == null || this.DataObjects.Count == 0)
            {
                this.RectTransform.sizeDelta = Vector2.zero;
                return;
            }
            DetectLayout();


            var amountRow = ItemNumInOneRow;



            int remaining = this.DataObjects.Count % amountRow;

            var fakeTotal = 0;
            var segmentSum = 0;
            if (HasSegment)
            {
                foreach (var sort in SortDatas)
                {

                    remaining = sort.Count %amountRow;

                    if (remaining > 0)
                    {
                        fakeTotal += amountRow - remaining;
                    }
                }
                segmentSum = SegmentHeight * SortDatas.Count;
            }
            else
            {
                if (remaining > 0)
                {
                    fakeTotal += amountRow - remaining;
                }
            }


            // The second term rounds the cell count up to whole rows: 7 cells in 3 columns give 2
            // + 1 = 3 rows.
            listHeight = this.PadingTop + this.PadingBot + (this.ItemHeight * ((this.DataObjects.Count() + fakeTotal) / amountRow + ((this.DataObjects.Count() + fakeTotal) % amountRow == 0 ? 0 : 1)));
            this.RectTransform.sizeDelta = new Vector2(this.RectTransform.sizeDelta.x, listHeight + segmentSum);
        }

        #endregion

        #region Sample_DataBinding

        /// <summary>
        /// Prefab must be assigned here, as its RectTransform is read directly; template setup
        /// waits for the end of the frame in FixTemplate.
        /// </summary>
        private void Awake()
        {
            _isLayoutDetected = false;
            //pool prefab
            this.RectTransform = this.GetComponent<RectTransform>();
            this.RectTransform2 = this.Prefab.GetComponent<RectTransform>();
            this.StartCoroutine(FixTemplate());
            this.IsFirstShow = true;

            if(LoadingMask)
                LoadingMask.SetActive(false);


            Init();
        }

		/// <summary>
		/// After the first frame ends, the prefab is anchored top-centre, which matches item
		/// positions measured from the horizontal centre and the top; both templates move to this
		/// object's parent, off-screen, and a template without IBinding disables the component.
		/// </summary>
		IEnumerator FixTemplate () {

			yield return new WaitForEndOfFrame ();

            RectTransform2.anchorMin = new Vector2(0.5f, 1f);
            RectTransform2.anchorMax = new Vector2(0.5f, 1f);

			if (this.Prefab) {
				if (Application.isPlaying) {
					// Moved next to the content rather than under it, so templates are never among
					// its children.
					this.Prefab.transform.SetParent (this.transform.parent);
					this.Prefab.transform.localPosition = TEMPLATE_POSITION;
					this.Prefab.transform.localScale = Vector3.one;
					// Kept inactive; instances copy that state until DoAdd activates them, while
					// the header template stays active.
					this.Prefab.SetActive (false);
				}
				if (this.Prefab.GetComponent<IBinding> () == null) {
					Debug.LogError ("template item must have an Root.");
					enabled = false;
				}
			}

			if (this.SegmentTemplate) {
				if (Application.isPlaying) {
					this.SegmentTemplate.transform.SetParent (this.transform.parent);
					this.SegmentTemplate.transform.localPosition = TEMPLATE_POSITION;
					this.SegmentTemplate.SetActive (true);
				}
				if (this.SegmentTemplate.GetComponent<IBinding> () == null) {
					Debug.LogError ("Segment item must have an Root.");
					enabled = false;
				}
			}




		}

        /// <summary>
        /// Uses ParentRectTransform, or GetComponentInParent when it is unassigned; the visible
        /// band is centred on half its height.
        /// </summary>
        private void DetectLayout()
        {
            if (this.ParentRectTransform == null)
                this.ParentRectTransform = this.GetComponentInParent<RectTransform>();

            _parentDeltaSize = ParentRectTransform.rect.size;
            // Example: parent height 800 puts the start at y 400, which OnClear also uses as the
            // content's reset position.
            _startPosition = new Vector2(0, _parentDeltaSize.y / 2);

            this._isLayoutDetected = true;
        }

        /// <summary>
        /// Runs once; later calls return at once.
        /// </summary>
        public override void Init()
        {
            if (this.IsInit)
                return;

            this.IsInit = true;

            SourceBinding.Action = new System.Action<object>(UpdateSource);
            SourceBinding.Filters = Foundation.Databinding.View.BindingBase.BindingFilter.Properties;
            SourceBinding.FilterTypes = new System.Type[] { typeof(System.Collections.IEnumerable) };
        }

        /// <summary>
        /// The bind itself is deferred to the end of the frame by DelayBind.
        /// </summary>
        protected void UpdateSource(object value)
        {
            if (this.OneTime && this.IsLoaded)
                return;

            StartCoroutine(DelayBind(value));
        }

        /// <summary>
        /// On the first call layout is detected and a null value is skipped; on later calls null
        /// reaches Bind, which clears the list.
        /// </summary>
        private IEnumerator DelayBind(object value)
        {
            yield return new WaitForEndOfFrame();
            if (!this._isLayoutDetected)
            {
                this.DetectLayout();
                if (value != null)
                {
                    this.Bind(value);
                }
            }
            else
            {
                this.Bind(value);
            }
        }


        /// <summary>
        /// Unsubscribes the old collection, stops a pending fill and clears every view before the
        /// new data is read. For an observable collection the fill starts first, but AddAsync
        /// yields before its first add, so the event handlers are already attached when items
        /// arrive; any other value leaves the list empty.
        /// </summary>
        public void Bind(object data)
        {
            if (this.DataList != null)
            {
                // Removing a fresh delegate works because delegate equality compares target and
                // method.
                this.DataList.OnObjectAdd -= new System.Action<object>(this.OnAdd);
                this.DataList.OnObjectInsert -= new System.Action<int, object>(this.OnInsert);
                this.DataList.OnClear -= new System.Action(this.OnClear);
                this.DataList.OnObjectRemove -= new System.Action<object>(this.OnRemove);
            }

            if (this._addAsyncRoutine != null)
                StopCoroutine(this._addAsyncRoutine);
            this.DataList = null;

            OnClear();
            if (data is Foundation.Databinding.Model.IObservableCollection)
            {
                this.DataList = data as Foundation.Databinding.Model.IObservableCollection;

                // A snapshot: later changes arrive only through the subscribed events.
                this.DataObjects = this.DataList.GetObjects().ToList();

                this._addAsyncRoutine = StartCoroutine(this.AddAsync(DataObjects));

                this.DataList.OnObjectAdd += new System.Action<object>(this.OnAdd);
                this.DataList.OnObjectInsert += new System.Action<int, object>(this.OnInsert);
                this.DataList.OnClear += new System.Action(this.OnClear);
                this.DataList.OnObjectRemove += new System.Action<object>(this.OnRemove);

                IsLoaded = true;
            }
            else if (data is System.Collections.IEnumerable)
            {

                var newData = data as System.Collections.IEnumerable;

                this.DataObjects = newData.Cast<object>().ToList();

                this._addAsyncRoutine = StartCoroutine(this.AddAsync(newData.Cast<object>()));
                IsLoaded = true;
            }
        }
        /// <summary>
        /// Resets the content to the start position, frees all item and header views, empties the
        /// data and groups, and recomputes the size, which becomes zero.
        /// </summary>
        private void OnClear()
        {
            this.RectTransform.localPosition = _startPosition;

            foreach (var obj in ObjectsInView)
            {
                FreeObject(obj);
            }
            this.ObjectsInView.Clear();
            if(this.DataObjects != null)
                this.DataObjects.Clear();
            foreach (var obj in SegmentsInView)
            {
                FreeSegmentObject(obj);
            }
            this.SegmentsInView.Clear();
            if (this.SortDatas != null)
                this.SortDatas.Clear();

            this.CalculateListSize();
            IsLoaded = false;
        }

        /// <summary>
        /// Example: 42 becomes "000042"; Update reads the index back with int.Parse.
        /// </summary>
        public string GetItemName(int itemIndex)
        {
            return itemIndex.ToString("000000");
        }

        /// <summary>
        /// The index and view are found while the item is still in DataObjects; the group count
        /// drops, and a group losing its last item loses its header and entry. After removal the
        /// list is resized and later views move up one slot, with the item after them tried to fill
        /// the gap.
        /// </summary>
        void OnRemove(object obj)
        {
            var index = DataObjects.IndexOf(obj);

            var itemName = GetItemName(index);
            var findObj = ObjectsInView.Where(o => o.name == itemName).FirstOrDefault();
            if(HasSegment)
            {
                //Fix Segment-
                //Sample A
                //          A                   A
                //  ------------     ->   ------------
                //          1                   1
                //          2                   2
                //          3                   3
                //          4                   2
                //          5                   3
                //          6
                //Sample B
                //          A                   A
                //  ------------     ->   ------------
                //          1                   1
                //          2                   2
                //          3                   3
                //          4                   4
                //          5                   3
                //          6

                var currentSort = DataObjects[index] as ISort;
                // Group lookup and HideSortSegmentFromItemIndex read DataObjects at index and
                // index - 1, so all of this runs before the item is removed.
                var currentSortData = SortDatas.Where(o => o.Key.Equals(currentSort.SortKey)).FirstOrDefault();
                if ((DataObjects.Count > index + 1))
                {
                    if(currentSortData != null)
                    { 
                        if (currentSortData.Count == 1)
                        {
                            HideSortSegmentFromItemIndex(index);
                            SortDatas.Remove(currentSortData);
                        }
                        else
                            currentSortData.Count--;
                    }
                }
                else if (currentSortData != null)
                {
                    if(currentSortData.Count == 1)
                    {
                        HideSortSegmentFromItemIndex(index);
                        SortDatas.Remove(currentSortData);
                    }
                    else
                        currentSortData.Count--;
                }
            }

            // When the item had no view, findObj is null and both calls do nothing.
            ObjectsInView.Remove(findObj);
            FreeObject(findObj);
            this.DataObjects.Remove(obj);
            CalculateListSize();
            RePositionFromIndex(index, true);

        }

        /// <summary>
        /// Appended, resized, then handed to OnAdd(int) for group counting and view creation.
        /// </summary>
        private void OnAdd(object obj)
        {
            this.DataObjects.Add(obj);
            CalculateListSize();

            this.OnAdd(DataObjects.Count - 1);
        }

        /// <summary>
        /// Content local y seen by the previous Update, compared to get the scroll direction.
        /// </summary>
        int _currentListY = 0;

        /// <summary>
        /// Groups are counted at once; the view waits for the end of the frame, and only while this
        /// GameObject is active in the hierarchy.
        /// </summary>
        private void OnAdd(int index)
        {
            CalculateSegmentOnAdd(index);
            
            if(this.gameObject.activeInHierarchy)
            {
                this.StartCoroutine(this.OnAddDelay(index));
            }
        }

        /// <summary>
        /// A linear scan of DataObjects; it returns 0 when HasSegment is off.
        /// </summary>
        public int CountByKey(string sortKey)
        {
            int count = 0;
            if(HasSegment)
            {
                foreach (var obj in DataObjects)
                {
                    var isort = obj as ISort;
                    if (sortKey.Equals(isort.SortKey))
                    {
                        ++count;
                    }
                }
                return count;
            }
            return count;
        }

        /// <summary>
        /// An existing key just gains one; a new key at index 0 is appended to SortDatas, and
        /// elsewhere it is inserted right after the group of the previous item, so groups [A, B]
        /// with a new key C after an A item become [A, C, B]. When the previous item's key has no
        /// entry, nothing is added.
        /// </summary>
        private void CalculateSegmentOnAdd(int index)
        {
            if (HasSegment == false)
                return;

            if (index < DataObjects.Count)
            {
                var obj = DataObjects[index];
                var isort = obj as ISort;
                if (isort != null)
                {
                    var sortdata = SortDatas.Where(o => o.Key == isort.SortKey).FirstOrDefault();
                    if (sortdata != null)
                    {
                        sortdata.Count++;
                    }
                    else
                    {
                        var currentSortData = new SortingData(isort.SortKey);

                        if (index == 0)
                        {
                            SortDatas.Add(currentSortData);
                            CalculateListSize();
                        }
                        else
                        {

                            var preSort = DataObjects[index - 1] as ISort;
                            var preData = SortDatas.Where(o => o.Key == preSort.SortKey).FirstOrDefault();
                            if (preData != null)
                            {
                                var idx = SortDatas.IndexOf(preData);
                                SortDatas.Insert(idx + 1, currentSortData);
                                CalculateListSize();
                            }

                        }

            
                    }
                }
            }
            else
            {
                Logger.Log("CalculateSegment Error: Out of range, index {0}", index.ToString(), string.Empty);
            }
        }

        /// <summary>
        /// A header is placed only for the first item of a group: index 0 always takes the first
        /// group's header, and any later item does so when its key differs from the previous
        /// item's.
        /// </summary>
        private void ShowSortSegmentFromItemIndex(int itemIndex)
        {
            if (HasSegment == false)
                return;

            if (SortDatas.Count() > 0)
            {
                var obj = DataObjects[itemIndex];
                var isort = obj as ISort;

                if (itemIndex == 0)
                {
                    ShowSortingSegment(SortDatas[0], obj, itemIndex);
                }
                else
                {
                    var preObj = DataObjects[itemIndex - 1];
                    var preSort = preObj as ISort;

                    if (preSort.SortKey.Equals(isort.SortKey) == false)
                    {
                        var sortData = SortDatas.Where(o => o.Key == isort.SortKey).FirstOrDefault();
                        ShowSortingSegment(sortData, obj, itemIndex);
                    }
                }
            }
        }

        private int GetSegmentIndexFromItemIndex(int itemIndex)
        {
            var sortData = GetSegmentDataFromItemIndex(itemIndex);

            return SortDatas.IndexOf(sortData);
        }

        /// <summary>
        /// Returns null when the item's key has no entry.
        /// </summary>
        private SortingData GetSegmentDataFromItemIndex(int itemIndex)
        {
            var obj = DataObjects[itemIndex];
            var isort = obj as ISort;
            return SortDatas.Where(o => o.Key == isort.SortKey).FirstOrDefault();
        }

        /// <summary>
        /// Acts only when the item starts its group; an item whose previous neighbour shares its
        /// group returns early, and otherwise the header named after the group's index is freed.
        /// </summary>
        private void HideSortSegmentFromItemIndex(int itemIndex, bool forceHide = false)
        {
            if (HasSegment == false)
                return;

            if(SortDatas.Count() > 0)
            {
                var currentSortData = GetSegmentDataFromItemIndex(itemIndex);
                if(itemIndex > 0)
                {
                    var preSortData = GetSegmentDataFromItemIndex(itemIndex - 1);
                    if (currentSortData.Equals(preSortData))
                        return;
                }


                var segmentIndex = SortDatas.IndexOf(currentSortData);
                var segment = SegmentsInView.Where(o => o.name == GetSegmentName(segmentIndex, string.Empty)).FirstOrDefault();
                if (segment != null)
                {
                    SegmentsInView.Remove(segment);
                    FreeSegmentObject(segment);
                }
            }

        }

        /// <summary>
        /// The name depends only on segmentIndex: 3 gives "0003".
        /// </summary>
        private string GetSegmentName(int segmentIndex, string sortKey)
        {
            return segmentIndex.ToString("0000");
        }

        /// <summary>
        /// A header already in view under this group's index is only repositioned; otherwise a free
        /// one is bound to the item's data, named and placed. Null sortData does nothing.
        /// </summary>
        private void ShowSortingSegment(SortingData sortData, object objData, int itemIndex)
        {
            if (sortData != null)
            {
                var idsort = SortDatas.IndexOf(sortData);
                var segment = SegmentsInView.Where(o => o.name == GetSegmentName(idsort, string.Empty)).FirstOrDefault();

                if (segment != null)
                {
                    segment.transform.localPosition = GetLocalPositionOfSegment(idsort, itemIndex);
                    return;
                }

                var newSegment = GetFreeSegment();
                newSegment.name = GetSegmentName(idsort, string.Empty);
                newSegment.GetComponent<IBinding>().DataInstance = objData;
                newSegment.transform.localPosition = GetLocalPositionOfSegment(idsort, itemIndex);
                SegmentsInView.Add(newSegment);
            }
        }

        private void HideSortingSegment(SortingData sortData, object objData)
        {
            if (sortData != null)
            {
                var segment = SegmentsInView.Where(o => o.name == sortData.Key).FirstOrDefault();
                FreeSegmentObject(segment);
            }
        }

        /// <summary>
        /// Callers remove the header from SegmentsInView; unlike FreeObject, it keeps its scale and
        /// binding.
        /// </summary>
        private void FreeSegmentObject(GameObject obj)
        {
            if (obj != null)
            {
                obj.name = obj.name + "Tmp";
                obj.GetComponent<RectTransform>().localPosition = TEMPLATE_POSITION;

                SegmentsInFree.Enqueue(obj);
            }
        }

        /// <summary>
        /// Destroys every parked item and header view; views currently shown are left alone.
        /// </summary>
        public void ClearCache()
        {
            while(ObjectsInFree.Count > 0)
            {
                var obj = ObjectsInFree.Dequeue();
                Destroy(obj);
            }

            while(SegmentsInFree.Count > 0)
            {
                var obj = SegmentsInFree.Dequeue();
                Destroy(obj);
            }
        }

        /// <summary>
        /// Reuses a parked header first; a new one goes under the content with the item prefab's
        /// scale and stays active.
        /// </summary>
        private GameObject GetFreeSegment()
        {

            if (this.SegmentsInFree.Count == 0)
            {
                var obj = GameObject.Instantiate<GameObject>(SegmentTemplate, RectTransform.position, RectTransform.rotation);
                obj.transform.SetParent(RectTransform);
                obj.transform.localScale = RectTransform2.localScale;
                obj.SetActive(true);

                SegmentsInPool.Add(obj);
                return obj;
            }
            return this.SegmentsInFree.Dequeue();
        }

        /// <summary>
        /// Waits for the end of the frame; the first item that is then out of view ends the
        /// first-show doubled buffer.
        /// </summary>
        private IEnumerator OnAddDelay(int index)
        {
            yield return new WaitForEndOfFrame();
            if (this.IsItemInView(index))
            {
                this.DoAdd(index);
            }
            else
            {
                IsFirstShow = false;
            }
        }

        /// <summary>
        /// Rejects out-of-view or past-the-end indices, shows the group header if the item starts a
        /// group, and returns when a view with this index's name exists, so each index has at most
        /// one view. It then binds, positions, names and activates a view and raises onAddItem.
        /// </summary>
        void DoAdd(int index)
        {
            if (!this.IsItemInView(index) || index >= this.DataObjects.Count())
            {
                IsFirstShow = false;
                return;
            }

            ShowSortSegmentFromItemIndex(index);

            string objName = this.GetItemName(index);
            GameObject item = this.ObjectsInView.Where(o => objName.Equals(o.name)).FirstOrDefault();
            if (item)
                return;
            var tf = this.GetNext(index);
            var binding = tf.GetComponent<IBinding>();
            binding.DataInstance = this.DataObjects.ElementAt(index);
            tf.GetComponent<RectTransform>().localPosition = GetLocalPositionItem(index, binding.DataInstance);
            tf.name = objName;
            this.ObjectsInView.Add(tf);
            tf.SetActive(true);
            if (this.SetAsFirstSibling)
                tf.transform.SetAsFirstSibling();
            if (this.onAddItem != null)
                this.onAddItem.Invoke(tf);
        }

        /// <summary>
        /// The data is inserted first so group counting, sizing and the renaming pass see the new
        /// indices; existing views at or after location shift down before the new item's view is
        /// added.
        /// </summary>
        private void OnInsert(int location, object obj)
        {
            this.DataObjects.Insert(location, obj);
            CalculateSegmentOnAdd(location);
            CalculateListSize();

            RePositionFromIndex(location, false);
            DoAdd(location);
        }

        /// <summary>
        /// Waits one frame, then queues each index through OnAdd, which also builds SortDatas in
        /// order; it yields before each index that completes a row, so with 3 columns items 0 and 1
        /// go out together, then 2 to 4. The count is read once, and the loading mask is shown
        /// throughout.
        /// </summary>
        IEnumerator AddAsync(IEnumerable<object> objects)
        {
            this.CalculateListSize();

            if (LoadingMask)
                LoadingMask.SetActive(true);

            int cnt = DataObjects.Count();
            yield return null;
            for(int i = 0; i < cnt; i ++)
            {
                if (((i+1) % ItemNumInOneRow) == 0)
                    yield return null;
                OnAdd(i);
            }

            if (LoadingMask)
                LoadingMask.SetActive(false);

            yield return 1;
        }
        /// <summary>
        /// Restores the full scale that FreeObject set to zero.
        /// </summary>
        public void ActiveObj(UnityEngine.GameObject obj)
        {
            obj.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Reuses a parked view first; otherwise the prefab is instantiated under the content with
        /// the prefab's scale and recorded in ObjectsInPool.
        /// </summary>
        private GameObject GetNext(int index)
        {

            if (ObjectsInFree.Count() > 0)
            {
                var obj = ObjectsInFree.Dequeue();
                this.ActiveObj(obj);
                return obj;
            }
            if ((bool)RectTransform && (bool)RectTransform2)
            {
                var obj = GameObject.Instantiate<GameObject>(this.Prefab, RectTransform.position, RectTransform.rotation);
                obj.transform.SetParent(RectTransform);
                obj.transform.localScale = RectTransform2.localScale;
                this.ActiveObj(obj);

                ObjectsInPool.Add(obj);
                return obj;
            }

            var instance = GameObject.Instantiate<GameObject>(this.Prefab, this.transform.position, this.transform.rotation);
            instance.transform.SetParent(this.RectTransform);
            instance.transform.localScale = this.Prefab.transform.localScale;
            this.ActiveObj(instance);
            ObjectsInPool.Add(instance);
            return instance;
        }

        private void Recycle(GameObject instance)
        {
            GameObject.Destroy(instance);
        }

        /// <summary>
        /// Views whose world y lies within 5.5 of zero get full scale; all other views in
        /// ObjectsInView are scaled to zero.
        /// </summary>
        public void OnValueChange()
        {
            foreach(var itemObj in ObjectsInView)
            {
                if(System.Math.Abs(itemObj.transform.position.y) < 5.5f)
                {
                    itemObj.transform.localScale = Vector3.one;
                }
                else
                {
                    itemObj.transform.localScale = Vector3.zero;
                }
            }
        }


        /// <summary>
        /// The item's top edge, headers and padding included, is converted into the parent's space
        /// and compared with the parent's centre; dividing that distance by the scrollable range
        /// (content size minus parent size) and subtracting it from the current normalized position
        /// gives the target, clamped to 0..1. Example: content 2000 and parent 800 give a range of
        /// 1200, so a 600 distance moves 0.5.
        /// </summary>
        public Vector2 OnGetScrollNormalized(int index)
        {
            // The target offset is the top of the item's real row, including section headers and
            // padding cells.
            int offsetY = (int)(GetLocalPositionItem(index, DataObjects[index]).y + PadingTop + ItemHeight / 2f);
            int offsetX = -index * ItemWidth;


     
            Vector3 clipPosition = GetWorldPointInWidget(ParentRectTransform, this.ScrollRectThreshold.content.TransformPoint(0, offsetY, 0));
            Vector3 viewPosition = GetWorldPointInWidget(ParentRectTransform, GetWidgetWorldPoint(ParentRectTransform));

            Vector3 delta = viewPosition - clipPosition;
            delta.z = 0;

            // Adding half the parent height lines the item's top up with the parent's top edge
            // instead of its centre.
            delta += new Vector3(0, ParentRectTransform.rect.height * 0.5f, 0);

            if (!ScrollRectThreshold.horizontal) delta.x = 0f;
            if (!ScrollRectThreshold.vertical) delta.y = 0f;


            Vector2 second = new Vector2(
     delta.x / (ScrollRectThreshold.content.rect.size.x - ParentRectTransform.rect.size.x),
     delta.y / (ScrollRectThreshold.content.rect.size.y - ParentRectTransform.rect.size.y)
 );
            // Position the scrollview
            Vector2 first = ScrollRectThreshold.normalizedPosition - second;
            first.x = Mathf.Clamp01(first.x);
            first.y = Mathf.Clamp01(first.y);

            return first;
        }

        /// <summary>
        /// Returns the rect's centre in world space: with pivot (0.5, 1) and height 800, the offset
        /// is -400 in y.
        /// </summary>
        private Vector3 GetWidgetWorldPoint(RectTransform target)
        {
            var offset = new Vector3((0.5f - target.pivot.x) * target.rect.size.x, (0.5f - target.pivot.y) * target.rect.size.y, 0.0f);
            var localPosition = target.localPosition + offset;
            return target.parent.TransformPoint(localPosition);
        }

        private Vector3 GetWorldPointInWidget(RectTransform target, Vector3 worldPoint)
        {
            return target.InverseTransformPoint(worldPoint);
        }

        /// <summary>
        /// Row offset of an index, with no header or padding cells: index 7 with 3 columns and
        /// ItemHeight 100 gives row 2 and 200.
        /// </summary>
        private float CalculationSnapPosition(int idx)
        {
            var offsetValY = Mathf.FloorToInt((float)idx / (float)ItemNumInOneRow);
            return offsetValY * ItemHeight;
        }
        #endregion

        # region testSnap


        /// <summary>
        /// Absolute content y at expansion, adjusted in DoExpand; used for lastTargetSnap when the
        /// saved content y is not negative.
        /// </summary>
        private float lastAnchor = 0;

        private float itemMoveDistance = 0;
        /// <summary>
        /// When set, a finished auto snap expands the snapped item instead of turning scrolling
        /// back on.
        /// </summary>
        private bool isExpandAfterTween = false;

        /// <summary>
        /// Called after every expand and collapse, including OnForceCollapse.
        /// </summary>
        [HideInInspector]
        public Action callbackOnTween;

        /// <summary>
        /// Extra gap added below the parent height when the moved views are pushed down.
        /// </summary>
        public float OffsetHeight;

        /// <summary>
        /// Views below the expanded item, sorted by index; only these are animated.
        /// </summary>
        private List<GameObject> ObjectsInMove = new List<GameObject>();
        /// <summary>
        /// Stopped on rebind, so a fill still running for the previous data adds nothing more.
        /// </summary>
        private Coroutine _addAsyncRoutine;

        /// <summary>
        /// Its size gives the column count, the visible band and the scroll snap range.
        /// </summary>
        public UnityEngine.RectTransform ParentRectTransform;
        public ScrollRectThreshold ScrollRectThreshold;

        [TooltipAttribute("use only for auto snap")]
        public float snapSpeed = 5f;                                             // how fast to interpolte
       

        /// <summary>
        /// Data item of the last snap request; OnAutoTweenScrollComplete consumes it.
        /// </summary>
        private object itemObj;

        /// <summary>
        /// Refreshed by DetectLayout and DoExpand.
        /// </summary>
        private Vector2 _parentDeltaSize;
        private Vector2 _startPosition;

        /// <summary>
        /// Height of rows and paddings, without headers.
        /// </summary>
        private int listHeight;


        /// <summary>
        /// Takes in-view views whose index is greater than idx and sorts them by index, so the i-th
        /// moved view gets the i-th slot below the viewport.
        /// </summary>
        private void ObtainExpandableItems(int idx)
        {
            ObjectsInMove.Clear();

            for (int i = 0; i < ObjectsInView.Count; i++)
            {
                var item = ObjectsInView[i];

                var itemidx = int.Parse(item.name);

                if (IsItemInView(itemidx) && itemidx > idx)
                {
                    ObjectsInMove.Add(item);
                }
            }

            ObjectsInMove = ObjectsInMove.OrderBy(m => int.Parse(m.name)).ToList();
        }


        /// <summary>
        /// After a collapse the moved views are released and scrolling comes back; after an
        /// expansion both stay as they are so the collapse can reuse them.
        /// </summary>
        private void OnTweenScrollComplete()
        {
            if (isListExpand == false)
            {
                if (ObjectsInMove.Count > 0)
                {
                    ObjectsInMove.Clear();
                }

                ScrollRectThreshold.enabled = true;
            }

            if (callbackOnTween != null)
            {
                callbackOnTween();
            }
        }

        /// <summary>
        /// Collapses with no tween: the content jumps back and each moved view returns to its grid
        /// position.
        /// </summary>
        public void OnForceCollapse()
        {
            if (doExpand == false && isListExpand == true)
            {
                targetSnap = lastListPost;
                isListExpand = false;
                // Jumps straight back with no tween, and the moved items go back to their rows.
                RectTransform.anchoredPosition = new Vector2(RectTransform.anchoredPosition.x, targetSnap);
                foreach (var item in ObjectsInMove)
                {
                    item.transform.localPosition = GetLocalPositionItem(int.Parse(item.name), item.GetComponent<IBinding>().DataInstance);
                }

                OnTweenScrollComplete();
                doExpand = false;
            }
        }
        
        /// <summary>
        /// Scrolling comes back unless an expansion follows; that expansion goes through
        /// OnExpandList, which turns scrolling off again, and itemObj is then cleared.
        /// </summary>
        private void OnAutoTweenScrollComplete()
        {
            if (isExpandAfterTween == false)
            {
                ScrollRectThreshold.enabled = true;
            }

            if (isExpandAfterTween == true && itemObj != null)
            {
                isExpandAfterTween = false;
                OnExpandList(itemObj);

                itemObj = null;
            }
        }
        #endregion
    }
}
