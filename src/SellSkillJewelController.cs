/*
 * Runs the skill jewel selling screen on top of the shared skill box view model, which PassParams
 * fetches and which is shown and hidden along with this screen. Each selection in the box calls
 * OnSelectedMonster, which recomputes the gold and medal totals and the selection count.
 * SellConfirm sorts the selection into rare and ordinary lists and opens a confirm dialog. The
 * dialog's accept callback sells the selected ids through the skill jewel service. ResetInfo
 * reinitialises the counters, the box, its handlers and its filter after showing, after a sort and
 * after a sale.
 */
using System.Collections.Generic;
using AppData;
using UnityEngine;
using UnityEngine.UI;

public class SellSkillJewelController : SceneContext
{
    public Text Header;
    public SkillBoxViewModel mainController;
    public GameObject BlackPanel;
    public GameObject SellingRareConfirm;

    /// <summary>
    /// Serialized backing fields for the bound properties below. The price and medal setters send
    /// formatted numbers to bindings rather than the raw longs.
    /// </summary>
    [SerializeField] private long _curPriceSkillJewel;
    [SerializeField] private long _curMedalSkillJewel;
    [SerializeField] private int _maxNumSkillJewel;
    [SerializeField] private int _maxSelectedSkillJewel;
    [SerializeField] private int _curSellingSkillJewel;
    [SerializeField] private int _curNumSkillJewel;
    [SerializeField] private string _curTotalSkillJewel = string.Empty;
    [SerializeField] private bool _isActiveBtn;
    public List<UserSkillJewel> listSkillJewel = new List<UserSkillJewel>();
    public List<UserSkillJewel> listRareSkillJewel = new List<UserSkillJewel>();
    public bool isSellingRareSkillJewel = false;
    private bool isConfirm;
    
    public long CurPrice
    {
        get { return _curPriceSkillJewel; }
        set
        {
            _curPriceSkillJewel = value;
            NotifyProperty("CurPrice", GUIUtils.FormatNumber(value));
        }
    } 
    public long CurMedal
    {
        get { return _curMedalSkillJewel; }
        set
        {
            _curMedalSkillJewel = value;
            NotifyProperty("CurMedal", GUIUtils.FormatNumber(value));
        }
    }
    /// <summary>
    /// Both count setters also raise CurTotalSkillJewel, but with the raw int; ResetInfo then
    /// assigns the real "current/max" string.
    /// </summary>
    public int MaxNumSkillJewel {
        get { return _maxNumSkillJewel; }
        set {
            _maxNumSkillJewel = value;
            NotifyProperty("MaxNumSkillJewel", value);
            NotifyProperty("CurTotalSkillJewel", value);
        }
    }
    public int MaxSelectedSkillJewel {
        get { return _maxSelectedSkillJewel; }
        set {
            _maxSelectedSkillJewel = value;
            NotifyProperty("MaxSelectedSkillJewel", value);
        }
    }
    public int CurSellingSkillJewel
    {
        get { return _curSellingSkillJewel; }
        set {
            _curSellingSkillJewel = value;
            NotifyProperty("CurSellingSkillJewel", value);
        }
    }
    public int CurNumSkillJewel {
        get { return _curNumSkillJewel; }
        set {
            _curNumSkillJewel = value;
            NotifyProperty("CurNumSkillJewel", value);
            NotifyProperty("CurTotalSkillJewel", value);
        }
    }
    public string CurTotalSkillJewel {
        get { return _curTotalSkillJewel; }
        set {
            _curTotalSkillJewel = value;
            NotifyProperty("CurTotalSkillJewel", value);
        }
    }
    public bool IsActiveBtn {
        get { return _isActiveBtn; }
        set {
            _isActiveBtn = value;
            NotifyProperty("IsActiveBtn", value);
        }
    }
    
    /// <summary>
    /// The scene waits until the skill box view model has been fetched and reports isInit.
    /// </summary>
    public override bool IsReadyShow {
        get { return mainController != null && mainController.isInit; }
    }

    protected override FooterButtonType ActiveFooterButton {
        get { return FooterButtonType.MONSTER; }
    }
    
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // The selling cap comes from GameDefine.MAX_NUM_SELLING_BOX here, while ResetInfo sets the
        // box's own limitSelect to 20.
        MaxSelectedSkillJewel = GameDefine.MAX_NUM_SELLING_BOX;
        mainController = (SkillBoxViewModel) SceneManager.Instance.GetRef(ContextEnum.SCENE_SKILL_JEWEL_BOX, this);
        mainController.CurPosSkillIcons = Vector2.zero;
        mainController.CurScrollBar.value = 1f;
        // Drops any selection left from an earlier visit before this screen shows.
        mainController.ClearSelectedSkillJewel();
    }
    
    public override void BeforeShow()
    {
        base.BeforeShow();
        mainController.Show();
        ResetInfo();
    }
    
    protected override void Awake() {
        base.Awake();
        FixSortingOrder(2);
    }
    
    public override void BeforeHide()
    {
        base.BeforeHide();
        mainController.Hide();
    }
    
    public void OnSelectedMonster(SkillJewelIconController userSkillJewelIcon)
    {
        CheckPriceSkill();
        // An icon shows its selection index only while it is selected.
        userSkillJewelIcon.IsShowIndex = userSkillJewelIcon.IsSelected;
        CurSellingSkillJewel = mainController.selectedSkillJewel.Count;
    }

    public void SellConfirm() {
        // When the maintenance check for selling returns true, nothing else happens.
        if (SceneManager.Instance.CheckMaintenScene(MaintenanceData.MaintenanMap[MaintenanContextEnum.SELL_SKILL][0]))
            return;
        isConfirm = !isConfirm;
        // Must run before the branch below, because it fills listSkillJewel and sets the rare flag
        // and the rare list that the branch reads.
        CheckTypeConfirm();
        if (isSellingRareSkillJewel) {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_SELLING_SKILL_RARE_CONFIRM, DialogContext.CreateCallBacks(OnSellSuccess, OnCanCelSell),CurPrice, CurMedal,listRareSkillJewel, true);
        } else {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_SELLING_SKILL_RARE_CONFIRM, DialogContext.CreateCallBacks(OnSellSuccess, OnCanCelSell),CurPrice, CurMedal,listSkillJewel, false);
        }
    }

    public void OnSellSuccess(params object[] args) {
        SellSucces();
    }

    public void OnCanCelSell(params object[] args) {
        // Cancelling empties the rare list and resets the flag so the next confirmation starts
        // fresh; CheckTypeConfirm rebuilds listSkillJewel anyway.
        listRareSkillJewel.Clear();
        isSellingRareSkillJewel = false;
    }
    
    public void SellSucces() {
        var listSkillJewelIdForSell = new List<string>();
        // Ids are taken from the box's selection at the moment of confirmation, not from
        // listSkillJewel.
        foreach (var battleMonster in mainController.GetSelectedSkillJewel())
        {
            listSkillJewelIdForSell.Add(battleMonster.Id);
        }
        
        UserSkillJewelService serviceForSell = new UserSkillJewelService();
        var skillJewelResult = serviceForSell.ProcessSellSkill(listSkillJewelIdForSell);
        // On success, the sold jewels are removed from the box's main list, and the box is flagged
        // empty once its count reaches zero. On failure the lists are left as they were, and in
        // both cases ResetInfo(true) clears the selection and reloads the box.
        if (skillJewelResult.result == BusinessResult.SUCCESS) {
            mainController.skillJewelListMain.Remove(mainController.selectedSkillJewel);
            mainController.CurNumSkillJewel = mainController.skillJewelListMain.Count;
            if (mainController.CurNumSkillJewel <= 0) {
                mainController.IsEmptySkill = true;
            }
        }
        ResetInfo(true);
        isConfirm = false;
    }

    public void ResetInfo(bool isClearSelectMonster = false) {
        mainController.isSmallBox = true;
        listSkillJewel.Clear();
        listRareSkillJewel.Clear();
        isSellingRareSkillJewel = false;
        CurPrice = 0;
        CurMedal = 0;
        CurNumSkillJewel = mainController.skillJewelListMain.Count;
        MaxNumSkillJewel = mainController.MaxNumSkillJewel;
        // Shown as owned over capacity, so 12 jewels in a box of 100 gives "12/100".
        CurTotalSkillJewel = CurNumSkillJewel + "/" + MaxNumSkillJewel;
        IsActiveBtn = true;
        
        mainController.Init();
        
        if (isClearSelectMonster) {
            mainController.ClearSelectedSkillJewel();
            mainController.Reload();
        }
        
        mainController.limitSelect = 20;
        mainController.OnClickAction += OnSelectedMonster;
        mainController.OnSortAction += OnSortDone;
        // Jewels marked favourite fall under the box's disable filter.
        mainController.AddDisableFilter(skillJewelIcon => skillJewelIcon.UserSkillJewel.IsFavorite);
        mainController.IsShowIndex = true;
        CheckPriceSkill();
    }
    
    public void OnAddMonsterToBox()
    {

    }

    public void CheckPriceSkill() {
        CurPrice = 0;
        CurMedal = 0;
        foreach (var iconController in mainController.selectedSkillJewel)
        {
            // Sums the master prices of each selected jewel, so two jewels worth 100 and 250 gold
            // give CurPrice 350.
            CurPrice += iconController.UserSkillJewel.MasterSkillJewel.GoldPrice;
            CurMedal += iconController.UserSkillJewel.MasterSkillJewel.MedalPrice;
        }
        CurSellingSkillJewel = mainController.selectedSkillJewel.Count;
        // IsActiveBtn is false whenever the gold total is above zero, and true when the total is
        // zero.
        if (CurPrice > 0)
        {
            IsActiveBtn = false;
        }
        else {
            IsActiveBtn = true;
        }
    }

    public void CheckTypeConfirm() {
        listSkillJewel.Clear();
        foreach (var skill in mainController.selectedSkillJewel) {
            listSkillJewel.Add(skill.UserSkillJewel);
        }
        foreach (var skillJewel in listSkillJewel) {
            // Rarity above THREE counts as rare. The rare list is emptied only by ResetInfo and
            // OnCanCelSell, not here.
            if (skillJewel.RarityType > RarityTypeEnum.THREE) {
                isSellingRareSkillJewel = true;
                listRareSkillJewel.Add(skillJewel);
            }
        }
    }
    
    public void OnSortDone() {
        // After a sort finishes, ResetInfo runs without the selection-clearing flag.
        ResetInfo();
    }
}
