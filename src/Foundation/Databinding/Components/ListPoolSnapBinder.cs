/*
 * Keeps a vertically scrolling grid of bound items filled only around the visible window, reusing
 * pooled GameObjects instead of creating one per data entry. Bind copies the source into
 * DataObjects, listens for add, insert, remove and clear events when the source is observable, and
 * feeds items in through a coroutine. Each item reaches the screen through DoAdd, which places a
 * pooled object at the position GetLocalPositionItem computes. Each frame, Update frees items that
 * IsItemInView rejects and fills in the direction of scrolling. With HasSegment, ISort items are
 * grouped into SortDatas runs, each with a header and padded to a full row, and a separate tween
 * path expands the list around one item and collapses it back.
 */
#define LOGGER
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Battle;
using Foundation.Databinding.Model;
using Foundation.Databinding.View;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Foundation.Databinding.Components
{
    [AddComponentMenu("Foundation/Databinding/ListPoolSnapBinder")]
    public class ListPoolSnapBinder : BindingBase
    {
        /// <summary>
        /// Init sets this binding's Action to UpdateSource and limits it to IEnumerable properties,
        /// so each new source value goes through UpdateSource.
        /// </summary>
        [HideInInspector]
        public BindingInfo SourceBinding = new BindingInfo{BindingName = "DataSource"};
        /// <summary>
        /// Template cloned for every item. It must carry an IBinding component, or FixTemplate
        /// disables this component. At runtime it is moved next to the list and parked at
        /// TEMPLATE_POSITION.
        /// </summary>
        public GameObject Prefab;
        /// <summary>
        /// Cell size in pixels. It is used as an integer divisor in ItemNumInOneRow, TotalRowInView
        /// and RowIndexFromY, so it must not be zero.
        /// </summary>
        public int ItemWidth = 5;
        public int ItemHeight = 5;
        /// <summary>
        /// Left and right padding reduce the width available for columns. Top and bottom padding
        /// are added to the content height and to each item's y offset.
        /// </summary>
        public int PadingLeft = 5;
        public int PadingTop = 5;
        public int PadingRight = 5;
        public int PadingBot = 5;
        /// <summary>
        /// Extra distance, counted in item heights, kept loaded beyond each edge of the viewport by
        /// IsRowInView. It is doubled while IsFirstShow is true.
        /// </summary>
        public int BufferLoad = 2;
        public bool HasSegment = false;
        public GameObject SegmentTemplate;
        /// <summary>
        /// Vertical space each section header takes. An item in section k is shifted down by (k+1)
        /// of these.
        /// </summary>
        public int SegmentHeight = 50;
        /// <summary>
        /// One entry per section of items sharing a SortKey, in display order. Count is the number
        /// of items in the section, and the entry's position in this list is the segment index used
        /// for header names and offsets.
        /// </summary>
        List<SortingData> SortDatas = new List<SortingData>();

        /// <summary>
        /// Item objects detached from data, parked off-screen at zero scale. GetNext hands these
        /// out before instantiating new ones.
        /// </summary>
        Queue<GameObject> ObjectsInFree = new Queue<GameObject>();
        /// <summary>
        /// Items currently bound and placed. Each object's name is its data index from GetItemName,
        /// and Update, RePositionFromIndex and ObtainExpandableItems parse it back with int.Parse.
        /// </summary>
        List<GameObject> ObjectsInView = new List<GameObject>();
        /// <summary>
        /// Every item object ever instantiated; it only grows. Update treats an empty list as
        /// "nothing created yet" and skips virtualization.
        /// </summary>
        List<GameObject> ObjectsInPool = new List<GameObject>();
        /// <summary>
        /// Header objects follow the same free/in-view/all split as the item lists above.
        /// </summary>
        Queue<GameObject> SegmentsInFree = new Queue<GameObject>();
        List<GameObject> SegmentsInView = new List<GameObject>();
        List<GameObject> SegmentsInPool = new List<GameObject>();
        /// <summary>
        /// In-view items after the expanded index, sorted by index. Update moves them during the
        /// expand and collapse tween, reading their start y values from listCurrentYPos at the same
        /// positions.
        /// </summary>
        List<GameObject> ObjectsInMove = new List<GameObject>();
        /// <summary>
        /// Held so Bind can stop an earlier fill before starting a new one. Otherwise two fills
        /// would add items from different sources.
        /// </summary>
        private Coroutine _addAsyncRoutine;
        public GameObject LoadingMask;
        /// <summary>
        /// When set, source updates after the first successful Bind are ignored by UpdateSource.
        /// </summary>
        public bool OneTime = false;
        protected IObservableCollection DataList;
        protected bool IsLoaded = false;
        protected bool IsInit = false;
        /// <summary>
        /// True from Awake until the first add is rejected as out of view. While true, IsRowInView
        /// doubles the load buffer.
        /// </summary>
        protected bool IsFirstShow = false;

        protected RectTransform RectTransform = null;
        /// <summary>
        /// RectTransform of the item template. Its scale is copied onto new item and header clones.
        /// </summary>
        protected RectTransform RectTransform2 = null;
        public bool SetAsFirstSibling = false;
        /// <summary>
        /// Far-off local position where freed items, freed headers and the templates are parked.
        /// </summary>
        readonly Vector3 TEMPLATE_POSITION = new Vector3(-100000, -100000, 0);
        public RectTransform ParentRectTransform;
        public UnityEngine.UI.ScrollRect ScrollRect;
        public List<object> DataObjects;
		/// <summary>
		/// Horizontal offset that centres the columns within the parent. ItemNumInOneRow computes
		/// it once, and -1 means not yet computed.
		/// </summary>
		int deltaCenterFix = -1;

        /// <summary>
        /// Half an item height, computed lazily. Integer division applies first, so ItemHeight 5
        /// gives 2.
        /// </summary>
        float _deltaCheckRefill = -1;
        public float DeltaCheckRefill
        {
            get
            {
                if(_deltaCheckRefill < 0)
                {
                    _deltaCheckRefill = ItemHeight / 2;
                }

                return _deltaCheckRefill;
            }
        }

        /// <summary>
        /// The column count and deltaCenterFix are cached on first read and never reset, so they
        /// keep the parent width seen at that moment. A read before DetectLayout sees a zero size
        /// and caches one column.
        /// </summary>
        int _itemNumInOneRow = -1;
        public int ItemNumInOneRow
        {
            get
            {
                if (_itemNumInOneRow > 0)
                {
                    return _itemNumInOneRow;
                }
                // Example: a parent 400 wide, padding 5 and 5, ItemWidth 100 gives (400-10)/100 =
                // 3 columns, and deltaCenterFix = (400 - (300+10)) / 2 = 45.
                int tmp = ((int)_parentDeltaSize.x - PadingLeft - PadingRight) / ItemWidth;
                if (deltaCenterFix < 0)
                {
                    deltaCenterFix = ((int)_parentDeltaSize.x - (tmp * ItemWidth + PadingLeft + PadingRight)) / 2;
                    if (deltaCenterFix < 0)
                    {
                        deltaCenterFix = 0;
                    }
                }
                // At least one column is reported even when the parent is narrower than one cell
                // plus padding.
                _itemNumInOneRow = tmp > 0 ? tmp : 1;
                return _itemNumInOneRow;
            }
        }

        /// <summary>
        /// Whole rows that fit in the parent height, plus three spare rows. Example: height 600,
        /// padding 5 and 5, ItemHeight 100 gives 590/100 + 3 = 8.
        /// </summary>
        public int TotalRowInView
        {
            get
            {
                return ((int)_parentDeltaSize.y - PadingTop - PadingBot) / ItemHeight + 3;
            }
        }

        /// <summary>
        /// Rows in view times columns, plus two more rows' worth. With 8 rows and 3 columns that is
        /// 24 + 6 = 30.
        /// </summary>
        public int TotalPoolItem
        {
            get
            {
                return TotalRowInView * ItemNumInOneRow + ItemNumInOneRow * 2;
            }
        }

        /// <summary>
        /// Maps a data index to a local position inside the content. x is measured from the
        /// parent's horizontal centre and y grows negative downward. For ISort data, the index is
        /// first shifted by the empty cells that pad earlier sections to full rows, and y is
        /// lowered by the header heights up to and including its own section.
        /// </summary>
        public Vector3 GetLocalPositionItem(int itemIndex, object data)
        {
            int numberInOneRow = ItemNumInOneRow;
            if (itemIndex == 39)
            {
                numberInOneRow = ItemNumInOneRow;
            }
            float segmentOffset = 0;
            // Plain grid placement, kept when the data is not ISort.
            int x = itemIndex % numberInOneRow;
            int y = itemIndex / numberInOneRow;

			if (data is ISort)
            {
                var dataAdd = (ISort) data;
                // A key with no section gives index -1. That leaves segmentOffset at 0 and skips
                // the padding loop.
                var sortAdd = SortDatas.Where(o => o.Key == dataAdd.SortKey).FirstOrDefault();
                var index = SortDatas.IndexOf(sortAdd);
                if (index >= 0)
                {
                    segmentOffset = (index + 1) * SegmentHeight;
                }

				var numberOfSegment = 0;
                // Example with 3 columns and earlier sections of 4 and 3 items. The first leaves 1
                // item in its last row, adding 2 padding cells; the second is full and adds 0.
                // Item 7 then sits in cell 9: row 3, column 0.
                for (int i = 0; i < index; i++)
                {
                    var itemsInLastRow = SortDatas[i].Count % numberInOneRow;
                    if (itemsInLastRow > 0)
                    {
                        numberOfSegment += (numberInOneRow - itemsInLastRow);
                    }
                }
				y = (itemIndex + numberOfSegment) / numberInOneRow;
				x = (itemIndex + numberOfSegment) % numberInOneRow;         
            }

            // Example with column 1, ItemWidth 100, padding 5, centring 45, parent width 400:
            // 100+5+45-200+50 = 0, the horizontal centre. Row 0 with ItemHeight 100 and top
            // padding 5 gives y = -55, minus the segment offset.
            return new Vector3(ItemWidth * x + PadingLeft + deltaCenterFix - _parentDeltaSize.x / 2 + ItemWidth / 2f,
                             (ItemHeight * y + PadingTop + ItemHeight / 2.0f) * -1 - segmentOffset, 0);
        }

        /// <summary>
        /// Places header segmentIndex at x 0, directly above the item whose index is given. The
        /// caller passes the first item of that section, and the same padding cells as in
        /// GetLocalPositionItem are added to find its row.
        /// </summary>
        public Vector3 GetLocalPositionOfSegment(int segmentIndex, int itemIndex)
        {
            var numberOfSegment = 0;
            var numberInOneRow = ItemNumInOneRow;
            if (HasSegment)
            {
                for (int i = 0; i < segmentIndex; i++)
                {
                    var x = SortDatas[i].Count % numberInOneRow;
                    if (x > 0)
                    {
                        numberOfSegment += (numberInOneRow - x);
                    }
                }
            }

            // Adding ItemHeight/2 (integer division) to the row's centre gives the row's top edge.
            // Then segmentIndex headers plus half of one are subtracted, so the header fills the
            // band between the item's top and the earlier headers.
            float offsetY = -SegmentHeight * segmentIndex + ItemHeight / 2 - SegmentHeight / 2;

            return new Vector3(0,
                             offsetY + (ItemHeight * ((itemIndex + numberOfSegment) / ItemNumInOneRow) + PadingTop + ItemHeight / 2.0f) * -1, 0);
        }

        /// <summary>
        /// Converts the index to its row, counting section padding cells, and checks that row's
        /// position against the viewport.
        /// </summary>
        public bool IsItemInView(int itemIndex)
        {
            return IsRowInView((itemIndex + GetPaddingCellsBefore(itemIndex)) / ItemNumInOneRow, itemIndex);
        }

        /// <summary>
        /// Sums the empty cells that pad every earlier section to a full row, using the same rule
        /// as GetLocalPositionItem. It returns 0 when segments are off, the index is outside
        /// DataObjects, or the data is not ISort.
        /// </summary>
        private int GetPaddingCellsBefore(int itemIndex)
        {
            if (!HasSegment || itemIndex < 0 || itemIndex >= DataObjects.Count)
                return 0;
            var dataAdd = DataObjects[itemIndex] as ISort;
            if (dataAdd == null)
                return 0;
            var index = SortDatas.FindIndex(o => o.Key == dataAdd.SortKey);
            var numberOfSegment = 0;
            for (int i = 0; i < index; i++)
            {
                var itemsInLastRow = SortDatas[i].Count % ItemNumInOneRow;
                if (itemsInLastRow > 0)
                    numberOfSegment += (ItemNumInOneRow - itemsInLastRow);
            }
            return numberOfSegment;
        }

        /// <summary>
        /// Computes the row's centre y in parent space by adding the content's current
        /// localPosition.y. It is kept when that y lies within the viewport band around
        /// _startPosition, widened by BufferLoad item heights and shifted by the section's header
        /// offset. Example: parent height 600 (start 300), ItemHeight 100, BufferLoad 2 and factor
        /// 1 keep rows whose y falls between -500 and 500.
        /// </summary>
        public bool IsRowInView(int rowIndex, int itemIndex)
        {
            var segmentOffset = 0f;
            if (HasSegment)
            {
                // itemIndex is compared with the item count before the lookup below uses it.
                if(itemIndex >= DataObjects.Count)
                {
                    Debug.Log(itemIndex);
                    return false;
                }
                var dataAdd = DataObjects[itemIndex] as ISort;
                if (dataAdd != null)
                {
                    var sortAdd = SortDatas.Where(o => o.Key.Equals(dataAdd.SortKey)).FirstOrDefault();
                    if (sortAdd != null)
                    {
                        var index = SortDatas.IndexOf(sortAdd);
                        if (index >= 0)
                        {
                            segmentOffset = (index + 1) * SegmentHeight;
                        }
                    }
                }
            }

            float y = (ItemHeight * rowIndex + PadingTop + ItemHeight / 2.0f) * -1 + RectTransform.localPosition.y;
            var factor = 1;
            // A wider band on first show loads more rows up front.
            if (IsFirstShow)
            {
                factor = 2;
            }
            if (y > _startPosition.y + segmentOffset + (float)ItemHeight * BufferLoad * factor || y < _startPosition.y + segmentOffset - (float)ItemHeight * BufferLoad * factor - _parentDeltaSize.y)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The cast applies to the difference before integer division. Example: content y 550 with
        /// start 300 gives 250/100 = row 2. Negative differences truncate toward zero.
        /// </summary>
        public int RowIndexFromY(float y)
        {
            return (int)(y - _startPosition.y) / ItemHeight;
        }

        /// <summary>
        /// Quartic ease-out: t is normalized by d and shifted by one, giving b + c*(1 - (t-1)^4),
        /// so the motion starts fast and settles at b + c when t reaches d.
        /// </summary>
        float TestEaseOutQuart(float t, float b, float c, float d)
        {
            t /= d;
            t--;
            return -c * (t * t * t * t - 1) + b;
        }

        /// <summary>
        /// Runs in priority order. The expand/collapse tween returns early. The auto-snap step runs
        /// and falls through. While expanded nothing else happens. Otherwise the item set is
        /// virtualized against the current scroll position.
        /// </summary>
        void Update()
        {
            if (doExpand)
            {
                // timeZero reaches 1 after timeTween seconds. Mathf.Lerp clamps its factor, so the
                // content rests at targetSnap from then on.
                timeZero += Time.deltaTime * (1f / timeTween);
                var pos = Mathf.Lerp(curPosY, targetSnap, timeZero);
                RectTransform.anchoredPosition = new Vector2(RectTransform.anchoredPosition.x, pos);

                bool isDoneMove = true;
                
                for (int i = 0; i < ObjectsInMove.Count; i++)
                {
                    GameObject obj = ObjectsInMove[i];
                    RectTransform movRect = obj.GetComponent<RectTransform>();

                    float targetPosY = 0;
                    float adder = ItemHeight * 0.5f; 

                    // When expanding, moved items are stacked below the parent's bottom edge in
                    // index order. When collapsing, they are placed back below the row at
                    // lastTargetSnap, keeping the value set during the expand.
                    if (isListExpand)
                    {
                        if(lastListPost < 0)
                        {
                            lastTargetSnap = Math.Abs(lastListPost - targetSnap) + lastListPost;
                        }
                        else
                        {
                            lastTargetSnap = Math.Abs(lastListPost - targetSnap) + lastAnchor;
                        }

                        targetPosY = -(ParentRectTransform.rect.height + ItemHeight * i + lastTargetSnap + adder);
                    }
                    else
                    {
                        targetPosY = -lastTargetSnap - (ItemHeight + adder) - ItemHeight * i;
                    }
                    
                    // The tween ends only when the content and every moved item report they
                    // reached their targets. listCurrentYPos must line up with ObjectsInMove by
                    // position.
                    if (!OnDoMoveItemExpand(movRect, listCurrentYPos[i], targetPosY))
                    {
                        isDoneMove = false;
                    }
                }

                // Positions are rounded to whole units before comparison. On success the content
                // is set exactly to targetSnap before the completion callback.
                if (Utils.RoughlyEqual(Mathf.RoundToInt(RectTransform.anchoredPosition.y), Mathf.RoundToInt(targetSnap), 2) && isDoneMove)
                {
                    RectTransform.anchoredPosition = new Vector2(RectTransform.anchoredPosition.x, targetSnap);
                    OnTweenScrollComplete();
                    doExpand = false;
                }

                // Returning here keeps items from being freed or added while objects are moving.
                return;
            }

            if (doAutoExpand)
            {
                // Each frame covers snapSpeed*deltaTime of the remaining distance. With 5 and 0.02
                // seconds that is 10%, so the approach slows as it nears the target.
                var pos = Mathf.Lerp(ScrollRect.verticalNormalizedPosition, targetAutoSnap, snapSpeed * Time.deltaTime);

                ScrollRect.verticalNormalizedPosition = pos;

                // ScrollRect clamps at either end. When the target lies past an end, it is reset
                // to that end so the completion check below can succeed.
                if (ScrollRect.verticalNormalizedPosition == 0)
                {
                    targetAutoSnap = 0;
                }

                if (ScrollRect.verticalNormalizedPosition == 1)
                {
                    targetAutoSnap = 1f;
                }

                // Compared in hundredths of the normalized range.
                if (Utils.RoughlyEqual(Mathf.RoundToInt(ScrollRect.verticalNormalizedPosition * 100), Mathf.RoundToInt(targetAutoSnap * 100), 2))
                {
                    ScrollRect.verticalNormalizedPosition = targetAutoSnap;
                    doAutoExpand = false;
                    OnAutoTweenScrollComplete();
                }
            }

            // While expanded, the set of live items stays fixed so the moved objects keep their
            // state.
            if (isListExpand)
            {
                return;
            }

            // A positive dif means the content moved up since the last frame, which reveals later
            // items.
            int posY = (int)RectTransform.localPosition.y;
            int dif = posY - _currentListY;

            if (ObjectsInPool == null || ObjectsInPool.Count() == 0) return; //chua init

            _currentListY = posY;
            if (ObjectsInView.Count > 0)
            {
                int i = 0;
                // Item names come from GetItemName and parse as ints. The min and max are taken
                // over all entries, including ones removed in this pass.
                int maxIdx = int.Parse(ObjectsInView[i].name); 
                int minIndex =  int.Parse(ObjectsInView[i].name);
                while (i < ObjectsInView.Count)
                {
                    GameObject obj = ObjectsInView[i];

                    int itemIndex = int.Parse(obj.name);

                    maxIdx = Math.Max(maxIdx, itemIndex);
                    minIndex = Math.Min(minIndex, itemIndex);

                    // An item that falls out of view is freed and its header released. The index
                    // is not advanced because RemoveAt shifts the next item into slot i.
                    if (IsItemInView(itemIndex))
                    {
                        i++;
                    }
                    else
                    {
                        ObjectsInView.RemoveAt(i);
                        FreeObject(obj);
                        HideSortSegmentFromItemIndex(itemIndex);

                    }
                }

				// Fill stops at the first index that is out of view, so only a contiguous run next
				// to the existing items is added.
				if (dif > 0)
				{
					for (i = maxIdx + 1; i < DataObjects.Count; i++)
					{
						if (IsItemInView(i))
						{
                            DoAdd(i);
						}
						else
						{
							break;
						}
					}
				}
				else
				{
					for (i = minIndex - 1; i >= 0; i--)
					{
						if (i < DataObjects.Count && IsItemInView(i))
						{
							DoAdd(i);
						}
						else
						{
							break;
						}
					}
				}
            }
            else
            {
                
                // With nothing in view, for example after a large jump, the first candidate index
                // is estimated from the content offset. The search then scans forward at most 50
                // items to reach one that is in view.
                int rowIndex = RowIndexFromY(RectTransform.localPosition.y);

                int itemIndex = rowIndex * ItemNumInOneRow; 

                if (itemIndex >= 0 && itemIndex < DataObjects.Count)
                {
                    for (int failsave = 0; !IsItemInView(itemIndex); itemIndex++)
                    {
                        if (failsave++ >= 50) break;
                    }
                    for (int i = itemIndex; i < DataObjects.Count; i++)
                    {
                        if (IsItemInView(i))
                        {
                            DoAdd(i);
                        }
                        else
                        {
                            break;
                        }
                    }
                    // Fills backward from just before the first in-view item until a row drops out
                    // of view.
                    for (int i = itemIndex - 1; i >= 0 && i < DataObjects.Count; i--)
                    {
                        if (IsItemInView(i))
                        {
                            DoAdd(i);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// Runs after DataObjects has changed, so bound data may sit at a new index. Items at or
        /// beyond fromIndex are re-indexed by IndexOf on their bound data, renamed and moved;
        /// earlier items keep their place but have their headers shown again. With addFinishItem,
        /// the item after the highest re-indexed one is added to fill the slot freed by a removal.
        /// </summary>
        public void RePositionFromIndex(int fromIndex, bool addFinishItem = false)
        {
            int maxIndex = 0;
            if (ObjectsInView.Count > 0)
            {
                for (int i = 0; i < ObjectsInView.Count; i++)
                {
                    GameObject obj = ObjectsInView[i];
                    int iI = int.Parse(obj.name);

                    if (IsItemInView(iI))
                    {
                        if (iI >= fromIndex)
                        {
                            // IndexOf returns the first match, so repeated data entries map to the
                            // earliest index.
                            int rI = DataObjects.IndexOf(obj.GetComponent<IBinding>().DataInstance);
                            obj.name = GetItemName(rI);
                            obj.transform.localPosition = GetLocalPositionItem(rI, obj.GetComponent<IBinding>().DataInstance);
                            ShowSortSegmentFromItemIndex(rI);
                            maxIndex = Math.Max(maxIndex, rI);
                        }
                        else
                        {
                            ShowSortSegmentFromItemIndex(iI);
                        }
                    }
                    else
                    {
                        // The index steps back so the entry that shifts into slot i is still
                        // checked.
                        ObjectsInView.RemoveAt(i);
                        FreeObject(obj);
                        HideSortSegmentFromItemIndex(iI);
                        i--;
                    }
                }
            }

            if (addFinishItem)
            {
                // If no item was at or beyond fromIndex, maxIndex stays 0 and index 1 is tried.
                // DoAdd ignores it when already present or out of view.
                DoAdd(maxIndex + 1);
            }
        }

        /// <summary>
        /// The "Tmp" suffix keeps name lookups from finding a freed object. Zero scale hides it
        /// without deactivating, and GetNext restores the scale through ActiveObj.
        /// </summary>
        public void FreeObject(GameObject obj)
        {
            if (obj != null)
            {
                obj.name += "Tmp";
                obj.GetComponent<RectTransform>().localPosition = TEMPLATE_POSITION;

                var b = obj.GetComponent<IBinding>();
                // Reference-type data is released from the pooled object. Value-type data stays as
                // it is.
                if (b != null && !(b.DataInstance is ValueType))
                {
                    b.DataInstance = null;
                }
                obj.transform.localScale = Vector3.zero;
                ObjectsInFree.Enqueue(obj);
            }
        }

        /// <summary>
        /// Sets the content height to padding plus whole rows. Example without segments: 10 items
        /// in 3 columns add 2 padding cells, so 12/3 = 4 rows. With segments, each section is
        /// padded to a full row and SegmentHeight is added once per section.
        /// </summary>
        public void CalculateListSize()
        {
            // With no data, the content is collapsed to zero size and the layout is not read.
            if (DataObjects == null || DataObjects.Count == 0)
            {
                RectTransform.sizeDelta = Vector2.zero;
                return;
            }

            // Reads the parent size before the column count, so ItemNumInOneRow sees real
            // dimensions on its first read.
            DetectLayout();

            var numberOfSegment = 0;
            var numberInOneRow = ItemNumInOneRow;
            var totalSegmentsHeight = 0;
            if (HasSegment)
            {

                foreach (var sortData in SortDatas)
                {
                    var x = sortData.Count % numberInOneRow;
                    if (x > 0)
                    {
                        numberOfSegment += (numberInOneRow - x);
                    }

                }
                totalSegmentsHeight = SegmentHeight * SortDatas.Count;
            }
            else
            {
                var x = DataObjects.Count % numberInOneRow;
                if (x > 0)
                {
                    numberOfSegment += (numberInOneRow - x);
                }
            }

            listHeight = PadingTop + PadingBot + ItemHeight * ((DataObjects.Count() + numberOfSegment) / numberInOneRow + (((DataObjects.Count() + numberOfSegment) % numberInOneRow == 0) ? 0 : 1));
            RectTransform.sizeDelta = new Vector2(RectTransform.sizeDelta.x, listHeight + totalSegmentsHeight);
        }

        /// <summary>
        /// Set by DetectLayout. DelayBind reads it to tell the first bind from later ones.
        /// </summary>
        bool _isLayoutDetected;

        /// <summary>
        /// Prefab must be assigned here, since its RectTransform is read immediately. The template
        /// fix waits for the end of the frame.
        /// </summary>
        void Awake()
        {
            _isLayoutDetected = false;
            RectTransform = GetComponent<RectTransform>();
            RectTransform2 = Prefab.GetComponent<RectTransform>();

            StartCoroutine(FixTemplate());

            IsFirstShow = true;

            if (LoadingMask)
            {
                LoadingMask.SetActive(false);
            }

            Init();
        }

        /// <summary>
        /// Anchors the template at its parent's top centre, matching the origin of
        /// GetLocalPositionItem. At runtime it moves the item and header templates beside the list,
        /// parks them off-screen and activates them, so clones start active.
        /// </summary>
        IEnumerator FixTemplate()
        {
            yield return new WaitForEndOfFrame();
            RectTransform2.anchorMin = new Vector2(0.5f, 1);
            RectTransform2.anchorMax = new Vector2(0.5f, 1);

            if (Prefab)
            {
                if (Application.isPlaying)
                {
                    Prefab.transform.SetParent(this.transform.parent);
                    Prefab.transform.localPosition = TEMPLATE_POSITION;
                    Prefab.transform.localScale = Vector3.one;
                    Prefab.SetActive(true);
                }

                if (Prefab.GetComponent<IBinding>() == null)
                {
                    Debug.LogError("template item must have an Root.");
                    enabled = false;
                }
            }

            if (SegmentTemplate)
            {
                if (Application.isPlaying)
                {
                    SegmentTemplate.transform.SetParent(this.transform.parent);
                    SegmentTemplate.transform.localPosition = TEMPLATE_POSITION;
                    SegmentTemplate.SetActive(true);
                }

                if (Prefab.GetComponent<IBinding>() == null)
                {
                    Debug.LogError("Segment item must have an Root.");
                    enabled = false;
                }
            }
        }

        /// <summary>
        /// Unity's GetComponentInParent checks this GameObject first, so the fallback returns the
        /// list's own RectTransform. _startPosition is half the parent height; OnClear resets the
        /// content to it, and view checks measure against it.
        /// </summary>
        private void DetectLayout()
        {
            if (ParentRectTransform == null)
            {
                ParentRectTransform = GetComponentInParent<RectTransform>();
            }

            _parentDeltaSize = ParentRectTransform.rect.size;
            _startPosition = new Vector2(0, _parentDeltaSize.y / 2);
            _isLayoutDetected = true;
        }

        /// <summary>
        /// Safe to call more than once; only the first call wires the source binding.
        /// </summary>
        public override void Init()
        {
            if (IsInit)
            {
                return;
            }

            IsInit = true;
            
            SourceBinding.Action = UpdateSource;
            SourceBinding.Filters = BindingFilter.Properties;
            SourceBinding.FilterTypes = new Type[] {typeof (IEnumerable)};

        }

        /// <summary>
        /// Binding is deferred to the end of the frame so the layout can settle first.
        /// </summary>
        protected void UpdateSource(object value)
        {
            if (OneTime && IsLoaded)
            {
                return;
            }

            StartCoroutine(DelayBind(value));
        }

        /// <summary>
        /// On the first bind the layout is detected and a null value is ignored. Later, null
        /// reaches Bind, which clears the list.
        /// </summary>
        private IEnumerator DelayBind(object value)
        {
            yield return new WaitForEndOfFrame();
            
            if (!_isLayoutDetected)
            {
                DetectLayout();

                if (value != null)
                {
                    Bind(value);
                }
            }
            else
            {
                Bind(value);
            }
        }

        /// <summary>
        /// Detaches from the old source and stops its fill before clearing, so late events or
        /// coroutine steps do not land in the new list. The observable source is copied, then
        /// filled asynchronously, then subscribed to. Other enumerables are copied once with no
        /// change tracking.
        /// </summary>
        public void Bind(object data)
        {
            if (DataList != null)
            {
                DataList.OnObjectAdd -= OnAdd;
                DataList.OnObjectInsert -= OnInsert;
                DataList.OnClear -= OnClear;
                DataList.OnObjectRemove -= OnRemove;
            }

            if (_addAsyncRoutine != null)
                StopCoroutine(_addAsyncRoutine);
            DataList = null;

            OnClear();

            if (data is IObservableCollection)
            {
                DataList = data as IObservableCollection;
                DataObjects = DataList.GetObjects().ToList();

                _addAsyncRoutine = StartCoroutine(AddAsync(DataObjects));

                DataList.OnObjectAdd += OnAdd;
                DataList.OnObjectInsert += OnInsert;
                DataList.OnClear += OnClear;
                DataList.OnObjectRemove += OnRemove;
                IsLoaded = true;
            }
            else if (data is IEnumerable)
            {
                var ienu = data as IEnumerable;
                DataObjects = ienu.Cast<object>().ToList();
                _addAsyncRoutine = StartCoroutine(AddAsync(ienu.Cast<object>()));
                IsLoaded = true;
            }
        }

        /// <summary>
        /// Returns the content to its start position, frees all items and headers, and empties the
        /// data copy and sections. The content height then becomes zero.
        /// </summary>
        private void OnClear()
        {
            RectTransform.localPosition = _startPosition;
            foreach (var r in ObjectsInView)
            {
                FreeObject(r);
            }

            ObjectsInView.Clear();

            if (DataObjects != null)
            {
                DataObjects.Clear();
            }

            foreach (var r in SegmentsInView)
            {
                FreeSegmentObject(r);
            }

            SegmentsInView.Clear();

            if (SortDatas != null)
            {
                SortDatas.Clear();
            }

            CalculateListSize();

            IsLoaded = false;
        }

        /// <summary>
        /// Six-digit name, for example 42 becomes "000042". int.Parse reads it back elsewhere.
        /// </summary>
        public string GetItemName(int itemIndex)
        {
            return itemIndex.ToString("000000");
        }

        /// <summary>
        /// Must run while obj is still in DataObjects, since its index drives the name lookup and
        /// section update. The item may not be in view; then itemRemove is null and the free and
        /// remove calls leave the lists unchanged.
        /// </summary>
        private void OnRemove(object obj)
        {
            var itemIndex = DataObjects.IndexOf(obj);
            var itemName = GetItemName(itemIndex);
            var itemRemove = ObjectsInView.Where(o => o.name == itemName).FirstOrDefault();
            if (HasSegment)
            {
                // With segments on, the removed data is read as ISort.
                ISort currentSort = DataObjects[itemIndex] as ISort;

                var sortData = SortDatas.Where(o => o.Key.Equals(currentSort.SortKey)).FirstOrDefault();
                // The header is hidden when its section empties, also when the last item goes.
                if (DataObjects.Count > itemIndex + 1)
                {
                    if (sortData != null)
                    {
                        if (sortData.Count == 1)
                        {
                            // The header is hidden while the section is still in SortDatas, so its
                            // segment index can be found.
                            HideSortSegmentFromItemIndex(itemIndex);
                            SortDatas.Remove(sortData);
                        }
                        else
                        {
                            sortData.Count--;
                        }
                    }
                }
                else if (sortData != null)
                {
                    if (sortData.Count == 1)
                    {
                        HideSortSegmentFromItemIndex(itemIndex);
                        SortDatas.Remove(sortData);
                    }
                    else
                    {
                        sortData.Count--;
                    }
                }
            }

            ObjectsInView.Remove(itemRemove);

            FreeObject(itemRemove);
            // List.Remove drops the first equal entry.
            DataObjects.Remove(obj);
            CalculateListSize();
            // Everything from the removed index shifts up one slot, and one more item is added at
            // the tail of the view.
            RePositionFromIndex(itemIndex, true);
        }

        /// <summary>
        /// The new object goes at the end, so its index is Count-1 after the add.
        /// </summary>
        private void OnAdd(object obj)
        {
            DataObjects.Add(obj);
            CalculateListSize();
            OnAdd(DataObjects.Count - 1);
        }

        /// <summary>
        /// Section counts update at once. Placement waits for the end of the frame and happens only
        /// when the object is active in the hierarchy; otherwise Update fills the view later.
        /// </summary>
        private void OnAdd(int index)
        {
            CalculateSegmentOnAdd(index);

            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(OnAddDelay(index));
            }
        }

        /// <summary>
        /// Counts data entries with the given SortKey, and returns 0 when segments are off. Each
        /// entry is read as ISort without a null check, so every entry must implement it.
        /// </summary>
        public int CountByKey(string sortKey)
        {
            var count = 0;
            if (HasSegment)
            {
				foreach (var x in DataObjects)
				{
					var sortData = x as ISort;
					if (sortKey.Equals(sortData.SortKey))
					{
						count++;
					}
				}
                return count;
            }

            return count;
        }

        /// <summary>
        /// Sections are matched by key alone, so a key already present only gets its Count raised.
        /// A new key is placed right after the previous item's section, or appended when the item
        /// is at index 0. Nothing is added when the previous item's section is not found.
        /// </summary>
        private void CalculateSegmentOnAdd(int index)
        {
            if (HasSegment)
            {
                if (index < DataObjects.Count)
                {
                    var obj = DataObjects[index];
                    var objAdd = obj as ISort;
                    if (objAdd != null)
                    {
                        var sortAdd = SortDatas.Where(o => o.Key == objAdd.SortKey).FirstOrDefault();
                        if (sortAdd != null)
                        {
                            sortAdd.Count += 1;
                        }
                        else
                        {
                            var item = new SortingData(objAdd.SortKey);
                            if (index == 0)
                            {
                                SortDatas.Add(item);
                                CalculateListSize();
                            }
                            else
                            {
                                var preObj = DataObjects[index - 1] as ISort;
                                var preAdd = SortDatas.Where(o => o.Key == preObj.SortKey).FirstOrDefault();
                                if (preAdd != null)
                                {
                                    var preItemIdx = SortDatas.IndexOf(preAdd);
                                    SortDatas.Insert(preItemIdx + 1, item);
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
        }

        /// <summary>
        /// A header is shown only for the first item of a section: index 0, or a key that differs
        /// from the previous item's key.
        /// </summary>
        private void ShowSortSegmentFromItemIndex(int itemIndex)
        {
            if (HasSegment && SortDatas.Count() > 0)
            {
                var obj = DataObjects[itemIndex];
                var objAdd = obj as ISort;
                if (itemIndex == 0)
                {
                    ShowSortingSegment(SortDatas[0], obj, itemIndex);
                }
                else
                {
                    var preObj = DataObjects[itemIndex - 1];
                    var preAdd = preObj as ISort;
                    if (!preAdd.SortKey.Equals(objAdd.SortKey))
                    {
                        var sortAdd = SortDatas.Where(o => o.Key == objAdd.SortKey).FirstOrDefault();

                        ShowSortingSegment(sortAdd, obj, itemIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Returns -1 when the item's key has no section.
        /// </summary>
        private int GetSegmentIndexFromItemIndex(int itemIndex)
        {
            var segmentData = GetSegmentDataFromItemIndex(itemIndex);
            return SortDatas.IndexOf(segmentData);
        }

        private SortingData GetSegmentDataFromItemIndex(int itemIndex)
        {
            var obj = DataObjects[itemIndex];
            var objAdd = obj as ISort;

            return SortDatas.Where(o => o.Key == objAdd.SortKey).FirstOrDefault();
        }

        /// <summary>
        /// Releases a header only when the item is the first of its section. For later items the
        /// header belongs to an earlier item and stays.
        /// </summary>
        private void HideSortSegmentFromItemIndex(int itemIndex, bool forceHide = false)
        {
            if (HasSegment && SortDatas.Count() > 0)
            {
                var sortData = GetSegmentDataFromItemIndex(itemIndex);

                if (itemIndex > 0)
                {
                    var segmentData = GetSegmentDataFromItemIndex(itemIndex - 1); // get value before item input 1 step back;
                    if (sortData.Equals(segmentData))
                    {
                        return;
                    }
                }

                var segmentIndex = SortDatas.IndexOf(sortData);
                var segmentView = SegmentsInView.Where(o => o.name == GetSegmentName(segmentIndex, string.Empty)).FirstOrDefault();
                if (segmentView != null)
                {
                    SegmentsInView.Remove(segmentView);
                    FreeSegmentObject(segmentView);
                }
            }
        }

        /// <summary>
        /// Header names depend only on the segment index, for example 3 becomes "0003". Inserting
        /// or removing a section therefore changes which name a header needs.
        /// </summary>
        private string GetSegmentName(int segmentIndex, string sortKey)
        {
            return segmentIndex.ToString("0000");
        }

        /// <summary>
        /// An existing header with the same index is only repositioned. Otherwise one is taken from
        /// the pool and bound to the section's first item.
        /// </summary>
        private void ShowSortingSegment(SortingData sortData, object objData, int itemIndex)
        {
            if (sortData != null)
            {
                int indexSegment = SortDatas.IndexOf(sortData);

                var segmentView = SegmentsInView.Where(o => o.name == GetSegmentName(indexSegment, string.Empty)).FirstOrDefault();
                if (segmentView != null)
                {
                    segmentView.transform.localPosition = GetLocalPositionOfSegment(indexSegment, itemIndex);
                }
                else
                {
                    var segment = GetFreeSegment();
                    segment.name = GetSegmentName(indexSegment, string.Empty);
                    IBinding binding = segment.GetComponent<IBinding>();
                    binding.DataInstance = objData;
                    segment.transform.localPosition = GetLocalPositionOfSegment(indexSegment, itemIndex);
                    SegmentsInView.Add(segment);
                }
            }
        }

        /// <summary>
        /// Looks for a header named after the section key and frees whatever the lookup returns;
        /// FreeSegmentObject ignores null.
        /// </summary>
        private void HideSortingSegment(SortingData sortData, object objData)
        {
            if (sortData != null)
            {
                var segmentView = SegmentsInView.Where(o => o.name == sortData.Key).FirstOrDefault();
                FreeSegmentObject(segmentView);
            }
        }

        /// <summary>
        /// Unlike FreeObject, this keeps the header's scale and data binding. The caller removes it
        /// from SegmentsInView.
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
        /// Destroys only the parked item and header objects. Objects in view are untouched.
        /// </summary>
        public void ClearCache()
        {
            while (ObjectsInFree.Count > 0)
            {
                var r = ObjectsInFree.Dequeue();
                UnityEngine.Object.Destroy(r);
            }

            while (SegmentsInFree.Count > 0)
            {
                var r = SegmentsInFree.Dequeue();
                UnityEngine.Object.Destroy(r);
            }
        }

        /// <summary>
        /// New headers are parented to the content and take the item template's scale.
        /// </summary>
        private GameObject GetFreeSegment()
        {
            if (SegmentsInFree.Count == 0)
            {
                var item = Instantiate(SegmentTemplate, RectTransform.position, RectTransform.rotation) as GameObject;
				item.transform.SetParent(RectTransform);
				item.transform.localScale = RectTransform2.localScale;
                item.SetActive(true);
                SegmentsInPool.Add(item);
                return item;
            }
            else
            {
                return SegmentsInFree.Dequeue();
            }
        }

        /// <summary>
        /// After waiting to the end of the frame, an item that is out of view ends the first-show
        /// phase instead of being placed.
        /// </summary>
        IEnumerator OnAddDelay(int index)
        {
            yield return new WaitForEndOfFrame();
            if (IsItemInView(index))
            {
                DoAdd(index);
            }
            else
            {
                IsFirstShow = false;
            }
        }

        /// <summary>
        /// Any rejected add ends IsFirstShow. The header is shown before the duplicate check so it
        /// is positioned even when the item already exists. An existing name prevents a second
        /// object for the same index.
        /// </summary>
        private void DoAdd(int index)
        {
            if (!IsItemInView(index) || index >= DataObjects.Count)
            {
                IsFirstShow = false;
                return;
            }
            ShowSortSegmentFromItemIndex(index);

            var objName = GetItemName(index);
            var itemFound = ObjectsInView.Where(o => objName.Equals(o.name)).FirstOrDefault();
            // A UnityEngine.Object in a condition counts as true only when it is a live object.
            if (itemFound)
            {
                return;
            }

            GameObject next = GetNext(index);

            var binding = next.GetComponent<IBinding>();
            binding.DataInstance = DataObjects.ElementAt(index);

            next.GetComponent<RectTransform>().localPosition = GetLocalPositionItem(index, binding.DataInstance);
            next.name = objName;
            ObjectsInView.Add(next);
            next.SetActive(true);
            // Moving the new item to the first sibling draws it behind the existing items.
            if (SetAsFirstSibling)
            {
                next.transform.SetAsFirstSibling();
            }
            // onAddItem fires once for each newly placed item, after it is bound, positioned and
            // activated.
            if (onAddItem != null)
            {
                onAddItem.Invoke(next);
            }
        }

        /// <summary>
        /// The order matters. The data must be inserted before RePositionFromIndex re-indexes by
        /// IndexOf, and sections and size must be current before positions are computed.
        /// </summary>
        private void OnInsert(int location, object obj)
        {
            DataObjects.Insert(location, obj);
            CalculateSegmentOnAdd(location);
            CalculateListSize();
            RePositionFromIndex(location);
            DoAdd(location);
        }

        /// <summary>
        /// The count is fixed at start, so items added later arrive through the events. The first
        /// yield lets the loading mask show. Then the loop yields before index 2, 5, 8... for 3
        /// columns, placing about one row per frame, and each OnAdd defers its placement again.
        /// </summary>
        private IEnumerator AddAsync(IEnumerable<object> objects)
        {
            CalculateListSize();
            if (LoadingMask)
            {
                LoadingMask.SetActive(true);
            }
            var count = DataObjects.Count();
            yield return null;
            for (int idx = 0; idx < count; idx++)
            {
                if ((idx + 1) % ItemNumInOneRow == 0)
                {
                    yield return null;
                }

                OnAdd(idx);
            }

            if (LoadingMask)
            {
                LoadingMask.SetActive(false);
            }
            yield return 1;
        }

        /// <summary>
        /// Undoes the zero scale applied by FreeObject.
        /// </summary>
        public void ActiveObj(GameObject obj)
        {
            obj.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Parked items are reused first. New clones go under the content with the template's scale
        /// and are recorded in ObjectsInPool.
        /// </summary>
        private GameObject GetNext(int index)
        {
            if (ObjectsInFree.Count() > 0)
            {
                GameObject item = ObjectsInFree.Dequeue();
                ActiveObj(item);
                return item;
            }
            if (RectTransform && RectTransform2)
            {
                var item = Instantiate(Prefab, RectTransform.position, RectTransform.rotation) as GameObject;
                item.transform.SetParent(RectTransform);
                item.transform.localScale = RectTransform2.localScale;
                ActiveObj(item);
                ObjectsInPool.Add(item);
                return item;
            }
            else
            {
                // Used when either RectTransform is missing; it spawns at this component's
                // transform and takes the prefab's own scale.
                var newRtf = Instantiate(Prefab, base.transform.position, base.transform.rotation) as GameObject;
                newRtf.transform.SetParent(RectTransform);
                newRtf.transform.localScale = Prefab.transform.localScale;
                ActiveObj(newRtf);
                ObjectsInPool.Add(newRtf);
                return newRtf;
            }
        }

        /// <summary>
        /// Destroys the instance outright rather than parking it for reuse.
        /// </summary>
        private void Recycle(GameObject instance)
        {
            Destroy(instance);
        }

        [System.Serializable]
        public class AddItemListener : UnityEvent<GameObject>
        {
        }

        [System.Serializable]
        public class InsertItemListener : UnityEvent<GameObject, int>
        {
        }

        [System.Serializable]
        public class RemoveItemListener : UnityEvent<GameObject>
        {
        }

        /// <summary>
        /// These fields use the listener types nested in ListPoolBinder, not the ones declared just
        /// above.
        /// </summary>
        [SerializeField]
        public ListPoolBinder.AddItemListener onAddItem;
        [SerializeField]
        public ListPoolBinder.InsertItemListener onInsertItem;
        [SerializeField]
        public ListPoolBinder.RemoveItemListener onRemoveItem;

        /// <summary>
        /// Content y from the previous frame. Update uses the sign of the change to choose fill
        /// direction.
        /// </summary>
        int _currentListY;
        /// <summary>
        /// Parent rect size cached by DetectLayout. Column count, view checks and positions all
        /// read it.
        /// </summary>
        Vector2 _parentDeltaSize;
        Vector2 _startPosition;
        /// <summary>
        /// Content y when the current tween started, captured by the doExpand setter.
        /// </summary>
        float curPosY;
        float lastItemsPos;
        /// <summary>
        /// Content y before the expand. Collapse tweens back to it.
        /// </summary>
        float lastListPost;
        float lastTargetSnap;
        bool isListExpand = false;
        int listHeight;
        /// <summary>
        /// Content y the expand or collapse tween ends at.
        /// </summary>
        float targetSnap;
        /// <summary>
        /// Normalized scroll target, where 1 is the top and 0 the bottom.
        /// </summary>
        float targetAutoSnap;
        [TooltipAttribute("use only for auto snap")]
        public float snapSpeed = 5f;
        public float timeTween = 0.5f;
        /// <summary>
        /// Tween progress, from 0 at start to 1 after timeTween seconds.
        /// </summary>
        float timeZero;
        bool _doExpand = false;
        bool doAutoExpand = false;
        /// <summary>
        /// Setting true snapshots the start y of the content and of every moved item and resets
        /// progress. ObjectsInMove must be filled before the flag is set.
        /// </summary>
        bool doExpand
        {
            get
            {
                return _doExpand;
            }
            set
            {
                if(value)
                {
                    listCurrentYPos.Clear();
                    foreach (var y in ObjectsInMove)
                    {
                        listCurrentYPos.Add(y.GetComponent<RectTransform>().anchoredPosition.y);
                    }
                    curPosY = RectTransform.anchoredPosition.y;
                    timeZero = 0;
                }
                _doExpand = value;
            }
        }
        /// <summary>
        /// Set by the snap methods so that finishing the auto scroll chains into an expand of
        /// itemObj.
        /// </summary>
        bool isExpandAfterTween = false;

        object itemObj = null;
        float itemMoveDistance;
        float lastAnchor;

        /// <summary>
        /// Ignored while a tween, an auto scroll or an expanded state is active. The ScrollRect is
        /// disabled so dragging does not fight the tween; OnTweenScrollComplete re-enables it only
        /// after a collapse.
        /// </summary>
        public void OnExpandList(object binding)
        {
            if (ScrollRect != null)
            {
                if(!doExpand && !isListExpand && !doAutoExpand)
                {
                    ScrollRect.enabled = false;
                    var idx = DataObjects.IndexOf(binding);

                    DoExpand(idx);
                }
            }
            else
            {
                Debug.LogError("please! re-assign ScrollRect Component to ListPoolSnapBinder");
            }
        }

        /// <summary>
        /// Same as the object overload, but takes an index and rejects one past the end.
        /// </summary>
        public void OnExpandList(int index)
        {
            if (ScrollRect != null)
            {
                if (!doExpand && !isListExpand && !doAutoExpand && index < DataObjects.Count)
                {
                    ScrollRect.enabled = false;

                    DoExpand(index);
                }
            }
            else
            {
                Debug.LogError("please! re-assign ScrollRect Component to ListPoolSnapBinder");
            }
        }

        /// <summary>
        /// Example: index 7 with 3 columns and ItemHeight 100 is row 2, so the content tweens to y
        /// 200. Items after the index are collected before doExpand is set, so the setter can
        /// snapshot their start positions.
        /// </summary>
        void DoExpand(int index)
        {
            var idx = index;

            targetSnap = CalculationSnapPosition(idx);
            lastListPost = RectTransform.anchoredPosition.y;
            lastAnchor = Mathf.Abs(RectTransform.anchoredPosition.y);

            if(targetSnap < lastListPost)
            {
                lastAnchor -= Mathf.Abs(targetSnap - lastListPost) * 2;
            }
            
            itemMoveDistance = Mathf.Abs(ParentRectTransform.rect.height - Mathf.Abs(lastListPost - targetSnap)) + ItemHeight;

            ObtainExpandableItems(idx);
            isListExpand = true;
            doExpand = true;
        }

        /// <summary>
        /// gọi để thu nhỏ list về trạng thái cũ.
        /// </summary>
        public void OnCollapseList()
        {
            // Only an expanded list that is not mid-tween collapses. Clearing isListExpand first
            // makes Update use the collapse targets for the moved items.
            if (!doExpand && isListExpand)
            {
                targetSnap = lastListPost;
                isListExpand = false;

                doExpand = true;
            }
        }

        /// <summary>
        /// Auto scroll tới item, có thể dùng để gọi khi ở trạng thái click vào 1 item trước khi xổ item khác và ở trạng thái zoom out.
        /// </summary>
        /// <param name="binding"></param>
        public void OnSnapToItem(object binding, bool isExpandAfterAuto = false)
        {
            if (ScrollRect != null)
            {
                if (!doExpand && !isListExpand && !doAutoExpand)
                {
                    isExpandAfterTween = isExpandAfterAuto;
                    itemObj = binding;
                    var idx = DataObjects.IndexOf(itemObj);
                    Debug.LogError("idx" + idx);
                    targetAutoSnap = 1f - (idx * 1f / DataObjects.Count);
                    doAutoExpand = true;
                }
            }
            else
            {
                Debug.LogError("please! re-assign ScrollRect Component to ListPoolSnapBinder");
            }
        }

        /// <summary>
        /// Auto scroll tới item, có thể dùng để gọi khi ở trạng thái click vào 1 item trước khi xổ item khác và ở trạng thái zoom out.
        /// </summary>
        /// <param name="index"></param>
        public void OnSnapToItemWithIdx(int index, bool isExpandAfterAuto = false)
        {
            if (ScrollRect != null)
            {
                if (!doExpand && !isListExpand && !doAutoExpand)
                {
                    isExpandAfterTween = isExpandAfterAuto;
                    itemObj = DataObjects[index];
                    targetAutoSnap = 1f - (index * 1f / DataObjects.Count);
                    doAutoExpand = true;
                }
            }
            else
            {
                Debug.LogError("please! re-assign ScrollRect Component to ListPoolSnapBinder");
            }
        }

        /// <summary>
        /// All moved items share timeZero with the content, so they move in step. On arrival the
        /// item is set exactly to target and true is returned.
        /// </summary>
        bool OnDoMoveItemExpand(RectTransform rect, float from, float target)
        {
            var item = Mathf.Lerp(from, target, timeZero);
            rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, item);
            if(Utils.RoughlyEqual(Mathf.RoundToInt(rect.anchoredPosition.y), Mathf.RoundToInt(target), 2))
            {
                rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, target);
                return true;
            }

            return false;
        }

        List<float> listCurrentYPos = new List<float>();

        /// <summary>
        /// Only in-view items after idx are collected. Sorting by index lets Update stack them in
        /// order by their position i.
        /// </summary>
        void ObtainExpandableItems(int idx)
        {
            ObjectsInMove.Clear();

            for (int i = 0; i < ObjectsInView.Count; i++)
            {
                GameObject obj = ObjectsInView[i];

                int itemIndex = int.Parse(obj.name);

                if (IsItemInView(itemIndex) && itemIndex > idx)
                {
                    ObjectsInMove.Add(obj);
                }

            }

            ObjectsInMove = ObjectsInMove.OrderBy(m => int.Parse(m.name)).ToList();
        }

        /// <summary>
        /// After a collapse, the move list is cleared and scrolling is re-enabled. After an expand,
        /// scrolling stays disabled. callbackOnTween runs in both cases.
        /// </summary>
        private void OnTweenScrollComplete()
        {
            if (!isListExpand)
            {
                if (ObjectsInMove.Count > 0)
                {
                    ObjectsInMove.Clear();
                }
                ScrollRect.enabled = true;
            }

            if (callbackOnTween != null)
            {
                callbackOnTween();
            }
        }

        /// <summary>
        /// Skips the tween. The content jumps back, moved items return to their grid positions, and
        /// completion runs at once. doExpand is set false, so no snapshot is taken.
        /// </summary>
        public void OnForceCollapse()
        {
            if (!doExpand && isListExpand)
            {
                targetSnap = lastListPost;
                isListExpand = false;
                RectTransform.anchoredPosition = new Vector2(RectTransform.anchoredPosition.x, targetSnap);
                foreach (var movObj in ObjectsInMove)
                {
                    movObj.transform.localPosition = GetLocalPositionItem(int.Parse(movObj.name), movObj.GetComponent<IBinding>().DataInstance);
                }
                OnTweenScrollComplete();
                doExpand = false;
            }
        }

        [HideInInspector]
        public Action callbackOnTween;

        /// <summary>
        /// Chains one expand after an auto scroll when requested, then clears the request.
        /// </summary>
        private void OnAutoTweenScrollComplete()
        {
            if(isExpandAfterTween)
            {
                if(itemObj != null)
                {
                    isExpandAfterTween = false;
                    OnExpandList(itemObj);
                    itemObj = null;
                }
            }
        }

        /// <summary>
        /// Row of the item times the item height. Padding and section headers are not included.
        /// </summary>
        private float CalculationSnapPosition(int idx)
        {
            var row = Mathf.FloorToInt(idx / (float)ItemNumInOneRow);
            return row * ItemHeight;
        }

        /// <summary>
        /// Created for the first item of a new key, so Count starts at 1.
        /// </summary>
        public class SortingData
        {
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
    }
}
