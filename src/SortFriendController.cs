/*
 * Binds one row of the friend list. The IBinding setter casts the incoming object to UserFriend,
 * and the CurFriendInfo setter reruns CheckSortType, which fills the guild info, monster
 * over-limit content and SortText label. The label depends on SortType in the parent
 * FriendListController. For the HP, ATK, DEF, SPEED and RARITY sorts the label shows that stat and
 * blinks; otherwise it shows the level, or an empty label with the max flag. OnFadeFinish chooses
 * between stat and level using the parent's isShowLevel, and RefreshData reloads the friend by id
 * through the same setter.
 */
using System;
using UnityEngine;

public class SortFriendController : ModuleContext, IBinding
{
	#region Field
	/// <summary>
	/// The parent list. It supplies myGuildId, the blink flags, SortType and isShowLevel.
	/// </summary>
	public FriendListController mainController;
	UserFriendService userFriendService = SF.Get<UserFriendService>();
    public MonsterOverLimitController monsterLimitController;
    [SerializeField]
    private AppData.UserFriend _curFriendInfo;
	[SerializeField]
	bool _isBlink;
    [SerializeField]
    bool _isBlinkGoodJob;
    [SerializeField]
    bool _isShowMax;
    [SerializeField]
    bool _isShowGuildObj;
    [SerializeField]
    bool _isShowSameGuild;
    #endregion

    #region Datafield
    [SerializeField]
	String _sortText = string.Empty;
	[SerializeField]
	string _sortRarity = string.Empty;
    [SerializeField]
    string _guildInfo = string.Empty;
    #endregion

    #region Datafield
    public object DataInstance
    {
        get
        {
            return _curFriendInfo;
        }

        set
        {
            // A value of another type throws on the cast. A null passes, and CheckSortType then
            // leaves the row unchanged.
            CurFriendInfo = (AppData.UserFriend)value;
        }
    }

    public AppData.UserFriend CurFriendInfo
	{
		get
		{
			return _curFriendInfo;
		}
		set
		{
			_curFriendInfo = value;
			NotifyProperty("CurFriendInfo", value);
			// Any change of friend recomputes the labels at once.
			CheckSortType();
		}
	}

	public bool IsBlink
	{
		get
		{
			return _isBlink;
		}
		set
		{
			_isBlink = value;
			NotifyProperty("IsBlink", value);
		}
	}

	public string SortText
	{
		get
		{
			return _sortText;
		}
		set
		{
			_sortText = value;
			NotifyProperty("SortText", value);
		}
	}

	public string SortRarity
	{
		get
		{
			return _sortRarity;
		}
		set
		{
			_sortRarity = value;
			NotifyProperty("SortRarity", value);
		}
	}

    public bool IsBlinkGoodJob
    {
        get
        {
            return _isBlinkGoodJob;
        }
        set
        {
            _isBlinkGoodJob = value;
            NotifyProperty("IsBlinkGoodJob", value);
        }
    }
   
    public bool IsShowMax
    {
        get
        {
            return _isShowMax;
        }
        set
        {
            _isShowMax = value;
            NotifyProperty("IsShowMax", value);
        }
    }

    public string GuildInfo
    {
        get
        {
            return _guildInfo;
        }
        set
        {
            _guildInfo = value;
            NotifyProperty("GuildInfo", value);
        }
    }

    public bool IsShowGuildObj
    {
        get
        {
            return _isShowGuildObj;
        }
        set
        {
            _isShowGuildObj = value;
            NotifyProperty("IsShowGuildObj", value);
        }
    }

    public bool IsShowSameGuild
    {
        get
        {
            return _isShowSameGuild;
        }
        set
        {
            _isShowSameGuild = value;
            NotifyProperty("IsShowSameGuild", value);
        }
    }
    #endregion
    /// <summary>
    /// A friend whose common info is not fetched yet (null UserCommon, so no FriendMonster) is
    /// left as it is.
    /// </summary>
    public void CheckSortType()
    {
        if (CurFriendInfo != null && CurFriendInfo.UserCommon != null)
        {
            // The guild flags are cleared first, so a reused row whose new friend has no guild
            // hides the guild section.
            IsShowGuildObj = false;
            IsShowSameGuild = false;
            
            if (!string.IsNullOrEmpty(CurFriendInfo.UserCommon.GuildId)){
                IsShowGuildObj = true;
                GuildInfo = CurFriendInfo.UserCommon.GuildName;
                // The same-guild check uses the parent's guild id, so mainController must be
                // assigned.
                IsShowSameGuild = (CurFriendInfo.UserCommon.GuildId == mainController.myGuildId);
            }
            
            InitMonsterOverLimit();

            // FriendMonster is read without a null check, so a friend that has UserCommon must
            // also carry a monster.
            if (CurFriendInfo.FriendMonster.Level != CurFriendInfo.FriendMonster.MaxLevel)
            {
                SortText = "Lv." + CurFriendInfo.FriendMonster.Level;
                IsShowMax = false;
            }
            else
            {
                SortText = string.Empty;
                IsShowMax = true;
            }

            // Blink flags start from the parent's values. Any stat sort below forces IsBlink on.
            IsBlink = mainController.isBlink;
            IsBlinkGoodJob = mainController.IsBlinkGoodJob;
            
            // IsShowMax is cleared before the sort choice, and only the default branch can set it
            // again.
            IsShowMax = false;
            // SortType is compared as a string against the enum names. ATK with ATK 1234 gives the
            // label "1234".
            if (mainController.SortType == UserFriendService.FriendSortEnum.HP.ToString()) {
                IsBlink = true;
                SortText = CurFriendInfo.FriendMonster.HP.ToString();
            } else if (mainController.SortType == UserFriendService.FriendSortEnum.ATK.ToString()) {
                IsBlink = true;
                SortText = CurFriendInfo.FriendMonster.ATK.ToString();
            } else if (mainController.SortType == UserFriendService.FriendSortEnum.DEF.ToString()) {
                IsBlink = true;
                SortText = CurFriendInfo.FriendMonster.DEF.ToString();
            } else if (mainController.SortType == UserFriendService.FriendSortEnum.SPEED.ToString()) {
                IsBlink = true;
                SortText = CurFriendInfo.FriendMonster.SPEED.ToString();
            } else if (mainController.SortType == UserFriendService.FriendSortEnum.RARITY.ToString()) {
                IsBlink = true;
                // Rarity is shown after an inline sprite tag in the label's rich text.
                SortText = "<sprite=12>" + CurFriendInfo.FriendMonster.Rarity;
            } else {
                // In the default branch, a level-40 monster with max level 60 shows "Lv.40". At
                // level 60 of 60 the label is empty and IsShowMax is set.
                if (CurFriendInfo.FriendMonster.Level != CurFriendInfo.FriendMonster.MaxLevel) {
                    SortText = "Lv." + CurFriendInfo.FriendMonster.Level;
                    IsShowMax = false;
                } else {
                    SortText = string.Empty;
                    IsShowMax = true;
                }
            }
		}
	}
    
    /// <summary>
    /// Both calls can run on the same pass, when both blink flags are on.
    /// </summary>
    public void CheckBlink()
    {
        if(IsBlink)
        {
            SwitchLabel();
        }
        if(IsBlinkGoodJob)
        {
            SwitchObject();
        }
    }

    public void SwitchObject()
    {
    }

    public void OnFadeOff()
    {
        if(CurFriendInfo != null)
        {
        }
    }

	public void SwitchLabel()
	{
	} 
	public void OnFadeFinish()
	{
		if (CurFriendInfo != null) {
            // With isShowLevel false, the label shows the stat for the current sort. With no
            // matching sort, SortText is left as it was but IsShowMax is still cleared.
            if (!mainController.isShowLevel)
            {
                IsShowMax = false;
                if (mainController.SortType == UserFriendService.FriendSortEnum.HP.ToString())
                {
                    SortText = CurFriendInfo.FriendMonster.HP.ToString();
                }
                else if (mainController.SortType == UserFriendService.FriendSortEnum.ATK.ToString())
                {
                    SortText = CurFriendInfo.FriendMonster.ATK.ToString();
                }
                else if (mainController.SortType == UserFriendService.FriendSortEnum.DEF.ToString())
                {
                    SortText = CurFriendInfo.FriendMonster.DEF.ToString();
                }
                else if (mainController.SortType == UserFriendService.FriendSortEnum.SPEED.ToString())
                {
                    SortText = CurFriendInfo.FriendMonster.SPEED.ToString();
                }
                else if (mainController.SortType == UserFriendService.FriendSortEnum.RARITY.ToString())
                {
                    SortText = "<sprite=12>" + CurFriendInfo.FriendMonster.Rarity;
                }
            }
            else
            {
                if (CurFriendInfo.FriendMonster.Level != CurFriendInfo.FriendMonster.MaxLevel)
                {
                    SortText = "Lv." + CurFriendInfo.FriendMonster.Level;
                    IsShowMax = false;
                }
                else
                {
                    SortText = string.Empty;
                    IsShowMax = true;
                }
            }
		}
	}

	public void RefreshData()
	{
		if (CurFriendInfo != null) {
			// If FindById returns null, the setter stores null and CheckSortType skips the row.
			CurFriendInfo = userFriendService.FindById(CurFriendInfo.Id);
		}
	}
    public void InitMonsterOverLimit()
    {
        if (monsterLimitController != null)
        {
            // Relies on CurFriendInfo being non-null. CheckSortType only calls it after checking
            // that.
            monsterLimitController.InitContentOverLimit(CurFriendInfo.FriendMonster, true, false);
        }
    }
}
