/*
 * Shows the stamp exchange list and carries out exchanges. Opening the screen or calling Refresh
 * reloads the user info, keeps it current through a UserInfo listener, and refills the bound stamp
 * list one item per frame. A tap first asks the service to confirm the exchange and keeps the
 * result in a field; the Yes callback of the confirmation dialog later uses that result to process
 * the exchange and then refreshes.
 */
using System.Collections.Generic;
using System.Collections;
using Foundation.Databinding.Model;
using Foundation.Databinding.View;
using AppData;

public class SceneStampExchangeViewModel : SceneContext
{
    /// <summary>
    /// Set by OnClickStampExchange and read by OnClickYes, so only the latest confirmed tap is
    /// processed.
    /// </summary>
    StampService.ExchangeResult result;
    public ObservableCollection<MasterStamp> lstMasterStampExchange = new ObservableCollection<MasterStamp>();
    private StampService stampService = SF.Get<StampService>();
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
        // A fill that is still running is stopped first, so two fills never add to the same list.
        StopCoroutine("InitData");
        this.RegisterListener<UserInfo>(OnChangeUserInfo);
        UserInfo = SF.Get<UserInfoService>().FindOne();
        StartCoroutine("InitData"); 
    }


    public override void AfterHide()
    {
        base.AfterHide();
        // New stamps are saved as seen only when the next scene is neither this one nor the main
        // shop.
        if (SceneManager.Instance.NextState != ContextEnum.SCENE_STAMP_EXCHANGE
            && SceneManager.Instance.NextState != ContextEnum.SCENE_SHOP)
        {
            SceneManager.Instance.MainMenuViewModel.SaveNewStamp();
        }
    }

    /// <summary>
    /// Clears the list, then adds one stamp per frame; an empty result leaves the list empty.
    /// </summary>
    private IEnumerator InitData()
    {
        lstMasterStampExchange.Clear();
        List<MasterStamp> lst = this.stampService.GetShopStamp();
        for (var i = 0; i < lst.Count; i++)
        {
            this.lstMasterStampExchange.Add(lst[i]);
            yield return null;
        }
    }

    public void OnClickStampExchange(BindingContext itemExchange)
    {
        StampItemController curItem = itemExchange.DataInstance as StampItemController;
        result = stampService.ExchangeConfirm(curItem.CurMasterStamp.Id);
        // A failure with an error code other than the two handled here shows nothing.
        if (result.result == BusinessResult.FAIL)
        {
            if (result.errorCode == BusinessResult.ERROR_CODE_NOT_ENOUGH_DIAMOND)
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.NOT_ENOUGH_DIAMOND_TICKET_EXCHANGE_MESSAGE, string.Empty, this.OnGoToDiamondShop);
            }
            else if (result.errorCode == BusinessResult.ERROR_CODE_NOT_ENOUGH_GOLD)
            {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_NOT_ENOUGH_GOLD, null, new object[] { GameDefine.NOT_ENOUGH_GOLD_TO_EXCHANGE_TICKET, string.Empty });
            }
        }
        else
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_STAMP_EXCHANGE_CONFIRM, DialogContext.CreateCallBacks(new Callback(OnClickNo), new Callback(OnClickYes)), curItem.CurMasterStamp);
        }
    }

    public void OnChangeUserInfo(UserInfo change)
    {
        this.UserInfo = change;
    }

    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.SHOP;
        }
    }

    public void Refresh()
    {
        StopCoroutine("InitData");
        this.RegisterListener<UserInfo>(OnChangeUserInfo);
        UserInfo = SF.Get<UserInfoService>().FindOne();
        StartCoroutine("InitData");
    }

    public void OnGoToDiamondShop(params object[] args)
    {
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_BUY_DIAMOND);
    }

    public void OnClickNo(params object[] args)
    {
        
    }

    public void OnClickYes(params object[] args)
    {
        // Uses the ExchangeId kept from the last confirmation, then rebuilds the list through
        // Refresh and shows a success message.
        stampService.ProcessExchange(result.ExchangeId);
        this.RegisterListener<UserInfo>(OnChangeUserInfo);
        Refresh();
        SceneManager.Instance.ShowMessageDialog(GameDefine.EXCHANGE_SUCCESS, string.Empty);
    }

    public void OnClickEditStamp()
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_EDIT_STAMP);
    }
}
