using System.Collections.Generic;
using Guildprotobuf;
using UI;
using UnityEngine;

/// <summary>
/// The guild chat on My Page: a floating button (FlyControl) that opens and closes the chat log
/// (ChatScroll). Messages arrive from MultiGuildService, or from the battle relay while in
/// battle; NumMessage counts the ones not yet seen while the log is closed
/// (GameDefine.CHAT_VIEWED_ALL when all are seen).
/// </summary>
[BasicView]
public class ModuleFlyChatViewModel : ModuleContext
{
    public FlyController FlyControl;
    public FlyChatScroll ChatScroll;
    public GameObject ChatLogObject;

    private readonly List<GuildChatRoomMessage> _messages = new List<GuildChatRoomMessage>();
    private bool _isShowFly;
    private bool _isPaused;

    public int NumMessage { get; private set; }

    /// <summary>
    /// True while the chat log is open.
    /// </summary>
    public bool IsActiveChat { get; private set; }

    /// <summary>
    /// True while the current screen is the battle, where the button is drawn smaller.
    /// </summary>
    public bool IsInBattle
    {
        get
        {
            return SceneManager.Instance != null && SceneManager.Instance.CurrentState != null
                && SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_BATTLE;
        }
    }

    /// <summary>
    /// True when the button is shown during a battle.
    /// </summary>
    public bool IsActiveInBattle
    {
        get { return IsInBattle && _isShowFly; }
    }

    public override void BeforeLoad()
    {
        base.BeforeLoad();
        NumMessage = GameDefine.CHAT_VIEWED_ALL;
        if (MultiGuildService._Instance != null)
        {
            MultiGuildService._Instance.onReceiveMessage = OnReceiveMessage;
            MultiGuildService._Instance.onReceiveMessageHistory = OnReceiveHistory;
        }
    }

    /// <summary>
    /// Shows the button when the player is in a guild; hiding it also closes the log.
    /// </summary>
    public void CheckShowChatGuild(bool isShow, bool showEffect = false)
    {
        _isShowFly = isShow;
        if (FlyControl != null)
        {
            FlyControl.gameObject.SetActive(isShow);
            FlyControl.StartFly(isShow);
        }
        if (!isShow)
        {
            HideChatLog(false, !showEffect);
        }
    }

    /// <summary>
    /// Taps on the button open the log, or close it when it is open.
    /// </summary>
    public void OnFlyClicK()
    {
        if (IsActiveChat)
        {
            HideChatLog(true);
            return;
        }
        if (FlyControl != null && !FlyControl.gameObject.activeSelf)
        {
            CheckShowChatGuild(true);
        }
        IsActiveChat = true;
        _isPaused = false;
        NumMessage = GameDefine.CHAT_VIEWED_ALL;
        if (ChatLogObject != null)
        {
            ChatLogObject.SetActive(true);
        }
        if (ChatScroll != null)
        {
            ChatScroll.SetData(_messages);
        }
    }

    /// <summary>
    /// Closes the log; isShowFly keeps the button on screen.
    /// </summary>
    public void HideChatLog(bool isShowFly, bool isImmediate = false)
    {
        IsActiveChat = false;
        if (ChatLogObject != null)
        {
            ChatLogObject.SetActive(false);
        }
        if (!isShowFly && FlyControl != null && isImmediate)
        {
            FlyControl.StartFly(false);
        }
    }

    /// <summary>
    /// Closes the log when the player leaves for another screen from a notice in it.
    /// </summary>
    public void ForceHideBySlide()
    {
        HideChatLog(true, true);
    }

    /// <summary>
    /// Opens the log again after the battle pause closed it.
    /// </summary>
    public void UnPause()
    {
        _isPaused = false;
        if (!IsActiveChat)
        {
            OnFlyClicK();
        }
    }

    public void ReceiveMessageBattle(GuildChatRoomMessage message)
    {
        OnReceiveMessage(message);
    }

    private void OnReceiveMessage(GuildChatRoomMessage message)
    {
        if (message == null)
        {
            return;
        }
        _messages.Add(message);
        if (IsActiveChat && ChatScroll != null)
        {
            ChatScroll.AddData(message);
        }
        else if (!_isPaused)
        {
            NumMessage++;
        }
    }

    /// <summary>
    /// The room's messages so far (the history sent on joining, then every message received): the log shows them.
    /// </summary>
    private void OnReceiveHistory(List<GuildChatRoomMessage> history)
    {
        _messages.Clear();
        _messages.AddRange(history);
        if (IsActiveChat && ChatScroll != null)
        {
            ChatScroll.SetData(_messages);
        }
    }

    /// <summary>
    /// Turns a server message into the row data the chat cells show.
    /// </summary>
    public ChatRoomInfo OnCreateMessage(GuildChatRoomMessage message)
    {
        string myId = SF.Get<UserInfoService>().FindOne().Id;
        var info = new ChatRoomInfo();
        info.IdChat = message.ServerOrder.ToString();
        info.TextChat = message.Content;
        info.EmoId = message.Emoticon;
        info.IsEmoChat = message.Emoticon != 0;
        info.IsHide = message.IsHide;
        info.IsNotify = message.IsNotify;
        info.NotifyType = message.NotifyType == null ? string.Empty : message.NotifyType.ToString();
        info.IsMine = message.UserId == myId;
        // The sender's name and chosen chat icon come from the guild's member list.
        var myGuild = SF.Get<GuildService>().GetMyGuildInData();
        var member = myGuild == null ? null : myGuild.ListGuildMember.Find(m => m.UserId == message.UserId);
        if (member != null)
        {
            info.UserName = member.NickName;
            info.ImageId = member.IconChat;
        }
        info.TimeSendMessage = TimeHelper.NewTimeGuld((long)message.Time);
        return info;
    }

    /// <summary>
    /// Sends a guild stamp from the battle stamp dialog to the guild chat.
    /// </summary>
    public void OnEmoClickBattle(string guildStampId)
    {
        int emoticon;
        if (!int.TryParse(guildStampId, out emoticon) || MultiGuildService._Instance == null)
        {
            return;
        }
        var message = new GuildChatRoomMessage();
        message.UserId = SF.Get<UserInfoService>().FindOne().Id;
        message.Emoticon = emoticon;
        message.Content = string.Empty;
        MultiGuildService._Instance.SendMessage(message);
    }

    /// <summary>
    /// Reloads the notice templates after the caches were cleared.
    /// </summary>
    public void LoadSpriteTemplateNotify()
    {
        if (ChatScroll != null)
        {
            ChatScroll.RefreshUi();
        }
    }

    /// <summary>
    /// Member data changed (name, role): the rows shown are drawn again.
    /// </summary>
    public void OnUserGuildMemberChange(AppData.UserGuildMember member)
    {
        if (ChatScroll != null && IsActiveChat)
        {
            ChatScroll.RefreshUi();
        }
    }

    /// <summary>
    /// The player left the guild: its messages are dropped and the button hidden.
    /// </summary>
    public void ResetGuildId()
    {
        _messages.Clear();
        NumMessage = GameDefine.CHAT_VIEWED_ALL;
        if (ChatScroll != null)
        {
            ChatScroll.ClearAllData();
        }
        CheckShowChatGuild(false);
    }
}
