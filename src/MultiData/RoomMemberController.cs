/*
 * Drives one member slot on a multiplayer room screen. Assigning DataInstance or CurMemberInfo
 * stores a MultiData.RoomMemberInfo, derives AwakeLevel and calls UpdatePosition. UpdatePosition
 * recomputes the slot's bound flags and objects from that record and from the MultiManager room
 * state: message bubble, icon, empty/loading/name objects, guild state, bot marker and kick
 * button. Each bound property setter calls NotifyProperty so the data-binding views refresh.
 * RoomMemberInfo is built either from a server PlayerDto or, for a slot without a player, from a
 * slot number and an optional monster, and its SlotIndex picks the colored player label.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Foundation.Databinding.View;
using Foundation.Databinding.Model;
using BattleProto;
using MultiData;
using Gameprotobuf;
using static CommonObj;

public class RoomMemberController : ModuleContext, IBinding
{
    /// <summary>
    /// Supplies IsAllowKick, HideButton, isStartZooming and KickUser; UpdatePosition reads
    /// IsAllowKick on any object whose name does not contain "Clone".
    /// </summary>
    public SceneRoomViewModel roomController;

    /// <summary>
    /// UpdatePosition toggles empty, loading and name from whether the member record has an Id.
    /// </summary>
    public GameObject empty;
    public GameObject loading;
    public GameObject name;
    public Image monsterIcon;
    public Sprite NullIcon;
    /// <summary>
    /// Null entries are skipped; the others are refreshed with the member's monster or reset when
    /// there is none.
    /// </summary>
    public List<MonsterOverLimitController> lstMonsterLimitControllers;
    /// <summary>
    /// Active only when the member is a bot.
    /// </summary>
    public GameObject com;
    /// <summary>
    /// Both title labels get the same text, and both are shown only when the title is not blank.
    /// </summary>
    public TextMeshProUGUI ShougoWithMsg;
    public TextMeshProUGUI ShougoNoMsg;

    bool _isBlackIcon;
    public bool IsBlackIcon
    {
        get { return _isBlackIcon; }
        set
        {
            _isBlackIcon = value;
            NotifyProperty("IsBlackIcon", value);
        }
    }

    private bool _showInfoWithMsg;
    public bool ShowInfoWithMsg
    {
        get { return _showInfoWithMsg; }
        set
        {
            _showInfoWithMsg = value;
            NotifyProperty("ShowInfoWithMsg", value);
        }
    }

    private string _shortMessage;
    public string ShortMessage
    {
        get { return _shortMessage; }
        set
        {
            _shortMessage = value;
            NotifyProperty("ShortMessage", value);
        }
    }

    private string _longMessage;
    public string LongMessage
    {
        get { return _longMessage; }
        set
        {
            _longMessage = value;
            NotifyProperty("LongMessage", value);
        }
    }

    [SerializeField]
    private MultiData.RoomMemberInfo _memberInfo;
    /// <summary>
    /// Binding entry point; the setter goes through CurMemberInfo, so the full refresh runs before
    /// the title labels are set. A null record gives an empty title, and a whitespace-only title
    /// hides both labels because the check trims it.
    /// </summary>
    public object DataInstance
    {
        get { return _memberInfo; }
        set
        {
            CurMemberInfo = (MultiData.RoomMemberInfo)value;
            if (ShougoWithMsg != null && ShougoNoMsg != null)
            {
                string shougo = CurMemberInfo != null ? CurMemberInfo.Shougo : string.Empty;
                ShougoNoMsg.text = ShougoWithMsg.text = shougo;
                ShougoNoMsg.gameObject.SetActive(!string.IsNullOrEmpty(shougo.Trim()));
                ShougoWithMsg.gameObject.SetActive(!string.IsNullOrEmpty(shougo.Trim()));
            }
        }
    }

    private bool _sameGuild;
    public bool SameGuild
    {
        get { return _sameGuild; }
        set
        {
            _sameGuild = value;
            NotifyProperty("SameGuild", value);
        }
    }

    private bool _isGuildMember;
    public bool IsGuildMember
    {
        get { return _isGuildMember; }
        set
        {
            _isGuildMember = value;
            NotifyProperty("IsGuildMember", value);
        }
    }
    
    /// <summary>
    /// The setter derives AwakeLevel from UserMonster.Awake, using 0 when the record or its monster
    /// is null, and then calls UpdatePosition so every view follows the new record.
    /// </summary>
    public MultiData.RoomMemberInfo CurMemberInfo
    {
        get { return _memberInfo; }
        set
        {
            _memberInfo = value;
            NotifyProperty("CurMemberInfo", value);
            if (_memberInfo != null)
            {
                if (_memberInfo.UserMonster != null)
                {
                    AwakeLevel = _memberInfo.UserMonster.Awake;
                }
                else
                {
                    AwakeLevel = 0;
                }
            }
            else
            {
                AwakeLevel = 0;
            }
            UpdatePosition();
        }
        
    }

    [SerializeField]
    private bool _showKickBtn;
    public bool ShowKickBtn
    {
        get { return _showKickBtn; }
        set
        {
            _showKickBtn = value;
            NotifyProperty("ShowKickBtn", value);
        }
    }

    private int _awakeLevel;
    public int AwakeLevel
    {
        get { return _awakeLevel; }
        set
        {
            _awakeLevel = value;
            NotifyProperty("AwakeLevel", _awakeLevel);
        }
    }
    /// <summary>
    /// ShowKickBtn is cleared first, so the early return on a null record leaves the kick button
    /// hidden while the other flags keep their previous values.
    /// </summary>
    void UpdatePosition()
    {
        ShowKickBtn = false;
        if (_memberInfo == null)
        {
            return;
        }
        // The message bubble belongs only to the host slot (Position 1), only for a real (not
        // black-icon) member, and only when the current room has a non-empty message.
        if (!_memberInfo.IsBlackIcon
            && _memberInfo.Position == 1 
            && MultiManager._Instance.CurRoomMsg != null
            && !string.IsNullOrEmpty(MultiManager._Instance.CurRoomMsg.Room.Message))
        {
            ShowInfoWithMsg = true;
            string showMsg = MultiManager._Instance.CurRoomMsg.Room.Message;   
            // The length picks the display: an 8-character message goes to ShortMessage, while a
            // 9-character one goes to LongMessage. The other field is cleared, so only one text
            // shows.
            if (showMsg.Length > 8)
            {
                ShortMessage = string.Empty;
                LongMessage = showMsg;
            }
            else
            {
                ShortMessage = showMsg;
                LongMessage = string.Empty;
            }
            
        }
        else
        {
            // ShortMessage and LongMessage keep their old values here; only the bubble flag turns
            // off.
            ShowInfoWithMsg = false;
        }

        CheckIcon();

        IsBlackIcon = _memberInfo.IsBlackIcon;

        // With a monster, each controller gets it with the flags true and false; otherwise its
        // text is reset.
        for (int i = 0; i < lstMonsterLimitControllers.Count; i++)
        {
            if (lstMonsterLimitControllers[i] != null)
            {
                if (_memberInfo.UserMonster != null)
                {
                    lstMonsterLimitControllers[i].InitContentOverLimit(_memberInfo.UserMonster, true, false);
                }
                else
                {
                    lstMonsterLimitControllers[i].ResetText();
                }
            }
        }

        

        // An empty Id means no player occupies the slot; the loading object is switched on only
        // for slots after the host.
        if (string.IsNullOrEmpty(_memberInfo.Id))
        {
            name.SetActive(false);
            empty.SetActive(true);
            if (CurMemberInfo.Position > 1)
            {
                loading.SetActive(true);
            }
        }
        else
        {
            empty.SetActive(false);
            loading.SetActive(false);
            name.SetActive(true);
        }

        // SameGuild is true only for another player whose GuildId matches the local user's guild
        // from GuildService; the local user's own slot is always false.
        if (string.IsNullOrEmpty(CurMemberInfo.GuildId))
        {
            IsGuildMember = false;
            SameGuild = false;
        }
        else
        {
            IsGuildMember = true;
            if (CurMemberInfo.Id == MultiManager._Instance.Me.Id)
            {
                SameGuild = false;
            }
            else
            {
                AppData.UserGuild myGuild = SF.Get<GuildService>().GetMyGuildInData();
                if (myGuild != null)
                {
                    SameGuild = myGuild.GuildId == CurMemberInfo.GuildId;
                }
                else
                {
                    SameGuild = false;
                }
            }
        }

        com.SetActive(_memberInfo.IsBot);

        // Objects whose name contains "Clone" (Instantiate copies) never show the kick button.
        // Otherwise the button is shown only when the room allows kicking and the slot holds a
        // non-bot, non-host player outside the local guild, with empty and loading inactive. This
        // relies on the empty/loading toggles and SameGuild set above.
        if (!gameObject.name.Contains("Clone"))
        {
            if (roomController.IsAllowKick)
            {
                if (_memberInfo.IsBot || SameGuild || _memberInfo.Position == 1 || empty.activeInHierarchy || loading.activeInHierarchy)
                {
                    ShowKickBtn = false;
                }
                else
                {
                    ShowKickBtn = true;
                }
            }

        }
        else
        {
            ShowKickBtn = false;
        }
       
    }

    /// <summary>
    /// The host slot always requests IconId, even when it is null; other slots fall back to
    /// NullIcon when IconId is null. The sprite arrives through the TextureManager callback, not
    /// immediately.
    /// </summary>
    public void CheckIcon()
    {
        if (CurMemberInfo.Position == 1)
        {
            TextureManager.Instance.LoadResourceToSprite(CurMemberInfo.IconId, sprite =>
            {
                OnSpriteLoaded(monsterIcon, sprite);
            });
        }
        else
        {
            if (CurMemberInfo.IconId != null)
            {
                TextureManager.Instance.LoadResourceToSprite(CurMemberInfo.IconId, sprite =>
                {
                    OnSpriteLoaded(monsterIcon, sprite);
                });
            }
            else
            {
                monsterIcon.sprite = NullIcon;
            }
        }
    }
    /// <summary>
    /// Does nothing if the target image is gone. It saves the current color for the LeanTween call,
    /// then resets the image to white before assigning the sprite.
    /// </summary>
    public void OnSpriteLoaded(Image Target, Sprite sprite)
    {
        if (Target != null)
        {
            Color color = Target.color;
            Target.color = Color.white;
            Target.sprite = sprite;
            LeanTween.value(gameObject, new Color(color.r, color.g, color.b, 0.0f), color, 0.01f);
        }
    }

    /// <summary>
    /// Only members with a monster open the detail scene; the room buttons are hidden and
    /// isStartZooming is set before switching, and the monster, DetailType.OTHER and true are
    /// passed as scene arguments.
    /// </summary>
    public void OnMonsterIconClick()
    {
        if (CurMemberInfo != null && CurMemberInfo.UserMonster != null)
        {
            roomController.HideButton();
            roomController.isStartZooming = true;
            SceneManager.Instance.SwitchStateWithConnect(ContextEnum.SCENE_MONSTER_DETAIL, new object[]
            {
                   CurMemberInfo.UserMonster, MonsterDetailView.DetailType.OTHER, true
            });
        }
    }

    /// <summary>
    /// Only opens a confirmation; the kick itself happens in OnConfirmKickUser once the dialog
    /// confirms.
    /// </summary>
    public void OnKickThisUser()
    {
        SceneManager.Instance.ShowConfirmDialog(string.Format(GameDefine.CONFIRM_KICK_MULTI_TITLE, _memberInfo.Name), GameDefine.CONFIRM_KICK_MULTI_MSG, OnConfirmKickUser);
    }

    /// <summary>
    /// The dialog arguments are ignored; the current _memberInfo at confirm time is kicked.
    /// </summary>
    void OnConfirmKickUser(params object[] args)
    {
        roomController.KickUser(_memberInfo);
    }

    
}

namespace MultiData
{
	/// <summary>
	/// Display data for one room slot, read by RoomMemberController and bound views.
	/// </summary>
	public class RoomMemberInfo
	{
        /// <summary>
        /// Builds a slot from a server player: it uses the first monster of the player's list, or
        /// the monsterPos entry in two-player mode. Title, ranks, arena icon and guild fields come
        /// from deserializing CustomData into PlayerData. An empty thumbnail id clears the level
        /// text and IsMaxLevel.
        /// </summary>
        public RoomMemberInfo(PlayerDto player, int pos, bool isTwoPpl = false, int monsterPos = 0)
        {
            if (!isTwoPpl)
            {
                UserMonster = MultiManager.GetUserMonsterList(player)[0];
            }
            else
            {
                UserMonster = MultiManager.GetUserMonsterList(player)[monsterPos];
            }

            Id = player.Id;
            Name = player.Name;
            IconId = UserMonster.ThumbnailImageId;
            IsMaxLevel = UserMonster.IsMaxLevel;
            MonsterLevel = "Lv." + UserMonster.Level;
            Position = pos;
            IsMaxOverLimit = UserMonster.IsMaxLimit;
            OverLimitText = UserMonster.OverLimitTimeExceptZero;
            IsNullMonster = false;
            IsBot = player.Bot;
            IsBlackIcon = false;
            PlayerData data = PlayerData.Deserialize(player.CustomData);
            Shougo = data.Shougou;
            GachiRank = data.GachiRank;
            GachiStar = data.GachiStar;
            ArenaClassIcon = data.ArenaClassIcon;
            GuildId = data.GuildId;
            GuildMark = data.GuildMark;
            GuildName = data.GuildName;
            IsTwoPpl = isTwoPpl;
            if (string.IsNullOrEmpty(IconId))
            {
                IsMaxLevel = false;
                MonsterLevel = string.Empty;
            }
            
        }

        /// <summary>
        /// Builds a slot without a player, so Id is null and IsEmpty is true. IsNullMonster is true
        /// when a monster is supplied. For the level, Level 0 with a monster gives "Lv.0" and
        /// IsMaxLevel true, while Level 3 gives "Lv.3" and IsMaxLevel false.
        /// </summary>
        public RoomMemberInfo(int slot, AppData.UserMonster userMonster = null, bool isTempIcon = false, int Level = 0)
        {
            Id = null;
            Name = string.Empty;
            Shougo = string.Empty;
            UserMonster = userMonster;
            IsBot = false;
            if (userMonster != null)
            {
                IconId = userMonster.ThumbnailImageId;
                IsMaxOverLimit = UserMonster.IsMaxLimit;
                OverLimitText = UserMonster.OverLimitTimeExceptZero;
                IsNullMonster = true;
            }
            else
            {
                IconId = null;
                IsNullMonster = false;
                IsMaxOverLimit = false;
                OverLimitText = string.Empty;
            }
            if (!string.IsNullOrEmpty(IconId))
            {
                MonsterLevel = "Lv." + Level.ToString();
                if (Level > 0)
                {
                    IsMaxLevel = false;
                }
                else
                {
                    IsMaxLevel = true;
                }
            }
            else
            {
                IsMaxLevel = false;
                MonsterLevel = string.Empty;
            }
            // Slot 1 without an icon is filled from the local user: the first monster of the
            // current team, the nickname and the head plus tail title. Id stays null, and
            // MonsterLevel keeps the value set above.
            if (slot == 1 && string.IsNullOrEmpty(IconId))
            {
                AppData.UserMonster firstMonster = SF.Get<TeamService>().GetCurrentTeam().UserMonsterList[0];
                IconId = firstMonster.ThumbnailImageId;
                Name = MultiManager._Instance.Me.Nickname;
                Shougo = MultiManager._Instance.UserShougou.GetHeadTitle() + MultiManager._Instance.UserShougou.GetTailTitle();
                IsMaxLevel = firstMonster.IsMaxLevel;
                IsMaxOverLimit = firstMonster.IsMaxLimit;
                OverLimitText = firstMonster.OverLimitTimeExceptZero;
            }
            Position = slot;
            IsBlackIcon = isTempIcon;
        }

        public string Id { get; private set; }

        public string Name { get; private set; }

        public string Shougo { get; private set; }

        public string IconId { get; private set; }

		public int Position { get; private set; }
		/// <summary>
		/// Same emptiness test that UpdatePosition applies to Id.
		/// </summary>
		public bool IsEmpty { get { return string.IsNullOrEmpty(Id); } }

		public bool IsBlackIcon { get; set; }

        public bool IsMaxLevel { get; private set; }

        public string MonsterLevel { get; private set; }
        public AppData.UserMonster UserMonster { get; private set; }

        public bool IsTwoPpl { get; set; }
        public int GachiRank { get; set; }
        public int GachiStar { get; set; }

        public bool IsMaxOverLimit { get; set; }
        public string OverLimitText { get; set; }
        public bool IsNullMonster { get; set; }
        public bool IsBot { get; set; }
        public string ArenaClassIcon { get; set; }
        public string GuildId { get; set; }
        public string GuildMark { get; set; }
        public string GuildName { get; set; }

        /// <summary>
        /// Empty when there is no icon or the slot is a black icon. In two-player mode, position 2
        /// shows the 1P label and positions 3 and 4 show 2P. Any position other than 1 to 3 falls
        /// into the last branch.
        /// </summary>
        public string SlotIndex
        {
			get
			{
				if (IconId == null || IsBlackIcon) {
					return string.Empty;
				}

				if (Position == 1) {
					return string.Format(GameDefine.PLAYER_1_COLOR, "１Ｐ");
				} else if (Position == 2) {
                    if (!IsTwoPpl)
                    {
                        return string.Format(GameDefine.PLAYER_2_COLOR, "２Ｐ");
                    }
                    else
                    {
                        return string.Format(GameDefine.PLAYER_1_COLOR, "１Ｐ");
                    }
                    
				} else if (Position == 3) {
                    if (!IsTwoPpl)
                    {
                        return string.Format(GameDefine.PLAYER_3_COLOR, "３Ｐ");
                    }
                    else
                    {
                        return string.Format(GameDefine.PLAYER_2_COLOR, "２Ｐ");
                    }
				} else {
                    if (!IsTwoPpl)
                    {
                        return string.Format(GameDefine.PLAYER_4_COLOR, "４Ｐ");
                    }
                    else
                    {
                        return string.Format(GameDefine.PLAYER_2_COLOR, "２Ｐ");
                    }
				}
            }
        }
    }
}
