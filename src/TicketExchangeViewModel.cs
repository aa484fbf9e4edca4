/*
 * Runs the ticket exchange shop screen. PassParams subscribes to user info changes, opens help on
 * a first visit and starts a coroutine that builds one TicketItemViewModel row per ticket exchange
 * offer. An exchange click asks the item exchange service to confirm and keeps the result in a
 * field. Failures for missing diamonds or gold show dialogs, while success opens a confirm dialog.
 * That dialog's accept callback processes the stored exchange id and refreshes every row's held
 * count.
 */
using System.Collections;
using System.Collections.Generic;
using AppData;
using Foundation.Databinding.Model;

public class TicketExchangeViewModel : SceneContext {
    private ItemExchangeService.ExchangeResult result;
    private UserInfo _userInfo;
    public ObservableCollection<TicketItemViewModel> listMasterItemExchange = new ObservableCollection<TicketItemViewModel>();
    private ItemExchangeService itemExchangeService = SF.Get<ItemExchangeService>();
    private UserPreferenceService preferenceService = SF.Get<UserPreferenceService>();

    public TicketExchangeViewModel() {}

    public UserInfo UserInfo {
        get { return _userInfo; }
        set {
            _userInfo = value;
            NotifyProperty("UserInfo", value);
        }
    }

    public override void BeforeLoad() {
        base.BeforeLoad();
    }

    public override void AfterHide() {
        base.AfterHide();
        // Leaving for any scene other than this one or the shop makes the main menu save the new
        // ticket state.
        if (SceneManager.Instance.NextState != ContextEnum.SCENE_EXCHANGE_TICKET
            && SceneManager.Instance.NextState != ContextEnum.SCENE_SHOP)
        {
            SceneManager.Instance.MainMenuViewModel.SaveNewTicket();
        }
    }

    public override void PassParams(params object[] args) {
        base.PassParams(args);
        
        RegisterListener<UserInfo>(OnChangeUserInfo);
        UserInfo = SF.Get<UserInfoService>().FindOne();

        // Removing the handler before adding it keeps a single subscription when PassParams runs
        // again.
        OnBtnHelpClick -= OnClickHelpBtn;
        OnBtnHelpClick += OnClickHelpBtn;

        // The help page opens automatically while the stored flag is false, which is also the
        // default when the key is absent.
        if (!preferenceService.GetBool(GameDefine.HELP_BOX_EXCHANGE_TICKET, false))
        {
            OnClickHelpBtn();
        }
        
        StartCoroutine("InitData");
    }

    IEnumerator InitData()
    {
        listMasterItemExchange.Clear();
        var ticketExchanges = itemExchangeService.GetListItem(ExchangeTypeEnum.TICKET);
        for (int i = 0; i < ticketExchanges.Count; i++) {
            var itemViewModel = new TicketItemViewModel(ticketExchanges[i]);
            listMasterItemExchange.Add(itemViewModel);
            // Yields after each row, so rows are added one per frame and a list of 8 offers takes
            // 8 frames.
            yield return null;
        }
    }

    public void OnChangeUserInfo(UserInfo change) {
        UserInfo = change;
    }

    protected override FooterButtonType ActiveFooterButton {
        get { return FooterButtonType.SHOP; }
    }
    
    public void OnClickExchange(Foundation.Databinding.View.BindingContext itemExchange) {
        TicketItemViewModel itemEx = itemExchange.DataInstance as TicketItemViewModel;

        result = itemExchangeService.ExchangeConfirm(itemEx.masterItemExchange.Id);
        // Failures with any other error code show nothing.
        if (result.result == BusinessResult.FAIL) {
            if (result.errorCode == BusinessResult.ERROR_CODE_NOT_ENOUGH_DIAMOND) {
                SceneManager.Instance.ShowMessageDialog(GameDefine.NOT_ENOUGH_DIAMOND_TICKET_EXCHANGE_MESSAGE,
                    string.Empty, OnGoToDiamondShop);
            }
            else if (result.errorCode == BusinessResult.ERROR_CODE_NOT_ENOUGH_GOLD) {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_NOT_ENOUGH_GOLD, null, GameDefine.NOT_ENOUGH_GOLD_TO_EXCHANGE_TICKET, string.Empty);
            }
        } else {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_TICKET_EXCHANGE_CONFIRM,
                DialogContext.CreateCallBacks(OnClickNo, OnClickYes), itemEx.masterItemExchange);
        }
    }
    public void OnClickNo(params object[] args) {

    }
    public void OnClickYes(params object[] args) {
        // Uses the exchange id from the result kept by the most recent OnClickExchange call.
        itemExchangeService.ProcessExchange(result.ExchangeId);
        RegisterListener<UserInfo>(OnChangeUserInfo);
        // Each row re-reads its held count and counts up toward the new value.
        foreach (var ticket in listMasterItemExchange) {
            ticket.Refresh();
        }
        SceneManager.Instance.ShowMessageDialog(GameDefine.EXCHANGE_SUCCESS, string.Empty, null);
    }

    public void OnGoToDiamondShop(params object[] args) {
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_BUY_DIAMOND);
    }

    public void OnClickHelpBtn()
    {
        // The web view URL combines the server address, the help page id and the common web
        // parameters.
        var param = $"{SettingHelper.SERVER_URL}/web/page?id={GameDefine.HELP_EXCHANGE_TICKET}&{SettingHelper.WebParam()}";
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_WEB_VIEW, null, HelpViewModel.WebStaticType.HelpExchangeTicket, param);
    }
}
