/*
 * Lets the player pick a monster from the shared monster box to receive a monster item, in one of
 * two modes chosen by PassParams: a point purchase when given only the item, or an arena medal
 * exchange when also given a MasterItemExchange. BeforeShow configures the box through ResetData
 * and hooks the escape key, and BeforeHide undoes those flags and the hook. Choosing a monster
 * opens the results dialog. Its Yes callback runs either the point purchase coroutine or the
 * exchange service and then moves to the monster detail screen, while No deselects the monster.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AppData;



public class MonsterItemSelectMonsterViewModel : SceneContext
{
    public MonsterBoxViewModel mainController;

    public MonsterIconController currentMonsterIcon;

    public MasterMonsterItem currentMonsterItem;

    /// <summary>
    /// Set only in arena medal mode, from the second PassParams argument.
    /// </summary>
    private MasterItemExchange ItemExchange;

    //isExchange Arena point
    private bool _isExchangeArenaMedal;

    /// <summary>
    /// The screen waits until the monster box controller exists and has finished initializing.
    /// </summary>
    public override bool IsReadyShow {
        get {
            return mainController != null && mainController.isInit;
        }
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // The mode is reset on every call: one argument means point purchase and two mean medal
        // exchange. Any other count leaves the previous item in place.
        _isExchangeArenaMedal = false;
        if (args != null && args.Length == 1)
        {
            currentMonsterItem = (MasterMonsterItem)args[0];
        }
        //get data
        if (args != null && args.Length == 2)
        {
            _isExchangeArenaMedal = true;

            currentMonsterItem = (MasterMonsterItem)args[0];
            ItemExchange = args[1] as MasterItemExchange;
        }
        // The box controller is fetched here and its scroll state reset, so PassParams must run
        // before BeforeShow uses it.
        mainController = (MonsterBoxViewModel) SceneManager.Instance.GetRef(ContextEnum.SCENE_MONSTER_BOX, null, RefContextPositon.FORWARD);
        mainController.CurPosListMonster = Vector2.zero;
        mainController.scrollBar.value = 1f;
    }

    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.MONSTER;
        }
    }

    void BackClick()
    {
        // Escape goes back only while this screen is shown, because the handler stays attached to
        // the shared scene until BeforeHide.
        if (this.Status == ContextStatus.SHOW)
        {
            SceneManager.Instance.SwitchBackState();
        }
    }
    public override void BeforeShow()
    {
        base.BeforeShow();
        BaseRealScene.Instance.OnEscape += BackClick;
        ResetData();
    }
    private void ResetData()
    {
        // Flags the box for rune exchange and initializes it before attaching the handlers.
        mainController.isExchangeRuneBox = true;
        mainController.Show();
        mainController.isSmallBox = false;
        mainController.Init(true);
        mainController.OnClickSortAction += OnClickSort;
        mainController.OnClickAction += OnChooseMonsterEdit;
        // Rented monsters and fusion material monsters cannot be picked.
        mainController.AddDisableFilter(monsterIcon => monsterIcon.UserMonster.RentalStatusType != RentalStatusTypeEnum.NONE
                                                        || monsterIcon.UserMonster.MasterMonster.MonsterType == MonsterType.MATERIAL_FUSION);
        mainController.OnClickDisableMonster += OnSelectMonsterDisable;
        mainController.IsShowRuneBanner = true;
    }

    public void OnSelectMonsterDisable(MonsterIconController userMonsterIcon)
    {
        // Only fusion materials get an explanation. Tapping a rented monster shows nothing.
        if (userMonsterIcon.UserMonster.MasterMonster.MonsterType == MonsterType.MATERIAL_FUSION)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_MONSTER_MATERIAL);
        }
    }

    public void OnClickSort()
    {
        // Re-running ResetData re-initializes the box after a sort.
        ResetData();
    }

    public override void BeforeHide()
    {
        base.BeforeHide();
        mainController.Hide();
        mainController.IsShowRuneBanner = false;
        mainController.isExchangeRuneBox = false;
        BaseRealScene.Instance.OnEscape -= BackClick;
    }

    public override void AfterHide()
    {
        base.AfterHide();
        // Refreshes the box list once this screen is gone, after BeforeHide has cleared the
        // exchange flags.
        mainController.RefreshListMonster();
    }

    public void OnChooseMonsterEdit(MonsterIconController monster)
    {
        currentMonsterIcon = monster;
        // The medal exchange dialog gets the exchange record and a true flag instead of the item.
        if (!_isExchangeArenaMedal)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MONSTER_ITEM_RESULTS,
                DialogContext.CreateCallBacks(OnClickYes, OnClickNo),
                currentMonsterItem, monster.UserMonster);
        }
        else
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MONSTER_ITEM_RESULTS,
                DialogContext.CreateCallBacks(OnClickYes, OnClickNo),
                ItemExchange, monster.UserMonster, _isExchangeArenaMedal);
        }
    }

    public void OnClickYes(params object[] args)
    {
        if (!_isExchangeArenaMedal)
        {
            // Point purchase needs all four dialog results. Anything else is ignored.
            if (args != null && args.Length == 4)
            {
                StartCoroutine(ClickYes(args));
            }
        }
        else
        {
            //Case Exchange Arena Medal
            ExchangeArenaMedal(args);
        }
    }

    private void ExchangeArenaMedal(params object[] args)
    {
        //Case Exchange Arena Medal
        bool isRuneSlot1 = true;
        // Without a fourth result, the rune goes to slot 1.
        if (args != null && args.Length == 4)
        {
            isRuneSlot1 = (bool)args[3];
        }

        //Call ItemExchangeService
        ItemExchangeService exchangeService = SF.Get<ItemExchangeService>();

        BusinessResult result = exchangeService.ProcessExchange(ItemExchange.Id, currentMonsterIcon.UserMonster.Id, isRuneSlot1);
        // Only a successful exchange leaves the screen. A failure keeps the player here.
        if (result.result == BusinessResult.SUCCESS)
        {
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_DETAIL, SF.Get<UserMonsterService>().FindById(currentMonsterIcon.UserMonster.Id), ContextEnum.SCENE_RUNE_SHOP);
        }
    }

    /// <summary>
    /// Order matters: the exchange log and event log are written from the point balance before
    /// SetEvraRioPoint runs, and the rune is saved in one storage transaction before moving to the
    /// detail screen.
    /// </summary>
    IEnumerator ClickYes(object[] args)
    {
        // args holds, in order, the point balance after purchase, the user monster id, the item id
        // and the slot flag. With a balance of 500 and args[0] of 300, both logs record 200 points
        // spent before the balance becomes 300.
        int evrarioPoint = int.Parse (args[0].ToString());
        string userMonsterID = (string)args[1];
        string itemID = (string)args[2];
        bool isRuneSlot1 = (bool)args[3];
        MasterMonsterItemService itemService = new MasterMonsterItemService();
        itemService.writeItemExchangeLog (userMonsterID, (int)SF.Get<UserInfoService>().FindOne().EvraRioPoint-evrarioPoint, itemID);
        // Each yield null spreads the logging, the balance update and the save over separate
        // frames.
        yield return null;
        GarveTec.SinkBuilder sink = new GarveTec.SinkBuilder();
        var logSinkEvrario = new GarveTec.SinkBuilder.SinkEntity("wwp", EntityTypeEnum.EVRARIO_POINT.ToString(),
            (int)SF.Get<UserInfoService>().FindOne().EvraRioPoint - evrarioPoint,
            ActionLogType.RUNE_EXCHANGE.ToString());
        logSinkEvrario.SetEntityName("EvrarioPoint");
        sink.AppendEntity(logSinkEvrario);
        sink.Append("rune_id", itemID);
        UserMonster um = SF.Get<MonsterService>().FindById(userMonsterID);
        // Logs the master monster id when the user monster is found, and otherwise the user
        // monster id itself.
        if (um != null)
        {
            sink.Append("monster_id", um.MonsterId);
        }else
        {
            sink.Append("monster_id", userMonsterID);
        }
        GarveTec.LANBETOLog.LogEvent(sink);
        SF.Get<UserInfoService>().SetEvraRioPoint(evrarioPoint);
        yield return null;
        StorageHelper.Begin(true);
        SF.Get<MasterMonsterItemService>().UpdateUserMonsterItem(userMonsterID, itemID, isRuneSlot1);
        StorageHelper.Commit(true);
        yield return null;
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_DETAIL, SF.Get<UserMonsterService>().FindById(userMonsterID), ContextEnum.SCENE_RUNE_SHOP);

    }

    public void OnClickNo(params object[] args)
    {
        // Undoes the selection made when the dialog opened.
        currentMonsterIcon.IsSelected = false;
        mainController.selectedMonster.Remove(currentMonsterIcon);
    }
}
