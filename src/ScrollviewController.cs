/*
 * Builds a looping pager for one or two item prefabs from four copies that alternate the first and
 * last item. Three copies sit in the left, center and right ScrollPanel slots while the fourth is
 * parked off-screen. When a drag ends, ScrollView is tweened toward a side. On completion the
 * slots are refilled for the current page, and CurrentPage steps forward or back through 0..3 with
 * wrap, which also switches the two dot sprites. IsMove keeps the scroll rect disabled from the
 * start of a move until the dots are switched.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

using Foundation.Databinding.View;
using AppData;

public class ScrollviewController : ModuleContext
{
    public GameObject ScrollView;
    public GameObject Dots;
    public GameObject DotObject;
    public GameObject ItemListHolder;
    public ScrollRectThreshold scrollRect;

    // Content lists
    public List<GameObject> ScrollPanel = new List<GameObject>();
    public List<GameObject> itemList = new List<GameObject>();

    // Image list for dots
    public List<Image> DotsList = new List<Image>();

    // Sprites for dots, display and invisible
    public Sprite DisplayImageDot;
    public Sprite RemainImageDots;

    // Flags for movement to the left or to the right
    public bool turnRight;

    /// <summary>
    /// Read in Awake from the left and right slots' local x; every move tweens ScrollView to one of
    /// them.
    /// </summary>
    private float moveLeft;
    private float moveRight;

    // To code the animation swipe smooth
    private bool _isMove;
    public bool IsMove
    {
        get
        {
            return _isMove;
        }
        set
        {
            _isMove = value;
            scrollRect.enabled = !value;
        }
    }

    // Define the position of items not to display
    Vector2 hideObject = new Vector2(10000, 10000);

    //List of items in ScrollPanel
    List<GameObject> tempObject = new List<GameObject>();

    private int _currentPage = 1;
    public int CurrentPage
    {
        get
        {
            return _currentPage;
        }
        set
        {
            _currentPage = value;
            NotifyProperty(nameof(CurrentPage), value);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // ScrollPanel needs at least three entries here.
        moveLeft = ScrollPanel[0].transform.localPosition.x;
        moveRight = ScrollPanel[2].transform.localPosition.x;

        CurrentPage = 0;

        InitAllData();
    }

    public void InitAllData()
    {
        if (itemList.Count > 0)
        {
            // Only lists of one or two items get copies: A and B give [A,B,A,B], and a single item
            // gives four copies of it. With more than two items no copies are made, though dots
            // are still built.
            if (itemList.Count <= 2)
            {
                tempObject.Clear();
                InitItemList();
            }
            if (itemList.Count > 1)
            {
                DotsController();
                // The dot coroutine adds its first dot before its first yield, so index 0 exists
                // when CurrentPage is 0.
                DotsList[CurrentPage].sprite = DisplayImageDot;
            }
        }
    }

    public void InitItemList()
    {
        StartCoroutine("InitItem");
    }

    /// <summary>
    /// Alternates index 0 and the last index, one frame apart, four copies in all.
    /// </summary>
    IEnumerator InitItem()
    {
        for (int i = 0; i < 2; i++)
        {
            InitItemGameObject(0);
            yield return null;
            InitItemGameObject(itemList.Count - 1);
            yield return null;
        }

        // Each call starts a tween that ends in EndUpdateChange, which lays the copies out in the
        // slots.
        ScrollMoveRight();
        ScrollMoveLeft();
    }

    // Visibility of items (hide or display)
    public void InitScrollPanelItem()
    {
        // Pages 0 and 2 show copies 0, 1, 2 and hide copy 3, while pages 1 and 3 show copies 1, 2,
        // 3 and hide copy 0. With [A,B,A,B] that gives A,B,A versus B,A,B across left, center and
        // right.
        if (CurrentPage == 2 || CurrentPage == 0)
        {
            tempObject[0].transform.SetParent(ScrollPanel[0].transform, false);
            tempObject[0].transform.localPosition = Vector2.zero;

            tempObject[1].transform.SetParent(ScrollPanel[1].transform, false);
            tempObject[1].transform.localPosition = Vector2.zero;

            tempObject[2].transform.SetParent(ScrollPanel[2].transform, false);
            tempObject[2].transform.localPosition = Vector2.zero;

            tempObject[3].transform.SetParent(ItemListHolder.transform, false);
            tempObject[3].transform.localPosition = hideObject;
        }
        else
        {
            tempObject[0].transform.SetParent(ItemListHolder.transform, false);
            tempObject[0].transform.localPosition = hideObject;

            tempObject[1].transform.SetParent(ScrollPanel[0].transform, false);
            tempObject[1].transform.localPosition = Vector2.zero;

            tempObject[2].transform.SetParent(ScrollPanel[1].transform, false);
            tempObject[2].transform.localPosition = Vector2.zero;

            tempObject[3].transform.SetParent(ScrollPanel[2].transform, false);
            tempObject[3].transform.localPosition = Vector2.zero;
        }
    }

    public void DotsController()
    {
        StartCoroutine("InitDot");

    }

    /// <summary>
    /// Adds one dot per item, one frame apart, each starting with the remaining sprite.
    /// </summary>
    IEnumerator InitDot()
    {
        for (int i = 0; i < itemList.Count; i++)
        {
            GameObject objNew = Instantiate(DotObject);
            objNew.GetComponent<Image>().sprite = RemainImageDots;
            objNew.transform.SetParent(Dots.transform, true);
            objNew.transform.localScale = Vector3.one;
            DotsList.Add(objNew.GetComponent<Image>());

            yield return null;
        }
    }

    public void SwitchDot()
    {
        //Switch the dot colors according to item
        int dotID = 0;
        int foreground = 1;

        // Only the first two dots change: pages 1 and 3 highlight dot 1, and pages 0 and 2
        // highlight dot 0.
        if (CurrentPage == 1 || CurrentPage == 3)
        {
            dotID = 1; foreground = 0;
        }

        DotsList[dotID].sprite = DisplayImageDot;
        DotsList[foreground].sprite = RemainImageDots;

        // Releases the move lock; OnDataChange calls this only when there is more than one item.
        IsMove = false;
    }

    /// <summary>
    /// Copies start hidden at the off-screen position under ItemListHolder until
    /// InitScrollPanelItem places them.
    /// </summary>
    public void InitItemGameObject(int index)
    {
        GameObject tempObjectItem = null;

        //Instantiate game object
        tempObjectItem = Instantiate(itemList[index]);
        tempObjectItem.transform.SetParent(ItemListHolder.transform, false);
        tempObjectItem.transform.localPosition = hideObject;
        tempObjectItem.transform.localScale = Vector3.one;
        tempObjectItem.SetActive(true);
        tempObject.Add(tempObjectItem);
    }

    //Drag is done, Move left or move right
    public void OnEndDragScrollRect()
    {
        // An offset below -10 steps forward, and one strictly between -10 and 10 tweens back and
        // releases the lock. Any other offset, including exactly -10 or 10, steps back via
        // ScrollMoveRight.
        if (IsMove is false)
        {
            IsMove = true;

            //If the remaining distance less than 10, regress
            if (ScrollView.transform.localPosition.x < -10f)
            {
                ScrollMoveLeft();
            }
            else if ((ScrollView.transform.localPosition.x > -10f) && (ScrollView.transform.localPosition.x < 10f))
            {
                LeanTween.moveLocalX(ScrollView, 0, 0.2f);
                IsMove = false;
            }
            else
            {
                ScrollMoveRight();
            }
        }
    }

    // Switching event
    public void OnDataChange()
    {
        if (turnRight)
        {
            // With four copies pages run 0..3: forward from 3 wraps to 0, and backward from 0
            // wraps to 3.
            if (CurrentPage < tempObject.Count - 1)
            {
                CurrentPage += 1;
            }
            else
            {
                CurrentPage = 0;
            }
        }
        else
        {
            if (CurrentPage > 0)
            {
                CurrentPage -= 1;
            }
            else
            {
                CurrentPage = tempObject.Count - 1;
            }
        }

        if (itemList.Count > 1)
        {
            SwitchDot();
        }
    }

    // Event when movement is done. We hide and display items
    public void EndUpdateChange()
    {
        InitScrollPanelItem();
        // Re-centers the scroll rect after the content was tweened to a side, before the page
        // changes.
        scrollRect.horizontalNormalizedPosition = .5f;
        OnDataChange();
    }

    // If the drag is not finished, regress  to the default position.
    public void SetDefault()
    {
        // Only pages 1 and 3 trigger a forward move.
        if (CurrentPage != 0 && CurrentPage != 2)
        {
            ScrollMoveLeft();
        }
    }

    // Movement animation
    private void ScrollMove(float move)
    {
        LeanTween.moveLocalX(ScrollView, move, 0.2f).setOnComplete(EndUpdateChange);
    }

    public void ScrollMoveLeft()
    {
        // Moving to the left slot's x counts as a forward page step in OnDataChange.
        turnRight = true;
        ScrollMove(moveLeft);
    }

    public void ScrollMoveRight()
    {
        turnRight = false;
        ScrollMove(moveRight);
    }
}
