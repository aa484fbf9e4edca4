/*
 * Rune shop scene: it lists exchange entries and runs an exchange either onto a given monster or
 * through monster selection. PassParams picks the mode, where one argument means a target
 * UserMonster. BeforeShow restarts InitData, which wraps each rune-shop entry in a
 * RuneItemExchangeController. A click checks the network and ExchangeConfirm. With a monster, a
 * results dialog leads to ExchangeRune; otherwise a dialog leads to the monster-select scene.
 * _masterItemExchange holds the clicked entry between the click and those callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using Foundation.Databinding.View;
using AppData;
using Foundation.Databinding.Model;
using Foundation.Databinding.Components;

public class SceneRuneShopViewModel : SceneContext
{
    private ItemExchangeService _itemExchangeService = SF.Get<ItemExchangeService>();
    private MasterItemExchange _masterItemExchange;
    private UserMonster userMonster;
    public ObservableCollection<RuneItemExchangeController> listMonsterItem = new ObservableCollection<RuneItemExchangeController>();
    private bool isHaveMonster;

    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.SHOP;
        }
    }
    private UserInfo _userInfo;
    public UserInfo UserInfo
    {
        get { return _userInfo; }
        set
        {
            _userInfo = value;
            NotifyProperty("UserInfo", value);
        }
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // Reset on every call so a monster from an earlier visit does not stay the target.
        isHaveMonster = false;
        if (args != null && args.Length == 1)
        {
            isHaveMonster = true;
            userMonster = (UserMonster)args[0];
        }
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        // Stopping by name before starting keeps two fills from adding to the list at the same
        // time. The string form is needed so StopCoroutine can match the running instance.
        StopCoroutine("InitData");
        StartCoroutine("InitData");
        UserInfo = SF.Get<UserInfoService>().FindOne();
    }

    public override void AfterHide()
    {
        base.AfterHide();

        // SaveNewRuneShop runs only when leaving for a scene other than this one or SCENE_SHOP.
        if (SceneManager.Instance.NextState != ContextEnum.SCENE_RUNE_SHOP && SceneManager.Instance.NextState != ContextEnum.SCENE_SHOP)
        {
            SceneManager.Instance.MainMenuViewModel.SaveNewRuneShop();
        }
    }

    private IEnumerator InitData()
    {
        listMonsterItem.Clear();
        List<MasterItemExchange> list = new List<MasterItemExchange>();
        list = SF.Get<ItemExchangeService>().GetListRuneShop();
        if (list != null)
        {
            for (int i = 0; i < list.Count; i++)
            {                
                RuneItemExchangeController item = new RuneItemExchangeController(list[i]);
                listMonsterItem.Add(item);
                // Yields once per entry, so one controller is built each frame and the list grows
                // over several frames.
                yield return null;
            }
        }
        yield return null;
    }
    public void OnClickMonsterItem(BindingContext binding)
    {
        if (!SceneManager.Instance.CheckNetworkOk())
        {
            return;
        }

        // DataInstance must be a RuneItemExchangeController, because the as cast leaves null
        // otherwise.
        var itemExchange = binding.DataInstance as RuneItemExchangeController;

        _masterItemExchange = itemExchange.CurItemExchange;
        if (_masterItemExchange != null)
        {
            ItemExchangeService.ExchangeResult rs = _itemExchangeService.ExchangeConfirm(_masterItemExchange.Id);
            // Only the diamond and gold shortage codes show a dialog. Any other failure returns
            // without a message.
            if (rs.result == BusinessResult.FAIL)
            {
                if (rs.errorCode == BusinessResult.ERROR_CODE_NOT_ENOUGH_DIAMOND)
                {
                    // The dialog callback switches to the diamond shop.
                    SceneManager.Instance.ShowMessageDialog(GameDefine.NOT_ENOUGH_DIAMOND_TICKET_EXCHANGE_MESSAGE, string.Empty, OnGoToDiamondShop);
                } else if (rs.errorCode == BusinessResult.ERROR_CODE_NOT_ENOUGH_GOLD)
                {
                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_NOT_ENOUGH_GOLD, null, GameDefine.NOT_ENOUGH_GOLD_TO_EXCHANGE_TICKET, string.Empty);
                }
                return;
            }

            // With a target monster, the results dialog's Yes runs the exchange here. Without one,
            // the user picks a monster in the next scene.
            if (isHaveMonster)
            {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MONSTER_ITEM_RESULTS, DialogContext.CreateCallBacks(OnClickYes, OnClickNo), _masterItemExchange, userMonster, false);
            }
            else
            {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MONSTER_ITEM_BATTLE_ENGRAVED, DialogContext.CreateCallBacks(OnClickOkExchangeRune), _masterItemExchange.MasterMonsterItem);
            }
        }
    }

    public void OnClickOkExchangeRune(params object[] args)
    {
        if (_masterItemExchange != null)
        {
            // Passes the clicked entry's item and the entry itself to the monster-select scene.
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_ITEM_SELECT_MONSTER, _masterItemExchange.MasterMonsterItem, _masterItemExchange);
        }
    }

    private void OnClickYes(params object[] args)
    {
        // Expects the dialog to return at least four arguments, with the fourth a bool that
        // chooses rune slot 1.
        var isRuneSlot1 = (bool)args[3];
        ExchangeRune(isRuneSlot1);
    }

    private void OnClickNo(params object[] args)
    {
    }

    private void ExchangeRune(bool isRuneSlot1)
    {
        ItemExchangeService itemExchangeService = SF.Get<ItemExchangeService>();
        // On success the scene switches, without adding history, to the monster's detail,
        // reloading the monster by id so the new rune shows. Rune shop is passed as the scene to
        // return to. On failure nothing happens.
        BusinessResult result = itemExchangeService.ProcessExchange(_masterItemExchange.Id, userMonster.Id, isRuneSlot1);
        if (result.result == BusinessResult.SUCCESS)
        {
            SceneManager.Instance.SwitchStateWithoutHistory(ContextEnum.SCENE_MONSTER_DETAIL, SF.Get<UserMonsterService>().FindById(userMonster.Id), ContextEnum.SCENE_RUNE_SHOP);
            // Clearing the flag means the next click goes through monster selection unless
            // PassParams sets a monster again.
            isHaveMonster = false;
        }
    }

    private void OnGoToDiamondShop(params object[] args)
    {
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_BUY_DIAMOND);
    }
}
