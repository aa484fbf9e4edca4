/*
 * Shows the heroes challenge medal exchange list and carries out exchanges. BeforeShow restarts
 * InitData, which fills lstItemExchange from the item exchange service one item per frame, and
 * reloads UserInfo. PassParams registers a listener so later user info changes update the bound
 * property. Clicking an item checks the network and the medal balance, then opens a confirm dialog
 * chosen by exchange type. The dialog callback either exchanges the item stored in
 * _masterItemExchange or, for runes, moves on to monster selection. On hide, the new-medal record
 * is saved unless the next scene is the arena medal exchange or the shop.
 */
using AppData;
using Foundation.Databinding.Model;
using Foundation.Databinding.View;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SceneHeroesChallengeMedalExchangeViewModel : SceneContext
{
    /// <summary>
    /// Bound list of exchangeable items, refilled on every BeforeShow.
    /// </summary>
    public ObservableCollection<MasterItemExchange> lstItemExchange = new ObservableCollection<MasterItemExchange>();
    private AppData.UserInfo _userInfo;
    private MasterItemExchange _masterItemExchange;
    /// <summary>
    /// Resolved once when the object is created. The exchange callbacks use this instance, while
    /// InitData resolves the service again.
    /// </summary>
    private ItemExchangeService _itemExchangeService = SF.Get<ItemExchangeService>();

    public AppData.UserInfo UserInfo
    {
        get
        {
            return this._userInfo;
        }
        set
        {
            this._userInfo = value;
            NotifyProperty("UserInfo", value);
        }
    }

    /// <summary>
    /// This scene marks the MONSTER footer button as active.
    /// </summary>
    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.MONSTER;
        }
    }

    public void OnChangeUserInfo(UserInfo change)
    {
        UserInfo = change;
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // After this, each UserInfo change notification reaches OnChangeUserInfo and replaces the
        // bound UserInfo.
        this.RegisterListener(new CRUDOnChange<UserInfo>(OnChangeUserInfo)); 
    }

    /// <summary>
    /// Before show scene
    /// </summary>
    public override void BeforeShow()
    {
        base.BeforeShow();

        //List code
        StopCoroutine("InitData");
        StartCoroutine("InitData");
        //List code End

        //set value for userInfo
        UserInfo = SF.Get<UserInfoService>().FindOne();
    }

    /// <summary>
    /// After hide scene
    /// </summary>
    public override void AfterHide()
    {
        base.AfterHide();
        //save record new medal
        if(SceneManager.Instance.NextState != ContextEnum.SCENE_ARENA_MEDAL_EXCHANGE &&
            SceneManager.Instance.NextState != ContextEnum.SCENE_SHOP)
        {
             SceneManager.Instance.MainMenuViewModel.SaveNewHeroesChallengeMedal();
        }
       
    }

    private IEnumerator InitData()
    {
        // Cleared first so that showing the scene again does not duplicate items.
        lstItemExchange.Clear();
        List<AppData.MasterItemExchange> lstData = new List<AppData.MasterItemExchange>();
        lstData = SF.Get<ItemExchangeService>().GetListHeroesChallengeMedalItem();
        if (lstData != null)
        {
            for (int i = 0; i < lstData.Count; i++)
            {
                lstItemExchange.Add(lstData[i]);
                // One item per frame, so a long list is spread over several frames.
                yield return null;
            }
        }
        yield return null;

    }

    /// <summary>
    /// Chon monster item
    /// </summary>
    /// <param name="binding"></param>
    public void OnClickMonsterItem(BindingContext binding)
    {
        // Nothing happens without a network connection.
        if (!SceneManager.Instance.CheckNetworkOk())
            return;

        // The clicked row's data. Anything that is not a MasterItemExchange gives null and the
        // click is ignored.
        MasterItemExchange temp = binding.DataInstance as MasterItemExchange;
        this._masterItemExchange = temp;
        if (_masterItemExchange != null)
        {
            // A balance below the price shows the not-enough message and stops; an equal balance
            // is enough.
            if (UserInfo.HeroesChallengeMedal < this._masterItemExchange.Price)
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.NOT_ENOUGH_HEROES_CHALLENGE_MEDAL_TITLE, GameDefine.NOT_ENOUGH_HEROES_CHALLENGE_MEDAL_MSG);
                return;
            }
            if (_masterItemExchange.ExchangeItemType == ExchangeTypeEnum.RUNE)
            {
                // Runes and jewels pass their handler in the first callback slot, while tickets
                // and monster/material items pass it in the second. Other exchange types open no
                // dialog.
                SceneManager.Instance.ShowCustomDialog(
                    ContextEnum.DIALOG_MONSTER_ITEM_BATTLE_ENGRAVED,
                    DialogContext.CreateCallBacks(new Callback(OnClickOkExchangeRune)),
                    _masterItemExchange.MasterMonsterItem
                );
            }
            else if (_masterItemExchange.ExchangeItemType == ExchangeTypeEnum.JEWEL)
            {
                SceneManager.Instance.ShowCustomDialog(
                    ContextEnum.DIALOG_EXCHANGE_JEWEL,
                    DialogContext.CreateCallBacks(new Callback(OnClickOkExchangeJewel)),
                    _masterItemExchange);
            }
            else if (_masterItemExchange.ExchangeItemType == ExchangeTypeEnum.TICKET)
            {
                SceneManager.Instance.ShowCustomDialog(
                    ContextEnum.DIALOG_TICKET_EXCHANGE_CONFIRM,
                    DialogContext.CreateCallBacks(null, new Callback(OnClickOkExchangeTicket)),
                    _masterItemExchange);
            }
            else if (_masterItemExchange.ExchangeItemType == ExchangeTypeEnum.MONSTER || _masterItemExchange.ExchangeItemType == ExchangeTypeEnum.MATERIAL)
            {
                SceneManager.Instance.ShowCustomDialog(
                    ContextEnum.DIALOG_MONSTER_EXCHANGE_CONFIRM,
                    DialogContext.CreateCallBacks(null, new Callback(OnClickOkExchangeMonster)),
                    _masterItemExchange);
            }
        }
    }

    public void OnClickOkExchangeRune(params object[] args)
    {
        if(_masterItemExchange != null)
        {
            // The rune exchange is not processed here; it continues in the monster selection scene
            // with the item and the exchange record.
            SceneManager.Instance.SwitchStateWithRef(
                ContextEnum.SCENE_MONSTER_ITEM_SELECT_MONSTER,
                _masterItemExchange.MasterMonsterItem,
                _masterItemExchange);
        }
    }

    public void OnClickOkExchangeJewel(params object[] args)
    {
        if (_masterItemExchange != null)
        {
            // On success a message is shown and UserInfo is reloaded so the bound medal balance
            // updates. A failed result shows nothing here.
            BusinessResult exResult = _itemExchangeService.ProcessExchange(_masterItemExchange.Id, string.Empty, true);
            if(exResult.result == BusinessResult.SUCCESS)
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.EXCHANGE_JEWEL_SUCCESS, string.Empty);
                UserInfo = SF.Get<UserInfoService>().FindOne();
            }
        }
    }

    public void OnClickOkExchangeTicket(params object[] args)
    {
        if (_masterItemExchange != null)
        {
            // Same flow as the jewel exchange, with only the success message key changed.
            BusinessResult exResult = _itemExchangeService.ProcessExchange(_masterItemExchange.Id, string.Empty, true);
            if (exResult.result == BusinessResult.SUCCESS)
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.EXCHANGE_SUCCESS, string.Empty);
                UserInfo = SF.Get<UserInfoService>().FindOne();
            }
        }
    }

    public void OnClickOkExchangeMonster(params object[] args)
    {
        if (_masterItemExchange != null)
        {
            // Same flow again, for monster and material items.
            BusinessResult exResult = _itemExchangeService.ProcessExchange(_masterItemExchange.Id, string.Empty, true);
            if (exResult.result == BusinessResult.SUCCESS)
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.EXCHANGE_SUCCESS, string.Empty);
                UserInfo = SF.Get<UserInfoService>().FindOne();
            }
        }
    }
}
