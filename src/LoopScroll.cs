/*
 * Runs a three-panel looping carousel whose item objects are reparented among the left, center and
 * right panels. GetAllControl must run first: it reads the scroll content and panels from fixed
 * child indices, wires drag and button events, and starts auto-move. A move tweens the content
 * sideways, waits timeMove, rotates the three items one panel over, updates itemIndex, and snaps
 * the content back to the middle. Subclasses hook in through the virtual process, dot and data
 * methods, and keep their own lists in step with ChangeLeftItemControl, ChangeRightItemControl and
 * UpdateIndex.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

[RequireComponent(typeof(EventTrigger))]
[RequireComponent(typeof(ScrollRectThreshold))]
public class LoopScroll : ModuleContext
{
[HideInInspector]
public Transform leftPanel;
[HideInInspector]
#pragma warning disable CS0108 // 已結合：可能缺少 'new' 關鍵字
public Transform centerPanel;
#pragma warning restore CS0108 // 已結合：可能缺少 'new' 關鍵字
[HideInInspector]
public Transform rightPanel;
[HideInInspector]
public Transform leftItem;
[HideInInspector]
#pragma warning disable CS0108 // 已結合：可能缺少 'new' 關鍵字
public Transform centerItem;
#pragma warning restore CS0108 // 已結合：可能缺少 'new' 關鍵字
[HideInInspector]
public Transform rightItem;
[HideInInspector]
public RectTransform scroll;
[HideInInspector]
public ScrollRectThreshold scrollRect;
/// <summary>
/// Anchored x positions of the left and right panels, read once at setup; they are the targets a
/// move tweens the content to.
/// </summary>
float left, right;
public bool isAutoMove = false;
bool isHaveOneItem = false;

public GameObject dotObj;
public Transform rootDot;
public Sprite dotDefault;
public Sprite dotHight;

bool _isMove = false;
public bool isMove{
    get{
        return _isMove;
    }
    // Scrolling is enabled only while no move is running and there is more than one item.
    set{
        _isMove = value;
        scrollRect.enabled = (value)? false : (isHaveOneItem)? false : true;
    }
}

public Button moveLeftButton;
public Button moveRightButton;
public int itemIndex;
public int itemLeftPos;
public int itemRightPos;

public float timeAutoMove = 7f;
public float timeMove = 0.25f;
LTDescr ltdControlMove;
List<Image> listDot = new List<Image>();

public void GetAllControl(){
    GetPanelAndScrollControl();
    AddEventMoveScrollForScroll();
    UpdateLocationItem(false);
    ResetAutoMove();
}
//從子層獲取menu 控件
void GetPanelAndScrollControl(){
    // Expects content at child 0 and the three panels at children 0, 1 and 2 of the content.
    scroll = transform.GetChild(0).GetComponent<RectTransform>();
    scrollRect = GetComponent<ScrollRectThreshold>();
    scrollRect.content = scroll;    
    scrollRect.horizontal = true;
    scrollRect.vertical = false;

    leftPanel = scroll.transform.GetChild(0);
    centerPanel = scroll.transform.GetChild(1);
    rightPanel = scroll.transform.GetChild(2);

    left = leftPanel.GetComponent<RectTransform>().anchoredPosition.x;
    right = rightPanel.GetComponent<RectTransform>().anchoredPosition.x;
}
//移動地圖事件(滑動結束加入移動)
void AddEventMoveScrollForScroll(){
    // Releasing the pointer and ending a drag can both call MoveScroll. The second call does
    // nothing because the first MoveLAction sets isMove before it yields.
    scrollRect.onPointerUpContent.AddListener((vector2) => { MoveScroll(); });
    //滑動事件
    EventTrigger eventTrigger = GetComponent<EventTrigger>();
    // Clears existing triggers, so only the BeginDrag and EndDrag entries below stay on this
    // EventTrigger.
    eventTrigger.triggers.Clear();
    EventTrigger.Entry scrollBegin = new EventTrigger.Entry();
    scrollBegin.eventID = EventTriggerType.BeginDrag;
    scrollBegin.callback.AddListener((eventData) => { this.StopAutoMove(); });
    eventTrigger.triggers.Add(scrollBegin);
    EventTrigger.Entry scrollDrag = new EventTrigger.Entry();
    scrollDrag.eventID = EventTriggerType.EndDrag;
    scrollDrag.callback.AddListener((eventData) => {  this.MoveScroll(); });
    eventTrigger.triggers.Add(scrollDrag);
    //按鈕
    if (moveLeftButton != null)
        moveLeftButton.onClick.AddListener(this.MoveLeft);
    if (moveRightButton != null)
        moveRightButton.onClick.AddListener(this.MoveRight);
}
//更新面板圖片
void UpdateLocationItem(bool isCheckDefault = true){
    // Each panel is expected to hold its current item as child 0. The cached items are re-read
    // after every rotation.
    leftItem = leftPanel.GetChild(0);
    centerItem = centerPanel.GetChild(0);
    rightItem = rightPanel.GetChild(0);
    if (isCheckDefault)
        SetDefaultScroll();
    ResetAutoMove();
}

#region dot
public virtual void InitDot(int amountDot){
    if (dotObj != null){
        int hadDotCount = 0;
        if (listDot != null && listDot.Count > 0)
        {
            hadDotCount = listDot.Count;
        }
        // Only adds dots. With 3 dots and amountDot 5, two are created; a smaller amountDot
        // creates none and removes none.
        if (amountDot == hadDotCount) return; //已經有了
        for (int i = 0; i < (amountDot - hadDotCount); i++){
            GameObject itemDot = Instantiate(dotObj, Vector3.zero, transform.rotation);
            itemDot.transform.SetParent(rootDot, false);
            listDot.Add(itemDot.GetComponent<Image>());
        }
    }
}

public virtual void CheckDot(){
    if (listDot != null && listDot.Count > 0 && dotHight != null && dotDefault != null){
        for (int i = 0; i < listDot.Count; i++){
            // itemIndex is 1-based, so itemIndex 2 highlights the dot at list position 1.
            if (i == itemIndex - 1){
                listDot[i].sprite = dotHight;
            }
            else{
                listDot[i].sprite = dotDefault;
            }
        }
    }
}
#endregion

#region controlScroll
public virtual void MoveScroll(){
    // Uses a 10-unit drag threshold. For example, content released at x = 25 moves right, x = -25
    // moves left, and x = 4 tweens back to 0 and restarts auto-move afterwards.
    if (scroll.anchoredPosition.x > 10)
    {
        MoveRight();
    }
    else if (scroll.anchoredPosition.x < -10)
    {
        MoveLeft();
    }
    else
    {
        StopAutoMove();
        if (ltdControlMove != null && LeanTween.isTweening(ltdControlMove.uniqueId))
        {
            LeanTween.cancel(ltdControlMove.uniqueId);
        }
        ltdControlMove = LeanTween.moveLocalX(
            scroll.gameObject,
            0,
            timeMove
            ).setOnComplete(this.ResetAutoMove);
    }
}
public virtual void MoveLeft(){
    if (!isMove && !isHaveOneItem)
        StartCoroutine(MoveLAction(left, this.ChangeLeft));
}
/// <summary>
/// The items rotate one panel to the left: the left item goes to the right panel, center to left,
/// and right to center. The cached references are used before UpdateLocationItem re-reads them.
/// </summary>
void ChangeLeft(){
    ChangePanel(leftItem, rightPanel);
    ChangePanel(centerItem, leftPanel);
    ChangePanel(rightItem, centerPanel);
    this.ChangeLeftProcess();
    UpdateLocationItem();
}
public virtual void ChangeLeftProcess(){
    itemIndex++;
}
public virtual void MoveRight(){
    if (!isMove && !isHaveOneItem)
        StartCoroutine(MoveLAction(right, this.ChangeRight));
}
void ChangeRight(){
    ChangePanel(leftItem, centerPanel);
    ChangePanel(centerItem, rightPanel);
    ChangePanel(rightItem, leftPanel);
    this.ChangeRightProcess();
    UpdateLocationItem();
}
public virtual void ChangeRightProcess(){
    itemIndex--;
}
//移動的緩動動畫
IEnumerator MoveLAction(float movePos, Action onMoveComplete){
    StopAutoMove();
    isMove = true;
    if (ltdControlMove != null && LeanTween.isTweening(ltdControlMove.uniqueId))
    {
        LeanTween.cancel(ltdControlMove.uniqueId);
    }
    ltdControlMove = LeanTween.moveLocalX(
            scroll.gameObject,
            movePos,
            timeMove
            );
    // Waits the same duration as the tween, so the items are reparented only after the content
    // reaches its target.
    yield return new WaitForSeconds(timeMove);
    onMoveComplete();
}
//改變面板
void ChangePanel(Transform item, Transform panel){
    // Passing false keeps the item's local position, so it sits in the new panel just as it sat in
    // the old one.
    item.SetParent(panel, false);
}
//面板設置回預設
void SetDefaultScroll(){
    isMove = false;
    // 0.5 recenters the content so the center panel is in view again after the items rotate.
    scrollRect.horizontalNormalizedPosition = 0.5f;
}
#endregion
#region AutoMove
public virtual void AutoMove(){
    if (isAutoMove && !isHaveOneItem)
        InvokeRepeating("MoveLeft", timeAutoMove, timeAutoMove);
}
public virtual void StopAutoMove(){
    if (ltdControlMove != null && LeanTween.isTweening(ltdControlMove.uniqueId))
    {
        LeanTween.cancel(ltdControlMove.uniqueId);
    }
    CancelInvoke("MoveLeft");
}
public virtual void ResetAutoMove(){
    if (isAutoMove && !isHaveOneItem){
        isMove = false;
        scrollRect.horizontalNormalizedPosition = 0.5f;
        CancelInvoke("MoveLeft");
        InvokeRepeating("MoveLeft", timeAutoMove, timeAutoMove);
    }
}
#endregion
#region Dataset
/// <summary>
/// Moves the first element to the end, so [a, b, c] becomes [b, c, a], matching a left rotation.
/// </summary>
public void ChangeLeftItemControl<T>(ref List<T> list){
    T cloneData = list[0];
    list.RemoveAt(0);
    list.Add(cloneData);
}
public void ChangeRightItemControl<T>(ref List<T> list){
    // Takes index 2, so the list needs at least three elements. For example, [a, b, c] becomes [c,
    // a, b].
    T cloneData = list[2];
    list.RemoveAt(2);
    list.Insert(0, cloneData);
}
/// <summary>
/// Wraps itemIndex within 1 to maxItem and sets its neighbours. With maxItem 5, itemIndex 6 becomes
/// 1 with left 5 and right 2, and itemIndex 0 becomes 5 with left 4 and right 1.
/// </summary>
public void UpdateIndex(int maxItem){
    if (itemIndex > maxItem){
        itemIndex = 1;
    }
    else if (itemIndex == 0){
        itemIndex = maxItem;
    }

    itemLeftPos = itemIndex - 1;
    itemRightPos = itemIndex + 1;

    if (itemLeftPos == 0){
        itemLeftPos = maxItem;
    }
    if (itemRightPos > maxItem){
        itemRightPos = 1;
    }

    UpdateDataItem();
}
/// <summary>
/// Appends the components in left, center, right order and skips items that lack one.
/// </summary>
public void GetListItemControl<T>(ref List<T> list){
    if (leftItem != null){
        T leftData = leftItem.GetComponent<T>();
        if (leftData != null) list.Add(leftData);
    }
    if (centerItem != null){
        T centerData = centerItem.GetComponent<T>();
        if (centerData != null) list.Add(centerData);
    }
    if (rightItem != null){
        T rightData = rightItem.GetComponent<T>();
        if (rightData != null) list.Add(rightData);
    }
}
public virtual void UpdateDataItem(){
}
#endregion
#region remove
protected override void OnDestroy()
{
    dotDefault = null;
    dotHight = null;
    for (int i = 0; i < listDot.Count; i++)
    {
        listDot[i] = null;
    }
    base.OnDestroy();
}
#endregion

#region others
//當清單中不夠 N 個時使用
public virtual void HaveOneItem(bool _isHaveOneItem){
    // With the flag set, MoveLeft, MoveRight, AutoMove and ResetAutoMove do nothing, and the
    // isMove setter keeps scrolling disabled.
    isHaveOneItem = _isHaveOneItem;
    //左右按鈕
    if (moveLeftButton != null)
        moveLeftButton.gameObject.SetActive(!_isHaveOneItem);
    if (moveRightButton != null)
        moveRightButton.gameObject.SetActive(!_isHaveOneItem);
    scrollRect.enabled = !_isHaveOneItem;
}
#endregion
}
