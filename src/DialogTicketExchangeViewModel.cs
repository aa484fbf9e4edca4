/*
 * Confirmation dialog for buying a quest ticket pack. PassParams takes one MasterItemExchange and
 * fills the bound texts: the icon, the pack name with its quantity, how many of the ticket the
 * user owns, a title and price message chosen by price type, and an optional expiry. OnClickYES
 * reports 1 only when the network check passes and otherwise hides the dialog with no callback;
 * OnClickNO reports 0.
 */
using UnityEngine;

public class DialogTicketExchangeViewModel : DialogContext
{
	private string _title;

	private string _description;

	private string _message;

	private string _costChange;

	private string _iconImage;

	private string _ticketPacketName;

	private string _userOwnTicket;

	private AppData.MasterItemExchange _masterItemExchange;

	private string _expireDay;

	private bool _isShowExpireDetail;

	private TicketService ticketService = SF.Get<TicketService>();

	private AppData.UserQuestTicket curUserQuestTicket;

	public string Title
	{
		get
		{
			return _title;
		}
		set
		{
			_title = value;
			NotifyProperty("Title", value);
		}
	}

	public string Description
	{
		get
		{
			return _description;
		}
		set
		{
			_description = value;
			NotifyProperty("Description", value);
		}
	}

	public string Message
	{
		get
		{
			return _message;
		}
		set
		{
			_message = value;
			NotifyProperty("Message", value);
		}
	}

	public string CostChange
	{
		get
		{
			return _costChange;
		}
		set
		{
			_costChange = value;
			NotifyProperty("CostChange", value);
		}
	}

	public string IconImage
	{
		get
		{
			return _iconImage;
		}
		set
		{
			_iconImage = value;
			NotifyProperty("IconImage", value);
		}
	}

	public string TicketPacketName
	{
		get
		{
			return _ticketPacketName;
		}
		set
		{
			_ticketPacketName = value;
			NotifyProperty("TicketPacketName", value);
		}
	}

	public string UserOwnTicket
	{
		get
		{
			return _userOwnTicket;
		}
		set
		{
			_userOwnTicket = value;
			NotifyProperty("UserOwnTicket", value);
		}
	}

	public AppData.MasterItemExchange MasterItemExchange
	{
		get
		{
			return _masterItemExchange;
		}
		set
		{
			_masterItemExchange = value;
			NotifyProperty("MasterItemExchange", value);
		}
	}

	public string ExpireDay
	{
		get
		{
			return _expireDay;
		}
		set
		{
			_expireDay = value;
			NotifyProperty("ExpireDay", value);
		}
	}

	public bool IsShowExpireDetail
	{
		get
		{
			return _isShowExpireDetail;
		}
		set
		{
			_isShowExpireDetail = value;
			NotifyProperty("IsShowExpireDetail", value);
		}
	}

	public override void PassParams(params object[] args)
	{
		base.PassParams(args);
		// Any other argument count returns early, leaving the texts from the previous showing in
		// place.
		if (args == null || args.Length != 1)
		{
			return;
		}
		// A direct cast, so an argument of another type throws instead of giving null.
		MasterItemExchange = (AppData.MasterItemExchange)args[0];
		IconImage = MasterItemExchange.IconId;
		TicketPacketName = string.Format("{0} {1}枚", MasterItemExchange.Title, MasterItemExchange.Quantity);
		Description = MasterItemExchange.Description;
		UserOwnTicket = string.Format("{0}", GetUserTicket(MasterItemExchange.TicketId));
		if (MasterItemExchange.PriceType == PriceTypeEnum.DIAMOND)
		{
			Title = GameDefine.TITLE_EXCHANGE_TICKET_DIAMOND_CONFIRM;
			Message = string.Format(GameDefine.MESSAGE_EXCHANGE_TICKET_DIAMOND_CONFIRM, MasterItemExchange.Price);
		}
		else if (MasterItemExchange.PriceType == PriceTypeEnum.GOLD)
		{
			string priceText;
			// The 0,0 pattern pads to at least two digits, so prices below 10 are printed plainly:
			// 5 would otherwise show as 05, while 12500 shows as 12,500 under a culture that
			// groups with commas.
			if (MasterItemExchange.Price < 10)
			{
				priceText = MasterItemExchange.Price.ToString();
			}
			else
			{
				priceText = string.Format("{0:0,0}", MasterItemExchange.Price);
			}
			Title = GameDefine.TITLE_EXCHANGE_TICKET_GOLD_CONFIRM;
			Message = string.Format(GameDefine.MESSAGE_EXCHANGE_TICKET_GOLD_CONFIRM, priceText);
		}
		else if (MasterItemExchange.PriceType == PriceTypeEnum.HEROES_CHALLENGE_MEDAL)
		{
			Title = GameDefine.TITLE_EXCHANGE_TICKET_HC_MEDAL_CONFIRM;
			Message = string.Format(GameDefine.MESSAGE_EXCHANGE_TICKET_HC_MEDAL_CONFIRM, MasterItemExchange.Price);
		}
		// An ExpireTime of zero, or no master ticket, hides the expiry line; price types other
		// than the three above have already left Title and Message unchanged.
		if (MasterItemExchange.MasterTicket != null && MasterItemExchange.MasterTicket.ExpireTime != 0)
		{
			IsShowExpireDetail = true;
			ExpireDay = MasterItemExchange.MasterTicket.ExpireTime.ToString();
		}
		else
		{
			IsShowExpireDetail = false;
		}
	}

	public int GetUserTicket(string TicketID)
	{
		// Also keeps the found ticket in curUserQuestTicket; a ticket the user does not hold
		// counts as 0.
		curUserQuestTicket = ticketService.FindById(TicketID);
		if (curUserQuestTicket == null)
		{
			return 0;
		}
		return curUserQuestTicket.Quantity;
	}

	public void OnClickNO()
	{
		DialogCallBack(0);
	}

	public void OnClickYES()
	{
		// On a failed network check the dialog hides without reporting any result to the caller.
		if (!SceneManager.Instance.CheckNetworkOk())
		{
			Hide();
		}
		else
		{
			DialogCallBack(1);
		}
	}
}
