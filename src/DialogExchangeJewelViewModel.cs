/*
 * Confirmation dialog for trading medals for an item. PassParams takes the exchange entry, loads
 * user info and builds a title from the price, the current balance and the balance after the
 * trade. Accept reports 0 and cancel reports 1.
 */
using UnityEngine;

public class DialogExchangeJewelViewModel : DialogContext
{
	private AppData.MasterItemExchange _masterItemExchange;

	private string _title;

	private AppData.UserInfo UserInfo;

	public AppData.MasterItemExchange ItemExchange
	{
		get
		{
			return this._masterItemExchange;
		}
		set
		{
			this._masterItemExchange = value;
			base.NotifyProperty<AppData.MasterItemExchange>("ItemExchange", value);
		}
	}

	public string Title
	{
		get
		{
			return this._title;
		}
		set
		{
			this._title = value;
			base.NotifyProperty<string>("Title", value);
		}
	}

	public override void PassParams(params object[] args)
	{
		base.PassParams(args);
		this.ItemExchange = (args[0] as AppData.MasterItemExchange);
		this.UserInfo = SF.Get<UserInfoService>().FindOne();
		if (this.ItemExchange != null)
		{
			int price = this.ItemExchange.Price;
			// Price types other than the two medal kinds leave Title unchanged.
			if (this.ItemExchange.PriceType == PriceTypeEnum.ARENA_MEDAL)
			{
				// The third value is balance minus price; for example, a price of 30 with 100
				// medals gives 70.
				this.Title = string.Format(GameDefine.TITLE_EXCHANGE_JEWEL, price, this.UserInfo.ArenaMedal, (int)this.UserInfo.ArenaMedal - price);
			}
			else if (this.ItemExchange.PriceType == PriceTypeEnum.HEROES_CHALLENGE_MEDAL)
			{
				this.Title = string.Format(GameDefine.TITLE_EXCHANGE_JEWEL_BY_HEROES_CHALLENGE_MEDAL, price, this.UserInfo.HeroesChallengeMedal, (int)this.UserInfo.HeroesChallengeMedal - price);
			}
		}
	}

	public void OnAcceptChange()
	{
		base.DialogCallBack(0, new object[0]);
	}

	public void OnCancelChange()
	{
		base.DialogCallBack(1, new object[0]);
	}
}
