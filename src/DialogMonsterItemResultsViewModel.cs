/*
 * Backs a confirmation dialog for putting a new monster item into one of a user monster's two item
 * slots. It shows what each slot holds now, the balance before and after the exchange in whatever
 * currency the item is priced in, and which slot will be replaced. PassParams fills every bound
 * property from its arguments, picks a default target slot and sets the layout for one or two
 * slots. Setting IsChangeRuneSlot1 re-runs checkInvalidSlot, so a new item whose category matches
 * the item left in the other slot blocks OnClickYes. BeforeShow and AfterHide start and stop a
 * looping alpha tween that drives AlPhaValue.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Foundation.Databinding.View;

public class DialogMonsterItemResultsViewModel : DialogContext
{
	public RectTransform contentSize;
	/// <summary>
	/// item1 and item3 get their x position set by PassParams, -155 with a locked second slot and
	/// -95 otherwise, and keep their y.
	/// </summary>
	public RectTransform item1, item3, tip2, arrow2;
	/// <summary>
	/// _isChangeRuneSlot1 and both UI flags start true, so before PassParams runs the dialog
	/// targets slot 1 with both UI flags on.
	/// </summary>
	private bool _isChangeRuneSlot1 = true, _isunLockSecondRune, _isChangeRuneSlotUI1 = true, _isChangeRuneSlotUI2 = true;

    /// <summary>
    /// Current tween value between 0 and 1, written by UpdateValue on every update of the tweens
    /// started in AlphaExpire.
    /// </summary>
    private float _alPhaValue;
    public DialogMonsterItemResultsViewModel()
    {
    }
    private AppData.UserMonster _userMonster;
    /// <summary>
    /// Each bound property setter stores the value and then raises NotifyProperty under the
    /// property's own name for the data binding; the ones below differ only where noted.
    /// </summary>
    public AppData.UserMonster UserMonster
    {
        get
        {
            return _userMonster;
        }
        set
        {
            this._userMonster = value;
            this.NotifyProperty("UserMonster", value);
        }
    }

    private AppData.MasterMonsterItem _monsterItemOld;
    public AppData.MasterMonsterItem MonsterItemOld
    {
        get
        {
            return _monsterItemOld;
        }
        set
        {
            this._monsterItemOld = value;
            this.NotifyProperty("MonsterItemOld", value);
        }
    }

	private AppData.MasterMonsterItem _monsterItemNew;
	public AppData.MasterMonsterItem MonsterItemNew
    {
        get
        {
			return _monsterItemNew;
        }
        set
        {
			this._monsterItemNew = value;
            this.NotifyProperty("MonsterItemNew", value);
        }
    }

	private string _evraRioPointchange;
	/// <summary>
	/// Balance after the exchange. In the two-argument form it is a bare number that OnClickYes
	/// hands back and the caller parses, e.g. 1000 points and a price of 300 give "700".
	/// </summary>
	public string EvraRioPointchange
	{
		get
		{
			return _evraRioPointchange;
		}
		set
		{
			this._evraRioPointchange = value;
			this.NotifyProperty("EvraRioPointchange", value);
		}
	}

	private string _evraRioPoint;
	/// <summary>
	/// Formatted text of the current balance in the currency the exchange is priced in.
	/// </summary>
	public string EvraRioPoint
	{
		get
		{
			return _evraRioPoint;
		}
		set
		{
			this._evraRioPoint = value;
			this.NotifyProperty("EvraRioPoint", value);
		}
	}

    private bool _isExchangeArenaMedal;
    /// <summary>
    /// True only when PassParams got three arguments and the third parses as true; it makes
    /// OnClickYes send empty strings instead of the balance and ids.
    /// </summary>
    public bool IsExchangeArenaMedal
    {
        get
        {
            return _isExchangeArenaMedal;
        }
        set
        {
            this._isExchangeArenaMedal = value;
			this.NotifyProperty("IsExchangeArenaMedal", value);
        }
    }

	/// <summary>
	/// Exchange entry from the three-argument form; it stays null in the two-argument form.
	/// </summary>
	AppData.MasterItemExchange itemExchange;

	private string _oldItemIcon;
	public string OldItemIcon
	{
		get
		{
			return this._oldItemIcon;
		}
		set
		{
			this._oldItemIcon = value;
			this.NotifyProperty("OldItemIcon", this._oldItemIcon);
		}
	}

	private string _oldItemName;
	public string OldItemName
	{
		get
		{
			return this._oldItemName;
		}
		set
		{
			this._oldItemName = value;
			this.NotifyProperty("OldItemName", this._oldItemName);
		}
	}

	private string _oldItemDescription;
	public string OldItemDescription
	{
		get
		{
			return this._oldItemDescription;
		}
		set
		{
			this._oldItemDescription = value;
			this.NotifyProperty("OldItemDescription", this._oldItemDescription);
		}
	}

	private string _oldItemCateLogy;
	public string OldItemCateLogy
	{
		get
		{
			return this._oldItemCateLogy;
		}
		set
		{
			this._oldItemCateLogy = value;
			this.NotifyProperty("OldItemCateLogy", this._oldItemCateLogy);
		}
	}

    private bool _isShowCataloy;
    /// <summary>
    /// Set true when slot 1 holds an item, but PassParams turns it off again when the second slot
    /// is locked.
    /// </summary>
    public bool IsShowCataloy
    {
        get
        {
            return _isShowCataloy;
        }
        set
        {
            this._isShowCataloy = value;
            this.NotifyProperty("IsShowCataloy", value);
        }
    }

    #region 2nd
    /// <summary>
    /// Second-slot copies of the slot 1 properties above, filled from
    /// UserMonster.MasterMonsterItem2.
    /// </summary>
    private AppData.MasterMonsterItem _monsterItemOld2;
    public AppData.MasterMonsterItem MonsterItemOld2
    {
        get
        {
            return _monsterItemOld2;
        }
        set
        {
            this._monsterItemOld2 = value;
            this.NotifyProperty("MonsterItemOld2", value);
        }
    }

    private string _oldItemIcon2;
    public string OldItemIcon2
    {
        get
        {
            return this._oldItemIcon2;
        }
        set
        {
            this._oldItemIcon2 = value;
            this.NotifyProperty("OldItemIcon2", this._oldItemIcon2);
        }
    }

    private string _oldItemName2;
    public string OldItemName2
    {
        get
        {
            return this._oldItemName2;
        }
        set
        {
            this._oldItemName2 = value;
            this.NotifyProperty("OldItemName2", this._oldItemName2);
        }
    }

    private string _oldItemDescription2;
    public string OldItemDescription2
    {
        get
        {
            return this._oldItemDescription2;
        }
        set
        {
            this._oldItemDescription2 = value;
            this.NotifyProperty("OldItemDescription2", this._oldItemDescription2);
        }
    }

    private string _oldItemCateLogy2;
    public string OldItemCateLogy2
    {
        get
        {
            return this._oldItemCateLogy2;
        }
        set
        {
            this._oldItemCateLogy2 = value;
            this.NotifyProperty("OldItemCateLogy2", this._oldItemCateLogy2);
        }
    }

    private bool _isShowCataloy2;
    public bool IsShowCataloy2
    {
        get
        {
            return _isShowCataloy2;
        }
        set
        {
            this._isShowCataloy2 = value;
            this.NotifyProperty("IsShowCataloy2", value);
        }
    }

    /// <summary>
    /// Target slot: true replaces slot 1, false replaces slot 2. The field is stored before
    /// checkInvalidSlot runs, because that method reads this property to choose which other slot to
    /// compare against. The two UI flags then follow as a pair; for example, false gives UI1 false
    /// and UI2 true.
    /// </summary>
    public bool IsChangeRuneSlot1
    {
        get
        {
            return _isChangeRuneSlot1;
        }
        set
        {
            this._isChangeRuneSlot1 = value;
            this.NotifyProperty("IsChangeRuneSlot1", value);
            checkInvalidSlot();
            IsChangeRuneSlotUI1 = value;
            IsChangeRuneSlotUI2 = !value;
        }
    }

    public bool IsChangeRuneSlotUI1
    {
        get
        {
            return _isChangeRuneSlotUI1;
        }
        set
        {
            this._isChangeRuneSlotUI1 = value;
            this.NotifyProperty("IsChangeRuneSlotUI1", value);
        }
    }

    public bool IsChangeRuneSlotUI2
    {
        get
        {
            return _isChangeRuneSlotUI2;
        }
        set
        {
            this._isChangeRuneSlotUI2 = value;
            this.NotifyProperty("IsChangeRuneSlotUI2", value);
        }
    }

    private bool _isCantChangeRune;
    /// <summary>
    /// True unless the second slot is unlocked and slot 1 already holds an item; while it is true,
    /// OnChangeSlot ignores the user's slot choice.
    /// </summary>
    public bool IsCantChangeRune
    {
        get
        {
            return _isCantChangeRune;
        }
        set
        {
            this._isCantChangeRune = value;
            this.NotifyProperty("IsCantChangeRune", value);
        }
    }

    private bool _isValidSlot;
    public bool IsValidSlot
    {
        get
        {
            return _isValidSlot;
        }
        set
        {
            this._isValidSlot = value;
            this.NotifyProperty("IsValidSlot", value);
        }
    }

    private bool _isInvalidSlot;
    /// <summary>
    /// Flag read by OnClickYes. Its setter keeps IsValidSlot as its exact negation, and IsValidSlot
    /// is written nowhere else.
    /// </summary>
    public bool IsInvalidSlot
    {
        get
        {
            return _isInvalidSlot;
        }
        set
        {
            this._isInvalidSlot = value;
            this.NotifyProperty("IsInvalidSlot", value);
            IsValidSlot = !value;
        }
    }

    private bool _isInvalidSlot1;
    /// <summary>
    /// checkInvalidSlot sets at most one of IsInvalidSlot1 and IsInvalidSlot2, and only together
    /// with IsInvalidSlot.
    /// </summary>
    public bool IsInvalidSlot1
    {
        get
        {
            return _isInvalidSlot1;
        }
        set
        {
            this._isInvalidSlot1 = value;
            this.NotifyProperty("IsInvalidSlot1", value);
        }
    }

    private bool _isInvalidSlot2;
    public bool IsInvalidSlot2
    {
        get
        {
            return _isInvalidSlot2;
        }
        set
        {
            this._isInvalidSlot2 = value;
            this.NotifyProperty("IsInvalidSlot2", value);
        }
    }

    /// <summary>
    /// Set by PassParams: false when a user monster with a locked second slot is given, and true
    /// otherwise, including when UserMonster is null.
    /// </summary>
    public bool IsunLockSecondRune
    {
        get
        {
            return _isunLockSecondRune;
        }
        set
        {
            this._isunLockSecondRune = value;
            this.NotifyProperty("IsunLockSecondRune", value);
        }
    }

    #endregion

    /// <summary>
    /// Endless fade loop. It tweens 0 to 1 over 0.5 s and waits 0.8 s, then tweens 1 to 0 over 0.5
    /// s and waits 0.8 s, and restarts itself, so one cycle takes 1.6 s. The restart uses the
    /// string overload, so AfterHide's StopCoroutine by name still reaches the newest instance;
    /// tweens already running keep calling UpdateValue until they end.
    /// </summary>
    IEnumerator AlphaExpire()
    {
        LeanTween.value(gameObject, 0f, 1f, 0.5f).setOnUpdate(UpdateValue);
        yield return new WaitForSeconds(0.8f);
        LeanTween.value(gameObject, 1f, 0, 0.5f).setOnUpdate(UpdateValue);
        yield return new WaitForSeconds(0.8f);
        StartCoroutine("AlphaExpire");

    }

    private void UpdateValue(float val)
    {
        AlPhaValue = val;
    }

    public float AlPhaValue
    {
        get
        {
            return _alPhaValue;
        }
        set
        {
            this._alPhaValue = value;
            this.NotifyProperty("AlPhaValue", value);
        }
    }

    /// <summary>
    /// Accepts two shapes: (MasterMonsterItem, UserMonster) priced in EvraRio points, or
    /// (MasterItemExchange, UserMonster, flag) priced by the entry's price type. Any other argument
    /// count leaves MonsterItemNew and the price texts as they were. It still resets
    /// IsExchangeArenaMedal and rebuilds the slot state from the current UserMonster.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);

		// Every price text below reads this record, fetched once per call, so balance changes show
		// only after PassParams runs again.
		AppData.UserInfo myself = SF.Get<UserInfoService>().FindOne();

        IsExchangeArenaMedal = false;
        if (args != null && args.Length == 2)
        {
			MonsterItemNew = (AppData.MasterMonsterItem)args[0];
            UserMonster = (AppData.UserMonster)args[1];

			EvraRioPoint = string.Format(GameDefine.CONFIRM_EXCHANGE_RUNE, myself.EvraRioPoint);
			// Left as a plain number with no format string, because OnClickYes returns it and the
			// exchange scene parses it with int.Parse.
			EvraRioPointchange = ((int)myself.EvraRioPoint - MonsterItemNew.EvraRioPointPrice).ToString() ;
        }
        else if (args != null && args.Length == 3)
        {
			itemExchange = (AppData.MasterItemExchange)args[0];
            UserMonster = (AppData.UserMonster)args[1];

			MonsterItemNew = itemExchange.MasterMonsterItem;
            // The third argument goes through ToString and bool.Parse, so it must be a bool or
            // text such as "True" or "false"; anything else throws FormatException.
            IsExchangeArenaMedal = bool.Parse(args[2].ToString());

			// The arena medal texts are the default. The price-type checks below overwrite them
			// for diamond, gold and heroes challenge medal prices, and any other price type keeps
			// the medal texts.
			EvraRioPoint = string.Format(GameDefine.CONFIRM_EXCHANGE_ARENA_RUNE, myself.ArenaMedal);
			EvraRioPointchange = string.Format(GameDefine.CONFIRM_EXCHANGE_ARENA_RUNE_SUB, (int)myself.ArenaMedal - itemExchange.Price);

			if (itemExchange != null) {
				if (itemExchange.PriceType == PriceTypeEnum.DIAMOND) {
					EvraRioPoint = string.Format (GameDefine.CONFIRM_EXCHANGE_RUNE_BY_DIAMOND, myself.Diamond);
					EvraRioPointchange = string.Format (GameDefine.CONFIRM_EXCHANGE_RUNE_BY_DIAMOND_SUB, (myself.Diamond - itemExchange.Price));
				} else if (itemExchange.PriceType == PriceTypeEnum.GOLD) {
					string gold = string.Empty;
					// Values under 10 skip the "0,0" format, which pads a single digit to two, so
					// 5 would show as "05". From 10 up the format adds group separators, e.g.
					// 12345 becomes "12,345" in a culture that uses commas.
					if (myself.Gold < 10) {
						gold = myself.Gold.ToString ();
					} else {
						gold = string.Format ("{0:0,0}", myself.Gold);
					}
					string subGold = string.Empty;
					// A negative result, when the price exceeds the gold held, also falls under 10
					// and prints without grouping, e.g. -1500 shows as "-1500".
					long sub = myself.Gold - itemExchange.Price;
					if (sub < 10) {
						subGold = sub.ToString ();
					} else {
						subGold = string.Format ("{0:0,0}", sub);
					}
					EvraRioPoint = string.Format (GameDefine.CONFIRM_EXCHANGE_RUNE_BY_GOLD, gold);
					EvraRioPointchange = string.Format (GameDefine.CONFIRM_EXCHANGE_RUNE_BY_GOLD_SUB, subGold);
				} else if (itemExchange.PriceType == PriceTypeEnum.HEROES_CHALLENGE_MEDAL) {
					EvraRioPoint = string.Format (GameDefine.CONFIRM_EXCHANGE_RUNE_BY_HEROES_CHALLENGE_MEDAL, myself.HeroesChallengeMedal);
					EvraRioPointchange = string.Format (GameDefine.CONFIRM_EXCHANGE_RUNE_BY_HEROES_CHALLENGE_MEDAL_SUB, (int)myself.HeroesChallengeMedal - itemExchange.Price);
				}
			}
        }

        // Slot 1 display. With an item, its icon, title, description and category title are
        // copied; the category title is assigned only when a category exists. Without an item or
        // without a user monster, the fields are cleared and the name shows the no-item text.
        if (UserMonster != null && UserMonster.MasterMonsterItem != null)
        {
            this.MonsterItemOld = UserMonster.MasterMonsterItem;
            this.OldItemIcon = MonsterItemOld.IconId;
            this.OldItemName = MonsterItemOld.Title;
            this.OldItemDescription = MonsterItemOld.Description;
			if (MonsterItemOld.MasterMonsterItemCategory != null)
			{
				this.OldItemCateLogy = MonsterItemOld.MasterMonsterItemCategory.Title;
			}
            this.IsShowCataloy = true;
        }
        else
        {
            this.MonsterItemOld = null;
            this.OldItemIcon = string.Empty;
            this.OldItemName = GameDefine.NONE_MONSTER_ITEM;
            this.OldItemDescription = string.Empty;
            this.OldItemCateLogy = string.Empty;
            this.IsShowCataloy = false;
        }

        #region 2nd
        if (UserMonster != null && UserMonster.MasterMonsterItem2 != null)
        {
            this.MonsterItemOld2 = UserMonster.MasterMonsterItem2;
            this.OldItemIcon2 = MonsterItemOld2.IconId;
            this.OldItemName2 = MonsterItemOld2.Title;
            this.OldItemDescription2 = MonsterItemOld2.Description;
            if (MonsterItemOld2.MasterMonsterItemCategory != null)
            {
                this.OldItemCateLogy2 = MonsterItemOld2.MasterMonsterItemCategory.Title;
            }
            this.IsShowCataloy2 = true;
        }
        else
        {
            this.MonsterItemOld2 = null;
            this.OldItemIcon2 = string.Empty;
            this.OldItemName2 = GameDefine.NONE_MONSTER_ITEM;
            this.OldItemDescription2 = string.Empty;
            this.OldItemCateLogy2 = string.Empty;
            this.IsShowCataloy2 = false;
        }

        // Slot switching is offered only when the second slot is unlocked and slot 1 is occupied;
        // with slot 1 empty the target stays fixed on slot 1.
        if (UserMonster != null && UserMonster.IsUnlockSecondItem
            && UserMonster.MasterMonsterItem != null)
        {
            IsCantChangeRune = false;
        }
        else
        {
            IsCantChangeRune = true;
        }

        // The default target is slot 2 when slot 1 is occupied and slot 2 is unlocked and empty,
        // otherwise slot 1. This runs after both old items are filled, so its checkInvalidSlot
        // call compares against the current items. Example: slot 1 holding an item and slot 2
        // empty and unlocked give false, with UI1 false and UI2 true.
        if (UserMonster != null && UserMonster.MasterMonsterItem != null && UserMonster.IsUnlockSecondItem
            && UserMonster.MasterMonsterItem2 == null)
        {
            IsChangeRuneSlot1 = false;
        }
        else
        {
            IsChangeRuneSlot1 = true;
        }

        // A locked second slot gets the 785 high layout at x -155, hides the slot 1 category and
        // forces both slot UI flags off. This must come after the IsChangeRuneSlot1 assignment
        // above, which turns one of those flags on. The else branch, also taken when UserMonster
        // is null, uses the 920 high layout at x -95.
        if (UserMonster != null && !UserMonster.IsUnlockSecondItem)
        {
            IsunLockSecondRune = false;
            contentSize.sizeDelta = new Vector2(contentSize.sizeDelta.x, 785);
			IsShowCataloy = false;
            item1.localPosition = new Vector3(-155, item1.localPosition.y);
            item3.localPosition = new Vector3(-155, item3.localPosition.y);

			IsChangeRuneSlotUI1 = false;
			IsChangeRuneSlotUI2 = false;
        }
        else
        {
			contentSize.sizeDelta = new Vector2 (contentSize.sizeDelta.x, 920);
            IsunLockSecondRune = true;
            item1.localPosition = new Vector3(-95, item1.localPosition.y);
            item3.localPosition = new Vector3(-95, item3.localPosition.y);
        }
        #endregion

    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        // Started by name so that AfterHide can stop it with StopCoroutine(string), which reaches
        // only coroutines started with the string overload.
        StartCoroutine("AlphaExpire");
    }

    public override void AfterHide()
    {
        base.AfterHide();
        StopCoroutine("AlphaExpire");
    }

    /// <summary>
    /// Does nothing while the chosen slot conflicts. Otherwise it sends callback 0 with four
    /// values: the balance-after text, the user monster id and the new item id (or three empty
    /// strings in arena medal mode), then the slot flag. The normal form needs UserMonster and
    /// MonsterItemNew set.
    /// </summary>
    public void OnClickYes()
    {
        if (IsInvalidSlot)
        {
            return;
        }

        if (!IsExchangeArenaMedal)
        {
            DialogCallBack(0, new object[] { EvraRioPointchange, UserMonster.Id, MonsterItemNew.Id, IsChangeRuneSlot1 });
        }
        else
        {
            DialogCallBack(0, new object[] { string.Empty, string.Empty, string.Empty, IsChangeRuneSlot1 });
        }
    }

    public void OnClickNo()
    {
        DialogCallBack(1);
    }

    /// <summary>
    /// Ignored while IsCantChangeRune is true; otherwise it goes through the IsChangeRuneSlot1
    /// setter so the conflict check and UI flags update.
    /// </summary>
    public void OnChangeSlot(bool isChoseSlot1)
    {
        if (IsCantChangeRune)
        {
            return;
        }

        IsChangeRuneSlot1 = isChoseSlot1;
    }

    /// <summary>
    /// A slot conflicts when the item left in the other slot has the same category id as the new
    /// item. Targeting slot 1 compares against slot 2's item and flags IsInvalidSlot1; targeting
    /// slot 2 compares against slot 1's item and flags IsInvalidSlot2. Any missing monster, item or
    /// category counts as no conflict and clears all three flags.
    /// </summary>
    public void checkInvalidSlot()
    {
        if (IsChangeRuneSlot1)
        {
            if (UserMonster != null && MonsterItemOld2 != null
                && MonsterItemNew != null
                && MonsterItemOld2.MasterMonsterItemCategory != null && MonsterItemNew.MasterMonsterItemCategory != null
                && MonsterItemOld2.MasterMonsterItemCategory.Id == MonsterItemNew.MasterMonsterItemCategory.Id)
            {
                IsInvalidSlot = true;
                IsInvalidSlot1 = true;
                IsInvalidSlot2 = false;
            }
            else
            {
                IsInvalidSlot = false;
                IsInvalidSlot1 = false;
                IsInvalidSlot2 = false;
            }
        }
        else
        {
            if (UserMonster != null && MonsterItemOld != null
                && MonsterItemNew != null
                && MonsterItemOld.MasterMonsterItemCategory != null && MonsterItemNew.MasterMonsterItemCategory != null
                && MonsterItemOld.MasterMonsterItemCategory.Id == MonsterItemNew.MasterMonsterItemCategory.Id)
            {
                IsInvalidSlot = true;
                IsInvalidSlot1 = false;
                IsInvalidSlot2 = true;
            }
            else
            {
                IsInvalidSlot = false;
                IsInvalidSlot1 = false;
                IsInvalidSlot2 = false;
            }
        }
    }
}
