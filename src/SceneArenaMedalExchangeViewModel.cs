/*
 * Lists arena-medal exchange items and handles exchanging one. Each show reloads the item list
 * frame by frame and refreshes the user info that holds the medal balance. A tapped item is stored
 * in _masterItemExchange, which the confirm callbacks read to either open monster selection for a
 * rune item or run the exchange directly. On leaving for any scene other than this one or the
 * shop, the main menu's new-arena-medal state is saved.
 */
using Foundation.Databinding.Model;
using System.Collections;
using System.Collections.Generic;
using AppData;
using Foundation.Databinding.View;

public class SceneArenaMedalExchangeViewModel : SceneContext
{
	/// <summary>
	/// Item picked by the last tap. It is set before the confirm dialog opens and read by that
	/// dialog's callback.
	/// </summary>
	private MasterItemExchange _masterItemExchange;

	private UserInfo _userInfo;

	public ObservableCollection<MasterItemExchange> listMonsterItem = new ObservableCollection<MasterItemExchange>();

	private ItemExchangeService _itemExchangeService = SF.Get<ItemExchangeService> ();

	public UserInfo UserInfo
	{
		get{ return _userInfo; }
		set {
			_userInfo = value;
			NotifyProperty("UserInfo", value);
		}
	}
		
	protected override FooterButtonType ActiveFooterButton
	{
		get
		{
			return FooterButtonType.MONSTER;
		}
	}

	public override void BeforeShow ()
	{
		base.BeforeShow ();

		// Started by name so that StopCoroutine by name can end a previous run still filling the
		// list before a new run clears it.
		StopCoroutine ("InitData");
		StartCoroutine ("InitData");

		UserInfo = SF.Get<UserInfoService> ().FindOne();
	}
	public override void AfterHide ()
	{
		base.AfterHide ();
		if (SceneManager.Instance.NextState != ContextEnum.SCENE_ARENA_MEDAL_EXCHANGE
			&& SceneManager.Instance.NextState != ContextEnum.SCENE_SHOP) {
			SceneManager.Instance.MainMenuViewModel.SaveNewArenaMedal ();
		}
	}

	private IEnumerator InitData() {
		

		listMonsterItem.Clear ();

		List<MasterItemExchange> list = new List<MasterItemExchange> ();
		list = SF.Get<ItemExchangeService>().GetListArenaMedalItem();

		if (list != null) 
		{
			for (int i = 0; i < list.Count; i++) 
			{
				listMonsterItem.Add (list [i]);
				// One item is added per frame, which spreads the UI work over several frames.
				yield return null;
			}
		}
		yield return null;
	}

	public void OnClickMonsterItem(BindingContext binding)
	{
		if (!SceneManager.Instance.CheckNetworkOk ()) 
		{
			return;
		}

		MasterItemExchange masterItemExchange = binding.DataInstance as MasterItemExchange;
		_masterItemExchange = masterItemExchange;
       
        if (_masterItemExchange != null)
        {
            // The medal count is cast to int and compared with the item price; too few medals only
            // shows a message.
            if ((int)UserInfo.ArenaMedal < _masterItemExchange.Price)
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.GACHI_NOT_ENOUGH_ARENA_MEDAL_TITLE, GameDefine.GACHI_NOT_ENOUGH_ARENA_MEDAL_MSG);
            }
            else if (_masterItemExchange.IsRuneType)
            {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MONSTER_ITEM_BATTLE_ENGRAVED, DialogContext.CreateCallBacks(OnClickOkExchangeRune), _masterItemExchange.MasterMonsterItem);
            }
            else
            {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_EXCHANGE_JEWEL, DialogContext.CreateCallBacks(OnClickOkExchangeJewel), _masterItemExchange);
            }
        }
	}

	public void OnClickOkExchangeRune(params object[] args)
	{
		//Scene change
		if (_masterItemExchange != null) {
			SceneManager.Instance.SwitchStateWithRef (ContextEnum.SCENE_MONSTER_ITEM_SELECT_MONSTER,_masterItemExchange.MasterMonsterItem
				, _masterItemExchange);
		}
	}

	public void OnClickOkExchangeJewel(params object[] args)
	{
		if (_masterItemExchange != null) {
			// On success the user info is reloaded so the bound medal count shows the spent
			// medals. On failure nothing changes here.
			BusinessResult result = _itemExchangeService.ProcessExchange (_masterItemExchange.Id,string.Empty,true);
			if(result.result == BusinessResult.SUCCESS){
				SceneManager.Instance.ShowMessageDialog(GameDefine.EXCHANGE_JEWEL_SUCCESS, string.Empty);
				UserInfo = SF.Get<UserInfoService> ().FindOne ();
			}
		}
	}
}
