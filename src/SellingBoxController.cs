/*
 * Drives the monster sell scene by borrowing the monster box view model behind it and switching
 * that box into a small, filtered selection mode. PassParams must run first to fetch the view
 * model, which BeforeShow then configures through ResetInfo. ResetInfo leaves rental monsters out,
 * disables locked, team, favourite and other rental monsters, and routes selection clicks into the
 * running price and medal totals. SellConfirm sorts the selection into rare and levelled groups
 * and opens a confirm dialog whose callbacks either submit the sale and reload the box or drop the
 * grouping.
 */
using System.Collections;
using System.Collections.Generic;
using AppData;
using Foundation;
using Foundation.Databinding.Model;
using UnityEngine;

public class SellingBoxController : SceneContext
{
    /// <summary>
    /// Supplies the list, the current selection and the counts. Nearly every method dereferences
    /// it, so PassParams must set it before the scene shows.
    /// </summary>
    public MonsterBoxViewModel mainController; // main BOX
    private MissionService missionService = SF.Get<MissionService>();
    /// <summary>
    /// True only between PassParams or a successful sale and the next ResetInfo, which passes it to
    /// mainController.Init and then clears it.
    /// </summary>
    private bool isInit = false;
    public GameObject BlackPanel;
    public GameObject SellingRareConfirm;

    [SerializeField]
    private long _curPriceMonster;
    [SerializeField]
    private long _curMedalMonster;
    [SerializeField]
    private int _maxNumMonster;
    [SerializeField]
    private int _maxSelectedMonster;
    [SerializeField]
    private int _curSellingMonster;
    [SerializeField]
    private int _curNumMonster;
    [SerializeField]
    private bool _isActiveBtn; // for selling button
    [SerializeField]
    private string _curTotalMonster = string.Empty;
    MonsterService monsterService = SF.Get<MonsterService>();
    public List<UserMonster> listMonster = new List<UserMonster>();
    public List<UserMonster> listRareMonster = new List<UserMonster>();
    public List<UserMonster> listStrengthenMonster = new List<UserMonster>();
    public bool isSellingRareMonster = false;
    public bool isSellingStrengthMonster = false;
    public bool isSellingNormal = false;
    /// <summary>
    /// Toggled on each sell press and set back to false at the end of SellSucces, whatever the
    /// result.
    /// </summary>
    private bool isConfirm = false;
    public long CurPrice
    {
        get { return _curPriceMonster; }
        set
        {
            _curPriceMonster = value;
            // Bindings receive the formatted number, while the property keeps the raw value for
            // arithmetic.
            NotifyProperty("CurPrice", GUIUtils.FormatNumber(value));
        }
    }

    public long CurMedal
    {
        get { return _curMedalMonster; }
        set
        {
            _curMedalMonster = value;
            NotifyProperty("CurMedal", GUIUtils.FormatNumber(value));
        }
    }

    public int MaxNumMonster
    {
        get { return _maxNumMonster; }
        set
        {
            _maxNumMonster = value;
            NotifyProperty("MaxNumMonster", value);
            // Both count setters also raise CurTotalMonster with their int. The "cur/max" string
            // itself is assigned separately by callers, so 10 and 210 give "10/210".
            NotifyProperty("CurTotalMonster", value);
        }
    }

    public int MaxSelectedMonster
    {
        get { return _maxSelectedMonster; }
        set
        {
            _maxSelectedMonster = value;
            NotifyProperty("MaxSelectedMonster", value);
        }
    }

    public int CurSellingMonster
    {
        get { return _curSellingMonster; }
        set
        {
            _curSellingMonster = value;
            NotifyProperty("CurSellingMonster", value);
        }
    }

    public int CurNumMonster
    {
        get { return _curNumMonster; }
        set
        {
            _curNumMonster = value;
            NotifyProperty("CurNumMonster", value);
            NotifyProperty("CurTotalMonster", value); // 10/210
        }
    }

    public string CurTotalMonster
    {
        get { return _curTotalMonster; }
        set
        {
            _curTotalMonster = value;
            NotifyProperty("CurTotalMonster", value);
        }
    }

    public bool IsActiveBtn
    {
        get { return _isActiveBtn; }
        set
        {
            _isActiveBtn = value;
            NotifyProperty("IsActiveBtn", value);
        }
    }

    public override bool IsReadyShow
    {
        get
        {
            // The scene waits to show until the borrowed box exists and has finished initializing.
            return mainController != null && mainController.isInit;
        }
    }

    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.MONSTER;
        }
    }

    public override void BeforeLoad()
    {
        base.BeforeLoad();

        // A mission tied to the sell scene, if one exists, is announced in a dialog before the
        // scene loads.
        MasterMission mission = missionService.CheckPushMission(SceneTypeEnum.MONSTER_SELL);
        if (mission != null)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_START_MISSION, null, mission);
        }
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // The box scene sitting behind this one is reused rather than building a new list. Its
        // list position and scrollbar are reset, and the selection cap is taken from GameDefine.
        mainController = (MonsterBoxViewModel)SceneManager.Instance.GetRef(ContextEnum.SCENE_MONSTER_BOX, this, RefContextPositon.BACK);
        mainController.CurPosListMonster = Vector2.zero;
        mainController.scrollBar.value = 1;
        MaxSelectedMonster = GameDefine.MAX_NUM_SELLING_BOX;
        isInit = true;
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        ResetInfo();
    }

    public override void BeforeHide()
    {
        base.BeforeHide();
        mainController.Hide();
    }

    public override void AfterShow()
    {
        base.AfterShow();
        StartCoroutine(WaitForMonsterboxLoaded());
    }

    /// <summary>
    /// Polls every half second until the box is initialized, then copies its counts and rebuilds
    /// the "cur/max" text.
    /// </summary>
    IEnumerator WaitForMonsterboxLoaded()
    {
        while (!mainController.isInit)
        {
            yield return new WaitForSeconds(0.5f);
        }
        CurNumMonster = mainController.CurNumMonster;
        MaxNumMonster = mainController.MaxNumMonster;
        CurTotalMonster = CurNumMonster + "/" + MaxNumMonster;
    }

    protected override void Awake()
    {
        base.Awake();
        FixSortingOrder(2);
    }

    public void OnSelectedMonster(MonsterIconController userMonsterIcon)
    {

        // Only sellable monsters (not in a team, not favourite, no rental status) update the
        // totals. The totals are recomputed from the whole selection rather than adjusted, and the
        // index badge follows the icon's selection state.
        if (!userMonsterIcon.UserMonster.IsInTeam && !userMonsterIcon.UserMonster.IsFavourite && userMonsterIcon.UserMonster.RentalStatusType == RentalStatusTypeEnum.NONE)
        {
            CheckTotalPrice();
            userMonsterIcon.IsShowIndex = userMonsterIcon.IsSelected;
            CurSellingMonster = mainController.selectedMonster.Count;
        }

    }
    /// <summary>
    /// Click event on Sell button
    /// </summary>
    public void SellConfirm()
    {
        // When CheckMaintenScene reports the first SELL_MONSTER entry of the maintenance map, the
        // press stops here.
        if (SceneManager.Instance.CheckMaintenScene(MaintenanceData.MaintenanMap[MaintenanContextEnum.SELL_MONSTER][0], true))
        {
            return;
        }
        
        isConfirm = !isConfirm;
        CheckTypeConfirm();
        // Any monster of rarity above 3 or level above 1 switches the dialog to TypeConfirm.ALL.
        // Otherwise NORMAL is used, with the same callbacks, totals and list.
        if (isSellingRareMonster || isSellingStrengthMonster)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_SELLING_RARE_CONFIRM, DialogContext.CreateCallBacks(OnSellSuccess, OnCanCelSell), CurPrice, CurMedal, listMonster, TypeConfirm.ALL);
        }
        else
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_SELLING_RARE_CONFIRM, DialogContext.CreateCallBacks(OnSellSuccess, OnCanCelSell), CurPrice, CurMedal, listMonster, TypeConfirm.NORMAL);
        }
    }

    public void OnSellSuccess(params object[] args)
    {
        SellSucces();
    }

    public void OnCanCelSell(params object[] args)
    {
        // CheckTypeConfirm appends to these lists without clearing them, so they are emptied here
        // and in ResetInfo. listMonster is rebuilt on every confirm.
        listRareMonster.Clear();
        listStrengthenMonster.Clear();
        isSellingRareMonster = false;
        isSellingStrengthMonster = false;
    }
    /// <summary>
    /// Sell success logic
    /// </summary>
    public void SellSucces()
    {
        SellMonsterBL sellMonsterBL = new SellMonsterBL(mainController.GetSelectedMonster());
        BusinessResult result = sellMonsterBL.Submit();
        // Only a successful submit removes the sold icons, updates the count and reloads the box.
        // isInit is set so that ResetInfo re-runs the box's Init with true, and IsSortDone is
        // cleared before Reload.
        if (result.result == BusinessResult.SUCCESS)
        {
            mainController.monsterListMain.Remove(mainController.selectedMonster);
            mainController.CurNumMonster = mainController.monsterListMain.Count;
            isInit = true;
            ResetInfo(false);
            mainController.IsSortDone = false;
            mainController.Reload();
        }
        isConfirm = false;
    }

    /// <summary>
    /// Reset all infomations of this controller when open SELLING BOX
    /// </summary>
    /// <param name="isClearOrSell"></param>
    public void ResetInfo(bool isClearOrSell = false)
    {
        mainController.isSmallBox = true;
        // Reset list monster
        listMonster.Clear();
        listRareMonster.Clear();
        listStrengthenMonster.Clear();
        CurPrice = 0;
        CurMedal = 0;
        IsActiveBtn = true; // deactive btn sell
        // Filter list monster using account 
        mainController.isCustomFilter = true;
        mainController.CustomFilterList.Clear();
        List<UserMonster> usr = monsterService.GetList((MonsterService.UserMonsterSortEnum)mainController.preSortType, null);
        foreach (UserMonster u in usr)
        {
            if (u.RentalStatusType != RentalStatusTypeEnum.RENTAL)
            {
                mainController.CustomFilterList.Add(u);
            }
        }
        // if just sell monsters-> do not scroll back the first elements
        if (!isClearOrSell)
        {
            // IsClearSelectMonster is raised only around this Show call, so the clear applies to
            // that one show.
            mainController.IsClearSelectMonster = true;
            mainController.Show();
            mainController.IsClearSelectMonster = false;
        }
        else
        {
            mainController.Show();
            mainController.ClearSelectedMonster();
        }
        // Setup data for small box
        mainController.Init(isInit);
        isInit = false;
        CurNumMonster = mainController.CurNumMonster;
        CurSellingMonster = mainController.selectedMonster.Count;
        mainController.limitSelect = 20;
        MaxNumMonster = mainController.MaxNumMonster;
        CurTotalMonster = CurNumMonster + "/" + MaxNumMonster;
        mainController.OnClickAction += OnSelectedMonster;
        mainController.OnClickSortAction += OnClickSortAction;
        // The disable filter also greys out BE_RENTAL monsters, which the list filter above kept
        // visible.
        mainController.AddDisableFilter((monsterIcon) => monsterIcon.UserMonster.IsLocked || monsterIcon.UserMonster.IsInTeam || monsterIcon.UserMonster.IsFavourite || monsterIcon.UserMonster.RentalStatusType != RentalStatusTypeEnum.NONE);
        mainController.IsShowIndex = true;
        CheckTotalPrice();
    }
    /// <summary>
    /// Add a monster to box sell
    /// </summary>
    public void OnAddMonsterToBox()
    {
    }
    /// <summary>
    /// Event to add monster to box
    /// </summary>
    /// <param name="curMonster"></param>
    /// <param name="isSelected"></param>
    public void SetSellingInfo(UserMonster curMonster, bool isSelected)
    {
        // selected a monster -> add the price of clicked monster
        if (isSelected)
        {
            // Incremental counterpart of CheckTotalPrice: selecting adds a monster's price and
            // medals, and deselecting subtracts them. Selecting and then deselecting a monster
            // priced 300 returns CurPrice to 0.
            CurPrice += curMonster.MasterMonster.Price;
            CurMedal += curMonster.MasterMonster.RareMedal;
        }
        else
        {
            CurPrice -= curMonster.MasterMonster.Price;
            CurMedal -= curMonster.MasterMonster.RareMedal;
        }

        // Price is exist sell -> active this button
        if (CurPrice > 0)
        {
            IsActiveBtn = false;
        }
        else
        {
            IsActiveBtn = true;
        }
    }

    public void CheckTotalPrice()
    {
        // Totals restart at zero and are summed over the current selection. Prices 300 and 500
        // give CurPrice 800, which sets IsActiveBtn to false; an empty selection leaves it true.
        CurPrice = 0;
        CurMedal = 0;
        foreach (MonsterIconController s in mainController.selectedMonster)
        {
            CurPrice += s.UserMonster.MasterMonster.Price;
            CurMedal += s.UserMonster.MasterMonster.RareMedal;
        }
        // Price is exist sell -> active this button
        if (CurPrice > 0)
        {
            IsActiveBtn = false;
        }
        else
        {
            IsActiveBtn = true;
        }
    }
    /// <summary>
    /// Check all selected monsters -> check each conditions with confirm types
    /// </summary>
    public void CheckTypeConfirm()
    {
        isSellingRareMonster = false;
        isSellingStrengthMonster = false;
        isSellingNormal = false;
        listMonster.Clear();
        foreach (MonsterIconController s in mainController.selectedMonster)
        {
            listMonster.Add(s.UserMonster);
        }
        // isSellingNormal is always true after this runs. A monster can land in both lists: rarity
        // 5 at level 10 sets both flags.
        isSellingNormal = true;
        foreach (UserMonster s in listMonster)
        {
            if (s.Rarity > 3)
            {
                isSellingRareMonster = true;
                listRareMonster.Add(s);
            }
            if (s.Level > 1)
            {
                isSellingStrengthMonster = true;
                listStrengthenMonster.Add(s);
            }
        }
    }

    public void OnClickSortAction()
    {
        // Registers the same disable predicate as ResetInfo again each time the box reports a sort
        // click.
        mainController.AddDisableFilter((monsterIcon) => monsterIcon.UserMonster.IsLocked || monsterIcon.UserMonster.IsInTeam || monsterIcon.UserMonster.IsFavourite || monsterIcon.UserMonster.RentalStatusType != RentalStatusTypeEnum.NONE);
    }

}
