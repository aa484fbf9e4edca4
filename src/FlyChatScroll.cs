using System.Collections;
using System.Collections.Generic;
using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UI;
using Guildprotobuf;
using System;

public class FlyChatScroll : MonoBehaviour, IEnhancedScrollerDelegate {
    public ModuleFlyChatViewModel mainController;
    private RectTransform listPool;
    public EnhancedScroller scroller;
    public ChatContentController TemplateChatRight;
    public ChatContentController TemplateChatLeft;
    public NotifyChatController TemplateChatNotify;

    private string MyId = string.Empty;
    /// <summary>
    /// Holds the raw server messages; each keeps its own cached RowHeight.
    /// </summary>
    SmallList<GuildChatRoomMessage> _data = new SmallList<GuildChatRoomMessage>();

    void Start() {
        MyId = SF.Get<UserInfoService>().FindOne().Id;
        scroller.Delegate = this;
    }

    public void SetData(List<GuildChatRoomMessage> listData) {
        _data = new SmallList<GuildChatRoomMessage>();
        foreach (var item in listData) {
            _data.Add(item);
        }

        scroller.ReloadData();

        // Jumping to the count shows the newest messages at the bottom after a reload.
        scroller.JumpToDataIndex(listData.Count);
        listPool = scroller.transform.GetChild(0).gameObject.GetComponent<RectTransform>();
    }

    public void AddData(GuildChatRoomMessage data) {
        _data.Add(data);

        scroller.AppendCell();
        // Auto-scrolls for the user's own messages or while chat is not active; otherwise the
        // reader's position is kept.
        if (data.UserId.Equals(MyId) || (mainController != null && !mainController.IsActiveChat))
        {
            StartCoroutine(DelayScroll());
        }
    }

    IEnumerator DelayScroll() {
        // Waits one frame so the appended cell is laid out before the bottom position is read.
        yield return new WaitForEndOfFrame();
        yield return StartCoroutine(scroller.TweenPosition(EnhancedScroller.TweenType.easeInOutCubic, 0.5f, scroller.ScrollPosition, scroller.ScrollPositionForBottom));
    }

    public void EditChatLog(string LogIds, bool isHide) {
        for(int i = 0; i < _data.Count; i++) {
            // Messages are matched by ServerOrder as text; only the first match changes.
            if(_data[i].ServerOrder.ToString() == LogIds) {
                _data[i].IsHide = isHide;
                scroller.RefreshActiveOneCell(LogIds, isHide);
                break;
            }
        }
    }

    public void RefreshUi() {
        scroller.RefreshCurActiveCell();
    }

    public void ClearAllData() {
        _data.Clear();
        scroller.ReloadData();
    }

    // scroller delegate
    #region EnhancedScroller Handlers
    /// <summary>
    /// This tells the scroller the number of cells that should have room allocated. This should be the length of your data array.
    /// </summary>
    /// <param name="scroller">The scroller that is requesting the data size</param>
    /// <returns>The number of cells</returns>
    public int GetNumberOfCells(EnhancedScroller scroller) {
        return _data.Count;
    }

    /// <summary>
    /// This tells the scroller what the size of a given cell will be. Cells can be any size and do not have
    /// to be uniform. For vertical scrollers the cell size will be the height. For horizontal scrollers the
    /// cell size will be the width.
    /// </summary>
    /// <param name="scroller">The scroller requesting the cell size</param>
    /// <param name="dataIndex">The index of the data that the scroller is requesting</param>
    /// <returns>The size of the cell</returns>
    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex) {
        // A negative RowHeight means not yet measured; each height is computed once and cached, so
        // text edits later won't resize the row.
        if(_data[dataIndex].RowHeight < 0) {
            _data[dataIndex].RowHeight = GetCellViewSize(dataIndex);
        }

        return _data[dataIndex].RowHeight;
    }

    /// <summary>
    /// Gets the size of the cell depending on the amount of data it has and how many rows it needs to fit within
    /// </summary>
    public float GetCellViewSize(int dataIndex) {
        // Sticker rows are always 130; text rows use the bubble formula plus 40 padding, so at
        // least 127.25.
        if(_data[dataIndex].Emoticon != 0) {
            return 130f;
        }
        else if(!_data[dataIndex].IsNotify) {
            TemplateChatRight.TempChatHeight.text = _data[dataIndex].Content;
            var heightText = TemplateChatRight.TempChatHeight.preferredHeight;
            int temp = (int)(heightText / 18f);
            var height = (temp * 17.25f + 50f) > 87.25f ? (temp * 17.25f + 50f) : 87.25f;
            return height + 40f;
        } else {
            TemplateChatNotify.ChatLog.text = _data[dataIndex].Content;
            var heightText = TemplateChatNotify.ChatLog.preferredHeight;
            int temp = (int)(heightText / 18f);
            // Notices use 25 per measured line plus 30. From 3 lines up, ADMIN_CHAT gets a smaller
            // offset; for example 4 lines give 4*25+15 = 115 instead of 130.
            var height = temp * 25f + 30f;
            if (temp > 2 && _data[dataIndex].NotifyType == "ADMIN_CHAT")
            {

                if (temp == 6 || temp == 4 || temp ==3 ||temp==5)
                    height = temp * 25f + 15f;
                else if(temp == 12 || temp == 11)
                    height = temp * 25f -35f;
                else if(temp == 14 || temp == 15 || temp ==16)
                    height = temp * 25f -60f;
                else 
                    height = temp * 25f - 10f;
            }
            // Rows are never shorter than 55.
            if (height <= 55)
                height = 55f;
            return height;
        }

    }

    /// <summary>
    /// Moves the scroller's first child down by offset; the child is looked up lazily if SetData
    /// has not run.
    /// </summary>
    public void RePosList(float offset) {
        if(listPool == null)
            listPool = scroller.transform.GetChild(0).gameObject.GetComponent<RectTransform>();
        listPool.localPosition = new Vector3(listPool.localPosition.x, listPool.localPosition.y - offset);
    }

    /// <summary>
    /// Gets the cell to be displayed. You can have numerous cell types, allowing variety in your list.
    /// Some examples of this would be headers, footers, and other grouping cells.
    /// </summary>
    /// <param name="scroller">The scroller requesting the cell</param>
    /// <param name="dataIndex">The index of the data that the scroller is requesting</param>
    /// <param name="cellIndex">The index of the list. This will likely be different from the dataIndex if the scroller is looping</param>
    /// <returns>The cell for the scroller to use</returns>
    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex) {
        // The view model turns the server message into display data, and that decides the
        // template: own, notice or other.
        var temp = mainController.OnCreateMessage(_data[dataIndex]);
        ChatCellView cellView = null;
        EnhancedScrollerCellView template = null;
        if(temp.IsMine) {
            template = TemplateChatRight;
        } else if(temp.IsNotify) {
            template = TemplateChatNotify;
        } else {
            template = TemplateChatLeft;
        }

        cellView = scroller.GetCellView(template) as ChatCellView;
        cellView.SetData(_data[dataIndex].UserId == MyId, temp);
        return cellView;
    }

    #endregion
}
