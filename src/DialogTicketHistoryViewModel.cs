/*
 * Dialog showing one ticket's history and totals. PassParams clears the list, stops any earlier
 * fill, clears old history for the given ticket id and starts InitData, which adds one history
 * entry per frame. CountTicket then formats the title, quantity and expired count into
 * CurTicketInfo. Closing reports 0.
 */
using System.Collections;
using Foundation.Databinding.Model;
using UnityEngine;

public class DialogTicketHistoryViewModel : DialogContext
{
	[SerializeField]
	private string _curTicketInfo = string.Empty;

	private TicketService ticketService = new TicketService();

	public ObservableCollection<AppData.UserTicketHistory> lstUserTicketHistory = new ObservableCollection<AppData.UserTicketHistory>();

	[SerializeField]
	private string _ticketId = string.Empty;

	public string CurTicketInfo
	{
		get
		{
			return _curTicketInfo;
		}
		set
		{
			_curTicketInfo = value;
			NotifyProperty("CurTicketInfo", value);
		}
	}

	public string TicketId
	{
		get
		{
			return _ticketId;
		}
		set
		{
			_ticketId = value;
			NotifyProperty("TicketId", value);
		}
	}

	public override void BeforeShow()
	{
		base.BeforeShow();
	}

	public override void PassParams(params object[] args)
	{
		base.PassParams(args);
		lstUserTicketHistory.Clear();
		// Stopping by name matches the string form of StartCoroutine below, so a fill from a
		// previous ticket cannot keep adding to the list cleared above.
		StopCoroutine("InitData");
		if (args != null && args.Length > 0)
		{
			// A null first argument throws here.
			TicketId = args[0].ToString();
			if (!string.IsNullOrEmpty(TicketId))
			{
				ticketService.ClearOldHistory(TicketId);
				StartCoroutine("InitData");
			}
		}
		// Runs even when no arguments are given, and then uses the TicketId from the previous
		// call.
		CountTicket();
	}

	private IEnumerator InitData()
	{
		lstUserTicketHistory.Clear();
		System.Collections.Generic.List<AppData.UserTicketHistory> items = ticketService.GetListTicketHistoryById(TicketId);
		int i = 0;
		while (i < items.Count)
		{
			lstUserTicketHistory.Add(items[i]);
			// Yields after each add, so a history of 30 entries takes 30 frames to fill.
			yield return null;
			i++;
		}
	}

	public void CountTicket()
	{
		int quantity = 0;
		int expireTicket = 0;
		string title = string.Empty;
		AppData.UserQuestTicket userQuestTicket = ticketService.FindById(TicketId);
		// An unknown ticket shows an empty title and zero counts.
		if (userQuestTicket != null)
		{
			title = userQuestTicket.Title;
			quantity = userQuestTicket.Quantity;
			expireTicket = userQuestTicket.ExpireTicketCount;
		}
		CurTicketInfo = string.Format(GameDefine.TOTAL_USER_TICKET_INFO, title, quantity, expireTicket);
	}

	public void OnCloseDialog()
	{
		DialogCallBack(0);
	}
}
