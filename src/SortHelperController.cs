/*
 * Binds one helper friend to a list entry and runs a label that switches between the monster's
 * level and the stat the list is sorted by. Setting CurFriendInfo, directly or through
 * DataInstance, runs CheckSortType. CheckSortType fills SortText and the max-level, guild and
 * blink flags from the friend's monster and from the shared mainController, and caches the three
 * CanvasGroups. CheckBlink, called from outside, fades the level label and the good-job/last-play
 * objects out with LeanTween. The completion handlers then rewrite the text from mainController's
 * current flags and fade back in. CheckSortType must have run with a non-null friend before
 * CheckBlink, because the fade callbacks use the cached CanvasGroups.
 */
using Foundation.Databinding;
using UnityEngine;

public class SortHelperController : ModuleContext, IBinding
{
    public SceneHelperSelectionViewModel mainController;
    public GameObject Level;
    public GameObject GoodJob;
    public GameObject LastPlay;
    public MonsterOverLimitController monsterLimitController;

    [SerializeField]
    private AppData.UserInfoCommon _curFriendInfo;

    /// <summary>
    /// Entry point for the binding system. The setter casts to AppData.UserInfoCommon, so a value
    /// of any other type throws InvalidCastException. A null passes the cast, and CheckSortType
    /// then does nothing.
    /// </summary>
    public object DataInstance
    {
        get { return _curFriendInfo; }
        set { CurFriendInfo = (AppData.UserInfoCommon)value; }
    }
    public AppData.UserInfoCommon CurFriendInfo
    {
        get
        {
            return _curFriendInfo;
        }
        // Notifies first and then recomputes every derived value. Assigning the same friend again
        // still reruns CheckSortType.
        set
        {
            _curFriendInfo = value;
            NotifyProperty("CurFriendInfo", value);
            CheckSortType();
        }
    }

    [SerializeField]
    private bool _isBlink = false;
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

    [SerializeField]
    private string _sortText = string.Empty;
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

    [SerializeField]
    private string _guildInfo = string.Empty;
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

    [SerializeField]
    private string _sortRarity = string.Empty;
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

    [SerializeField]
    private bool _isBlinkGoodJob = false;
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

    [SerializeField]
    private bool _isShowMax = false;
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

    [SerializeField]
    private bool _isShowGuildObj = false;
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

    [SerializeField]
    private bool _isShowSameGuild = false;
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

    /// <summary>
    /// Filled only by CheckSortType and used by every fade callback.
    /// </summary>
    private CanvasGroup level;
    private CanvasGroup goodjob;
    private CanvasGroup lastplay;

    /// <summary>
    /// Length in seconds of each half of a switch. A full switch is one fade out plus one fade in,
    /// so 1 second in total.
    /// </summary>
    private float TweenTime = 0.5f;

    /// <summary>
    /// Derives all display state for the current friend; with a null friend nothing changes. Reads
    /// mainController, so that field must be assigned first.
    /// </summary>
    public void CheckSortType()
    {
        if (CurFriendInfo != null)
        {
            // Default level text. Level 35 of MaxLevel 50 gives "Lv.35" with IsShowMax false. At
            // 50 of 50 the text is empty and the max marker is shown instead.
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

            // Both guild flags are reset before the check, so a friend without a guild id does not
            // keep flags left from the previous friend.
            IsShowGuildObj = false;
            IsShowSameGuild = false;
            if (!string.IsNullOrEmpty(CurFriendInfo.GuildId))
            {
                IsShowGuildObj = true;
                GuildInfo = CurFriendInfo.GuildName;

                // Same-guild marker: compares the friend's guild id with the id held by
                // mainController.
                if (CurFriendInfo.GuildId == mainController.myGuildId)
                {
                    IsShowSameGuild = true;
                }
                else
                {
                    IsShowSameGuild = false;
                }
            }

            // Looked up on every call, so Level, GoodJob and LastPlay each need a CanvasGroup
            // component.
            level = Level.GetComponent<CanvasGroup>();
            goodjob = GoodJob.GetComponent<CanvasGroup>();
            lastplay = LastPlay.GetComponent<CanvasGroup>();
            // Starts the level label fully visible whatever alpha a previous fade left it at.
            level.alpha = 1f;

            // Blink flags are copied from mainController. IsBlink may be forced true further down
            // for stat sorts.
            IsBlink = mainController.isBlink;
            IsBlinkGoodJob = mainController.IsBlinkGoodJob;
            if (monsterLimitController != null)
            {
                monsterLimitController.InitContentOverLimit(CurFriendInfo.FriendMonster, true);
            }

            // Without good-job blinking, GoodJob is shown and LastPlay hidden, with no tween.
            if (!IsBlinkGoodJob)
            {
                goodjob.alpha = 1f;
                lastplay.alpha = 0f;
            }

            // For these four sort types the method returns early. The level text set above stays,
            // and IsBlink keeps mainController's value.
            if (mainController.SortType == UserFriendService.FriendSortEnum.ATTRIBUTE.ToString() ||
                mainController.SortType == UserFriendService.FriendSortEnum.RANK.ToString() ||
                mainController.SortType == UserFriendService.FriendSortEnum.LEAGUE_RANK.ToString() ||
                mainController.SortType == UserFriendService.FriendSortEnum.FAVOURITE.ToString())
            {
                return;
            }

            // When the level is not shown, the value of the current sort stat is shown. For
            // example, sort HP with HP 1234 gives SortText "1234" and IsBlink true. A sort type
            // not listed here keeps the level text, but IsShowMax is still false.
            if (!mainController.isShowLevel)
            {
                IsShowMax = false;
                if (mainController.SortType == UserFriendService.FriendSortEnum.HP.ToString())
                {
                    IsBlink = true;
                    SortText = CurFriendInfo.FriendMonster.HP.ToString();
                }
                else if (mainController.SortType == UserFriendService.FriendSortEnum.ATK.ToString())
                {
                    IsBlink = true;
                    SortText = CurFriendInfo.FriendMonster.ATK.ToString();
                }
                else if (mainController.SortType == UserFriendService.FriendSortEnum.DEF.ToString())
                {
                    IsBlink = true;
                    SortText = CurFriendInfo.FriendMonster.DEF.ToString();
                }
                else if (mainController.SortType == UserFriendService.FriendSortEnum.SPEED.ToString())
                {
                    IsBlink = true;
                    SortText = CurFriendInfo.FriendMonster.SPEED.ToString();
                }                
                else if (mainController.SortType == UserFriendService.FriendSortEnum.RARITY.ToString())
                {
                    IsBlink = true;
                    // The rarity value is prefixed with an inline sprite tag.
                    SortText = "<sprite=12>" + CurFriendInfo.FriendMonster.Rarity;
                    
                }
            }
            else
            {
                // With isShowLevel set, the same level/max rule as at the top applies.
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

    /// <summary>
    /// Both switches can run at once; each starts its own tween on this gameObject.
    /// </summary>
    public void CheckBlink()
    {
        if (IsBlink)
        {
            SwitchLabel();
        }
        if (IsBlinkGoodJob)
        {
            SwitchObject();
        }
    }

    /// <summary>
    /// Fades out the currently visible object. When isShowGoodJob is false, GoodJob fades out and
    /// OnFadeOff fades LastPlay in; when it is true, the roles swap.
    /// </summary>
    public void SwitchObject()
    {
        if (!mainController.isShowGoodJob)
        {
            LeanTween.value(gameObject, 1f, 0f, TweenTime).setOnUpdate((float _val) =>
            {
              OnValueGoodJobChangeOff(_val);
            }).setOnComplete(OnFadeOff);
        }
        else
        {
            LeanTween.value(gameObject, 1f, 0f, TweenTime).setOnUpdate((float _val) =>
            {
                OnValueLastPlayChangeOff(_val);
            }).setOnComplete(OnFadeOff);
        }
    }

    void OnValueGoodJobChangeOff(float value)
    {
        goodjob.alpha = value;
    }

    void OnValueLastPlayChangeOff(float value)
    {
        lastplay.alpha = value;
    }

    /// <summary>
    /// Reads isShowGoodJob again at completion. If the flag changed during the fade, the fade-in
    /// targets the object that was faded out. If the friend was cleared meanwhile, neither object
    /// fades back in.
    /// </summary>
    public void OnFadeOff()
    {
        if (CurFriendInfo != null)
        {
            if (!mainController.isShowGoodJob)
            {
                LeanTween.value(gameObject, 0f, 1f, TweenTime).setOnUpdate((float _val) =>
                {
                  OnValueLastPlayChangeOff(_val);
                });
            }
            else
            {
                LeanTween.value(gameObject, 0f, 1f, TweenTime).setOnUpdate((float _val) =>
                {
                    OnValueGoodJobChangeOff(_val);
                });
            }
        }
    }

    /// <summary>
    /// Fades the level label out. OnFadeFinish swaps the text while the label is invisible and then
    /// fades it in.
    /// </summary>
    public void SwitchLabel()
    {
        LeanTween.value(gameObject, 1f, 0f, TweenTime).setOnUpdate((float _val) =>
        {
            OnValueLevelChangeOff(_val);
        }).setOnComplete(OnFadeFinish);        
    }

    void OnValueLevelChangeOff(float value)
    {
        level.alpha = value;
    }

    /// <summary>
    /// Unlike CheckSortType, this sets no IsBlink and has no early return. For ATTRIBUTE, RANK,
    /// LEAGUE_RANK or FAVOURITE with isShowLevel false, no branch matches, so SortText keeps its
    /// current value while IsShowMax becomes false.
    /// </summary>
    public void OnFadeFinish()
    {
        // With the friend cleared, no fade-in starts and the label stays at alpha 0.
        if (CurFriendInfo != null)
        {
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
            LeanTween.value(gameObject, 0f, 1f, TweenTime).setOnUpdate((float _val) =>
            {
              OnValueLevelChangeOff(_val);
            });
        }
    }
}
