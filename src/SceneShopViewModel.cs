/*
 * Runs the shop menu screen and its links to the sub-shops. Before the screen shows, it copies the
 * main menu's "new" and "sale" badge flags onto badge objects and starts a 30-second timer that
 * refreshes the special shop's remaining-time text. When the screen hides, it stops that timer. If
 * the next scene is not one of the shop's own sub-screens, it also asks the main menu to save the
 * seen state for each sub-shop the user entered while that sub-shop's new badge was showing.
 * PassParams recomputes which sub-shops are locked by unfinished missions and publishes those lock
 * flags through property notifications; click handlers either open a sub-screen or explain the
 * lock in a dialog.
 */
using System;
using Foundation;
using Foundation.Databinding;
using UnityEngine;
using AppData;
using UnityEngine.UI;
using TMPro;

[BasicView]
public partial class SceneShopViewModel : SceneContext
{
    /// <summary>
    /// Loaded in BeforeShow and read by OnRestoreStaminaClick, so the stamina button relies on
    /// BeforeShow having run first.
    /// </summary>
    AppData.UserInfo UsrInfo;
    public Text HeaderText;
    public GameObject BadgeNew;
    public GameObject BadgeNewExchangeTicket;
	public GameObject BadgeNewExchangeStamp;
    public GameObject BadgeNewSpecialShop;
    public GameObject BadgeNewArenaMedal;
    public GameObject BadgeNewRuneShop;
    public GameObject BadgeSale;
    public GameObject BadgeSaleSpecialShop;
	public GameObject BadgeNewHeroesChallengeMedal;
    public TextMeshProUGUI TimeTextPackageNewbie;
    public GameObject BadgeNewMedalExchange;
    /// <summary>
    /// Each isIn flag is set only when the user opens that sub-shop while its new badge is showing.
    /// It stays set across moves between shop sub-screens and is cleared in AfterHide, together
    /// with the matching save call, once the user leaves the shop group.
    /// </summary>
    bool isInDiamondShop;
    bool isInExchangeTicket;
    bool isInExchangeStamp;
    bool isInSpecialShop;
    bool isInArenaMedal;
    bool isInRareMedal;
    bool isInRuneShop;
    bool isInHeroesChallengeMedal;
    /// <summary>
    /// Both services are resolved once, when the object is constructed, not on each use.
    /// </summary>
    UserInfoService userInfoService = SF.Get<UserInfoService>();
    MissionService missionService = SF.Get<MissionService>();
    /// <summary>
    /// Popup titles of missions 10 and 13, captured by CheckMissionForBlock for the block dialogs.
    /// They stay empty if that mission is missing or done, and are not cleared again on later
    /// checks.
    /// </summary>
    string missionName_10 = string.Empty;
    string missionName_13 = string.Empty;
    /// <summary>
    /// Filled only when CheckMissionForBlock locks the arena, rune and heroes challenge shops; used
    /// as the format argument of the new-user block message.
    /// </summary>
    string NameMonsterInit = string.Empty;

    /// <summary>
    /// The lock flags pair a serialized backing field with a setter that raises NotifyProperty
    /// under the property's name as a string, so a renamed property must keep that string in step
    /// for bindings to update.
    /// </summary>
    [SerializeField] bool _isBlockTicketExchange;
    public bool IsBlockTicketExchange
    {
        get
        {
            return this._isBlockTicketExchange;
        }

        set
        {
            this._isBlockTicketExchange = value;
            NotifyProperty("IsBlockTicketExchange", value);
        }
    }

    [SerializeField] bool _isBlockStamp;
    public bool IsBlockStamp
    {
        get
        {
            return this._isBlockStamp;
        }

        set
        {
            this._isBlockStamp = value;
            NotifyProperty("IsBlockStamp", value);
        }
    }

    [SerializeField] bool _isBlockArenaMedal;
    public bool IsBlockArenaMedal
    {
        get
        {
            return this._isBlockArenaMedal;
        }

        set
        {
            this._isBlockArenaMedal = value;
            NotifyProperty("IsBlockArenaMedal", value);
        }
    }

    [SerializeField] bool _isBlockHeroesChallengeMedal;
    public bool IsBlockHeroesChallengeMedal
    {
        get
        {
            return this._isBlockHeroesChallengeMedal;
        }

        set
        {
            this._isBlockHeroesChallengeMedal = value;
            NotifyProperty("IsBlockHeroesChallengeMedal", value);
        }
    }

    [SerializeField] bool _isBlockRuneShop;
    public bool IsBlockRuneShop
    {
        get
        {
            return this._isBlockRuneShop;
        }

        set
        {
            this._isBlockRuneShop = value;
            NotifyProperty("IsBlockRuneShop", value);
        }
    }

    /// <summary>
    /// The locks are rebuilt each time the scene receives parameters, after the base class has
    /// taken them.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        this.CheckMissionForBlock();
    }

    protected override FooterButtonType ActiveFooterButton
	{
		get{ return FooterButtonType.SHOP; }
	}

    public override void AfterHide()
    {
        base.AfterHide();

        // Stops the repeating end-time refresh started in BeforeShow, so the timer does not keep
        // writing to the hidden text.
        CancelInvoke("OnCheckEndTime");
        SceneManager.Instance.MainMenuViewModel.OnCheckShowTimeNewbie();

        // Going to any listed sub-screen keeps the visit flags, so seen state is saved only once
        // the user leaves the shop area. Example: the user opens ticket exchange while its badge
        // shows, so isInExchangeTicket becomes true. The hide on the way to SCENE_EXCHANGE_TICKET
        // skips this block. A later hide on the way to another scene calls SaveNewTicket once and
        // resets the flag.
        if (SceneManager.Instance.NextState != ContextEnum.SCENE_BUY_DIAMOND &&
            SceneManager.Instance.NextState != ContextEnum.SCENE_EXCHANGE_TICKET &&
            SceneManager.Instance.NextState != ContextEnum.SCENE_STAMP_EXCHANGE &&
            SceneManager.Instance.NextState != ContextEnum.SCENE_EXTEND_BOX &&
            SceneManager.Instance.NextState != ContextEnum.SCENE_ARENA_MEDAL_EXCHANGE &&
            SceneManager.Instance.NextState != ContextEnum.SCENE_SPECIAL_SHOP &&
            SceneManager.Instance.NextState != ContextEnum.SCENE_MEDAL_EXCHANGE &&
            SceneManager.Instance.NextState != ContextEnum.SCENE_RUNE_SHOP &&
            SceneManager.Instance.NextState != ContextEnum.SCENE_HEROES_CHALLENGE_MEDAL_EXCHANGE)
        {
            if (isInExchangeTicket)
            {
                isInExchangeTicket = false;
                SceneManager.Instance.MainMenuViewModel.SaveNewTicket();
            }

            if (isInDiamondShop)
            {
                isInDiamondShop = false;
                SceneManager.Instance.MainMenuViewModel.SaveNewShop();
            }

            if (isInExchangeStamp)
            {
                isInExchangeStamp = false;
                SceneManager.Instance.MainMenuViewModel.SaveNewStamp();
            }

            if (isInSpecialShop)
            {
                isInSpecialShop = false;
                SceneManager.Instance.MainMenuViewModel.SaveNewSpecialShop();
            }
            
            if (isInArenaMedal)
            {
                isInArenaMedal = false;
                SceneManager.Instance.MainMenuViewModel.SaveNewArenaMedal();
            }

            if (isInRareMedal) 
            {
                isInRareMedal = false;
                SceneManager.Instance.MainMenuViewModel.SaveNewRareMedal();
            }

            if (isInRuneShop)
            {
                isInRuneShop = false;
                SceneManager.Instance.MainMenuViewModel.SaveNewRuneShop();
            }

            if (isInHeroesChallengeMedal)
            {
                isInHeroesChallengeMedal = false;
                SceneManager.Instance.MainMenuViewModel.SaveNewHeroesChallengeMedal();
            }
        }
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        // The timer text's visibility below uses IsShowTimePackageNewbie, which this call
        // refreshes first.
        SceneManager.Instance.MainMenuViewModel.OnCheckShowTimeNewbie();
        // Called by method name with no initial delay, so the text is filled at once and then
        // every 30 seconds.
        InvokeRepeating("OnCheckEndTime", 0, 30);
        // The user record is reloaded on each show, so stamina checks see the current values.
        UsrInfo = FinderFactory.GetCRUDByModel<AppData.UserInfo>().FindOne();

        Battle.Utils.ActiveObject(TimeTextPackageNewbie.gameObject, SceneManager.Instance.MainMenuViewModel.IsShowTimePackageNewbie);
        Battle.Utils.ActiveObject(BadgeNew, SceneManager.Instance.MainMenuViewModel.IsShowBadgeNewInShop);
        // The new badge wins over the sale badge: sale appears only when the new badge is hidden,
        // so the two never show together.
        if(!SceneManager.Instance.MainMenuViewModel.IsShowBadgeNewInShop)
        {
            Battle.Utils.ActiveObject(BadgeSale, SceneManager.Instance.MainMenuViewModel.IsShowBadgeSaleInShop);
        }
        else
        {
            Battle.Utils.ActiveObject(BadgeSale, false);
        }
        Battle.Utils.ActiveObject(BadgeNewSpecialShop, SceneManager.Instance.MainMenuViewModel.IsShowBadgeNewInSpecialShop);
        // Same rule for the special shop's pair of badges.
        if (!SceneManager.Instance.MainMenuViewModel.IsShowBadgeNewInSpecialShop)
        {
            Battle.Utils.ActiveObject(BadgeSaleSpecialShop, SceneManager.Instance.MainMenuViewModel.IsShowBadgeSaleInSpecialShop);
        }
        else
        {
            Battle.Utils.ActiveObject(BadgeSaleSpecialShop, false);
        }       
        Battle.Utils.ActiveObject(BadgeNewExchangeTicket, SceneManager.Instance.MainMenuViewModel.IsShowBadgeNewInTicket);
        Battle.Utils.ActiveObject(BadgeNewExchangeStamp, SceneManager.Instance.MainMenuViewModel.IsShowBadgeNewInStamp);
        Battle.Utils.ActiveObject(BadgeNewArenaMedal, SceneManager.Instance.MainMenuViewModel.IsShowBadgeNewInArenaMedal);
        Battle.Utils.ActiveObject(BadgeNewMedalExchange, SceneManager.Instance.MainMenuViewModel.IsShowBadgeNewInRareMedal);
        Battle.Utils.ActiveObject(BadgeNewRuneShop, SceneManager.Instance.MainMenuViewModel.IsShowBadgeNewInRuneShop);
        Battle.Utils.ActiveObject(BadgeNewHeroesChallengeMedal, SceneManager.Instance.MainMenuViewModel.IsShowBadgeNewInHeroesChallengeMedal);
    }

    void CheckMissionForBlock()
    {
        // All five locks reset to unlocked first, so a lock from an earlier call cannot linger.
        // When the push-mission V2 flag is off, everything stays unlocked.
        this.IsBlockTicketExchange = false;
        this.IsBlockStamp = false;
        this.IsBlockArenaMedal = false;
        this.IsBlockHeroesChallengeMedal = false;
        this.IsBlockRuneShop = false;

        if (VersionControl.IsApplyPushMissionV2)
        {
            AppData.UserMission mission = this.missionService.GetUserMission(GameDefine.MISSION_VER2_13);
            // Ticket exchange stays locked while mission 13 exists and is not done; a missing
            // mission leaves it unlocked. Mission 10 works the same way for stamps.
            if (mission != null && mission.StatusType != MissionStatusTypeEnum.DONE)
            {
                this.missionName_13 = mission.MasterMission.PopupStartTitle;
                this.IsBlockTicketExchange = true;
            }
            mission = this.missionService.GetUserMission(GameDefine.MISSION_VER2_10);
            if (mission != null && mission.StatusType != MissionStatusTypeEnum.DONE)
            {
                this.missionName_10 = mission.MasterMission.PopupStartTitle;
                this.IsBlockStamp = true;
            }
            mission = this.missionService.GetUserMission(GameDefine.MISSION_VER2_18);
            // Arena medal, rune shop and heroes challenge unlock together only if mission 18
            // exists, is done, and the special area has not started its init. Any other case,
            // including a missing mission, locks all three and stores the event name for the
            // dialogs.
            if (mission != null && mission.StatusType == MissionStatusTypeEnum.DONE && !SF.Get<AreaService>().CheckStartInitSpecialArea())
            {
                this.IsBlockArenaMedal = false;
                this.IsBlockRuneShop = false;
                this.IsBlockHeroesChallengeMedal = false;
            }
            else
            {
                this.IsBlockHeroesChallengeMedal = true;
                this.IsBlockArenaMedal = true;
                this.IsBlockRuneShop = true;
                NameMonsterInit = CommonLogicManager.Instance.Event_Init_Name;
            }
        }
    }

    public void OnClickBlockArenaMedal()
    {
        // Under V2 the message names the event monster stored by CheckMissionForBlock; otherwise a
        // fixed message is shown.
        if(VersionControl.IsApplyPushMissionV2)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_ARENA_MEDAL_TITLE, string.Format(GameDefine.BLOCK_ARENA_MEDAL_MSG_NEW_USER, NameMonsterInit));
        }
        else
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_ARENA_MEDAL_TITLE, GameDefine.BLOCK_ARENA_MEDAL_MSG_OLD_USER);
        }
    }

    public void OnClickBlockHeroesChallengeMedal()
    {
        if (VersionControl.IsApplyPushMissionV2)
        {
            // Uses its own title but the same message texts as the arena medal lock.
            SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_HEROES_CHALLENGE_MEDAL_TITLE, string.Format(GameDefine.BLOCK_ARENA_MEDAL_MSG_NEW_USER, NameMonsterInit));
        }
        else
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_HEROES_CHALLENGE_MEDAL_TITLE, GameDefine.BLOCK_ARENA_MEDAL_MSG_OLD_USER);
        }
    }

    public void OnClickBlockRuneShop()
    {
        SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_RUNE_SHOP_TITLE, GameDefine.BLOCK_RUNE_SHOP_MSG);
    }

    public void OnClickBlockTicket()
    {
        // The dialog appears only under V2; with the flag off this click does nothing. The mission
        // record from FindById is passed along with the formatted message.
        if (VersionControl.IsApplyPushMissionV2)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, null, GameDefine.BLOCK_EXCHANGE_TICKET_TITLE_NEW_PUSH_MISSION, string.Format(GameDefine.BLOCK_EDIT_TEAM_MSG, this.missionName_13), SF.Get<MissionService>().FindById(GameDefine.MISSION_VER2_13));
        }
    }

    public void OnClickBlockStamp()
    {
        if (VersionControl.IsApplyPushMissionV2)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, null, GameDefine.BLOCK_STAMP_SHOP_TITLE_NEW_PUSH_MISSION, string.Format(GameDefine.BLOCK_EDIT_TEAM_MSG, this.missionName_10), SF.Get<MissionService>().FindById(GameDefine.MISSION_VER2_10));
        }
    }

    //Button events
    public void OnBuyDiamondClick()
    {
        // The state switch happens before the badge check; the visit is recorded only if the new
        // badge is showing.
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_BUY_DIAMOND);
        if (SceneManager.Instance.MainMenuViewModel.IsShowBadgeNewInShop)
            isInDiamondShop = true;

    }

    public void OnBackClick()
    {
        SceneManager.Instance.SwitchBackState();
    }

    public void OnButtonShopClick(string text)
    {
        // Only logs the given text; it does not navigate.
        Logger.LogMe(text);
    }

	public void OnRestoreStaminaClick()
	{		
		// Full stamina is rejected before any diamond check or purchase.
		if (UsrInfo.Stamina >= UsrInfo.StaminaMax)
		{
			SceneManager.Instance.ShowMessageDialog(GameDefine.STAMINA_IS_FULL_NOT_RECOVERY_TITLE, GameDefine.STAMINA_IS_FULL_NOT_RECOVERY);
			return;
		}

		// Only a positive diamond balance is required here. A balance too small for the cost is
		// reported through UpdateStaminaBL's result in OnRestoreStaminaConfirm.
		if (OnCheckDiamond())
		{
			SceneManager.Instance.ShowConfirmNewDialog(GameDefine.STAMINA_RECOVERY, GameDefine.CONFIRM_BUY_STAMINA_TITLE, GameDefine.CONFIRM_BUY_STAMINA_MESSAGE, OnRestoreStaminaConfirm);
		}
		else
		{
			SceneManager.Instance.ShowMessageDialog(string.Empty, GameDefine.NOT_ENOUGH_DIAMOND_MESSAGE, OnGoToDiamondShop);
		}
	}

	/// <summary>
	/// Callback of the confirm dialog; its arguments are ignored. It submits the restore and
	/// reports the result.
	/// </summary>
	public void OnRestoreStaminaConfirm(params object[] args)
	{
		UpdateStaminaBL bl = new UpdateStaminaBL();
		// The result is cast with as, so any other result type gives null here.
		UpdateStaminaBL.UpdateStaminaResult bResult = bl.Submit(true) as UpdateStaminaBL.UpdateStaminaResult;

		if (bResult.result == BusinessResult.SUCCESS)
		{
            // Local data is synced only after a successful restore.
            UserDataSyncService.SyncForLogic(DataLogicType.RESTORE_STAMINA);
            SceneManager.Instance.ShowMessageDialog(GameDefine.STAMINA_RECOVERY_SUCCESS, string.Empty);
		}
		else if (bResult.result == BusinessResult.FAIL)
		{
			// Known failure codes get specific dialogs; the not-enough-diamond case offers a route
			// to the diamond shop.
			if (bResult.errorCode == BusinessResult.ERROR_CODE_NOT_ENOUGH_DIAMOND)
			{
				SceneManager.Instance.ShowMessageDialog(string.Empty, GameDefine.NOT_ENOUGH_DIAMOND_MESSAGE, OnGoToDiamondShop);
			}
			else if (bResult.errorCode == BusinessResult.ERROR_CODE_STAMINA_IS_FULL)
			{
				SceneManager.Instance.ShowMessageDialog(GameDefine.STAMINA_IS_FULL_NOT_RECOVERY_TITLE, GameDefine.STAMINA_IS_FULL_NOT_RECOVERY);
			}
			else
			{
				// Any other failure shows the business layer's own error text.
				SceneManager.Instance.ShowMessageDialog("Error", bResult.errorMessage);
			}
		}
	}

	bool OnCheckDiamond()
	{
		// True for any balance above zero, e.g. 1 diamond passes and 0 fails.
		return userInfoService.Diamond() > 0;
	}
	
	/// <summary>
	/// Wraps OnBuyDiamondClick in the params signature that dialog callbacks use.
	/// </summary>
	public void OnGoToDiamondShop(params object[] args)
	{
        OnBuyDiamondClick();
	}

    public void OnClickMedalExchange()
    {
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MEDAL_EXCHANGE);
        if (SceneManager.Instance.MainMenuViewModel.IsShowBadgeNewInRareMedal)
            isInRareMedal = true;
    }

    public void OnClickTicketExchange()
    {
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_EXCHANGE_TICKET);
        if (SceneManager.Instance.MainMenuViewModel.IsShowBadgeNewInTicket)
            isInExchangeTicket = true;
    }

    public void OnClickStampExchange()
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_STAMP_EXCHANGE);
        if (SceneManager.Instance.MainMenuViewModel.IsShowBadgeNewInStamp)
            isInExchangeStamp = true;
    }

    public void OnClickSpecialShop()
    {
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_SPECIAL_SHOP);
        if (SceneManager.Instance.MainMenuViewModel.IsShowBadgeNewInSpecialShop)
            isInSpecialShop = true;
    }

    public void OnClickExchangeArenaMedal()
    {
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_ARENA_MEDAL_EXCHANGE);
        if (SceneManager.Instance.MainMenuViewModel.IsShowBadgeNewInArenaMedal)
            isInArenaMedal = true;
    }

    public void OnClickExchangeHeroesChallengeMedal()
    {
		SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_HEROES_CHALLENGE_MEDAL_EXCHANGE);
		if (SceneManager.Instance.MainMenuViewModel.IsShowBadgeNewInHeroesChallengeMedal)
			isInHeroesChallengeMedal = true;
	}

    public void OnClickRuneShop()
    {
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_RUNE_SHOP);
        if (SceneManager.Instance.MainMenuViewModel.IsShowBadgeNewInRuneShop)
            isInRuneShop = true;
    }

    public void OnClickExtendBox()
    {
        // No badge flag is tracked for the extend box, although AfterHide lists its scene as part
        // of the shop group.
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_EXTEND_BOX);
    }

    void OnCheckEndTime()
    {
        // Does nothing when no special shop is current, leaving the last text in place.
        if (SceneManager.Instance.MainMenuViewModel.CurSpecialShop != null)
        {
            long endTime = TimeHelper.RemainFullMinutesRental(SceneManager.Instance.MainMenuViewModel.CurSpecialShop.GetEndDate);
            // At zero remaining minutes the timer stops and the display is forced to 1 minute
            // rather than 0.
            if (endTime == 0)
            {
                CancelInvoke("OnCheckEndTime");
                endTime = 1;
            }

            // Above 60 minutes the text shows whole hours by integer division, e.g. 150 minutes
            // gives 2 hours. Exactly 60 still shows as 60 minutes.
            if (endTime > 60)
            {
                TimeTextPackageNewbie.text = string.Format(GameDefine.SCPECIAL_END_TIME, endTime / 60, GameDefine.STAMP_HOUR);
            }
            else
            {
                TimeTextPackageNewbie.text = string.Format(GameDefine.SCPECIAL_END_TIME, endTime, GameDefine.STAMP_MINUTES);
            }
        }

    }
}

/// <summary>
/// Pairs a shop item type with a display name taken from the enum's ToString, e.g. BUY_DIAMOND
/// gives "BUY_DIAMOND".
/// </summary>
public class ShopListItem
{
    public ShopListItem(ShopItemType itemType)
    {
        Name = itemType.ToString();
        ItemType = itemType;
    }

    public String Name;

    /// <summary>
    /// The NONE default is always replaced by the constructor's argument.
    /// </summary>
    public ShopItemType ItemType = ShopItemType.NONE;

    /// <summary>
    /// Explicit int values, with NONE as 0 for an unset item.
    /// </summary>
    public enum ShopItemType : int
    {
		NONE = 0,
        BUY_DIAMOND = 1,
        RESTORE_STAMINA = 2,
        EXTEND_MONSTER_BOX = 3,
    }
}
