/*
 * Keeps per-user quest ticket balances together with per-day history rows that track how much of
 * each grant is left and when it expires. InsertTicket grants or spends tickets. Grants are merged
 * into the current day's history row, and spends are drawn from the rows that expire soonest
 * through GetNearestExpireTicket. CheckTicketHistoryNewDay runs once per day number. It marks
 * past-expiry rows as expired and removes their unspent balance from the ticket total.
 * ClearOldHistory caps the number of history rows per ticket.
 */
using System.Linq;
using System.Collections.Generic;
using AppData;

public class TicketService : DomainService<UserQuestTicket>
{
	private CRUD<UserArea>                 userAreaCrud;
	private CRUD<UserTicketHistory>             userTicketHistoryCrud;

	public TicketService()
	{
		this.fda = CRUDFactory.GetCRUDByModel<UserQuestTicket>();
		this.userAreaCrud = CRUDFactory.GetCRUDByModel<UserArea>();
		this.userTicketHistoryCrud = CRUDFactory.GetCRUDByModel<UserTicketHistory>();
	}
	
	/// <summary>
	/// A positive quantity grants tickets and a negative quantity spends them; the new total is
	/// checked before anything is saved.
	/// </summary>
	public virtual BusinessResult InsertTicket(string ticketId, int quantity)
	{
		BusinessResult result = new BusinessResult();
		
		UserQuestTicket ticketInfo = this.fda.FindById(ticketId);
		if (ticketInfo == null)
		{
			ticketInfo = new UserQuestTicket()
			{
				Id = ticketId,
				Quantity = 0
			};
		}

		ticketInfo.Quantity += quantity;
		// Spending more than the balance fails without saving, e.g. a balance of 2 with quantity
		// -3 gives -1.
		if (ticketInfo.Quantity < 0)
		{
			result.errorCode = BusinessResult.ERROR_CODE_NOT_ENOUGH_TICKET;
			result.errorMessage = BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_TICKET;
			result.result = BusinessResult.FAIL;
			return result;
		}

		// A balance of exactly zero expires the ticket's area through AreaService; this happens
		// before the master-ticket check below.
		if (ticketInfo.Quantity == 0)
		{
			AreaService areaService = SF.Get<AreaService>();
			areaService.ExpireAreaTicket(ticketId);
		}

		if (ticketInfo.MasterQuestTicket == null)
		{
			result.errorCode = BusinessResult.ERROR_CODE_TICKET_NOT_FOUND;
			result.errorMessage = BusinessResult.ERROR_MESSAGE_TICKET_NOT_FOUND;
			result.result = BusinessResult.FAIL;
			return result;
		}


		this.fda.Update (ticketInfo, null, null);

		// add to user ticket history
		int dayValue = (int) (TimeHelper.CurrentTimeStamp() / TimeHelper.MILISECOND_IN_DAY);
		// dayValue is a whole day number from integer division, so all times within the same day
		// map to one history row.
		if (quantity > 0)
		{
			// An expiry of 0 marks a row that never expires; such rows are skipped when spending
			// and expiring.
			int expireDay = 0;

			if (ticketInfo.MasterQuestTicket.ExpireTime > 0)
			{
				// expire day
				expireDay = dayValue + ticketInfo.MasterQuestTicket.ExpireTime;
			}

			UserTicketHistory ticketHistory = null;
			// At most one history row per ticket per receive day is looked up; later grants on
			// that day are merged into it.
			for (int i = 0; i < ticketInfo.ListTicketHistory.Count; i++)
			{
				if (ticketInfo.ListTicketHistory[i].ReceiveDate == dayValue)
				{
					ticketHistory = ticketInfo.ListTicketHistory[i];
					break;
				}
			}

			if (ticketHistory == null)
			{
				// add new
				UserTicketHistory experienceHistory = new UserTicketHistory()
				{
					TicketId = ticketId,
					Quantity = quantity,
					DecreaseQuantity = quantity,
					ReceiveDate = dayValue,
					ExpireDate = expireDay
				};

				this.userTicketHistoryCrud.Update(experienceHistory, null, null);

				// Trimming happens only when a new row is added, as merging leaves the row count
				// unchanged.
				this.ClearOldHistory(ticketInfo.Id);
			}
			else
			{
				ticketHistory.Quantity += quantity;
				ticketHistory.DecreaseQuantity += quantity;

				// A merged grant moves the whole row's expiry to the date computed for today's
				// grant.
				ticketHistory.ExpireDate = expireDay;

				this.userTicketHistoryCrud.Update(ticketHistory, null, null);
			}
		}
		else if (quantity < 0)
		{
			// Consumption is charged to unexpired rows in order of earliest expiry.
			// If no such row remains, the rest of the spend still stands but no history row records it.
			int remaining = -quantity;
			UserTicketHistory ticketExperienceBuy = this.GetNearestExpireTicket(ticketInfo);
			// Example: spending 5 against rows with 3 left (expiring day 10) and 4 left (day 12)
			// takes 3, then 2, leaving 2 on the day-12 row.
			while (ticketExperienceBuy != null && remaining > 0)
			{
				int take = System.Math.Min(remaining, ticketExperienceBuy.DecreaseQuantity);
				ticketExperienceBuy.DecreaseQuantity -= take;
				remaining -= take;
				this.userTicketHistoryCrud.Update (ticketExperienceBuy, null, null);
				ticketExperienceBuy = this.GetNearestExpireTicket(ticketInfo);
			}
		}
		
		// Every ticket-type area bound to this ticket is re-validated after the balance changes.
		List<UserArea> listDontValidateArea = new List<UserArea>();
		List<UserArea> listAreaUser = userAreaCrud.GetListAll();
		for (int i = 0; i < listAreaUser.Count; i++)
		{
			if (listAreaUser[i].MasterArea.AreaType == AreaTypeEnum.TICKET &&
				listAreaUser[i].MasterArea.TicketId == ticketId)
			{
				listDontValidateArea.Add(listAreaUser[i]);
			}
		}
		
		foreach (UserArea userAreid in listDontValidateArea)
		{
			SF.Get<AreaService>().ValidateArea(userAreid.Id);
		}
		
		result.result = BusinessResult.SUCCESS;
		
		UserDataSyncService.SyncForLogic(DataLogicType.TICKET_HISTORY);
		
		return result;
	}

	public MasterQuestTicket FindMasterTicket(string ticketId)
	{
		CRUD<MasterQuestTicket> CRUDMasterTicket = CRUDFactory.GetCRUDByModel<MasterQuestTicket>();
		MasterQuestTicket masterTicket = CRUDMasterTicket.FindById(ticketId);
		if (masterTicket != null)
		{
			return masterTicket;
		}
		return null;
	}

	public IEnumerable<UserQuestTicket> GetAllList()
	{
		// Only tickets with a positive balance and master data, ordered by ascending master
		// Priority.
		return (this.fda.GetListAll().Where(s => s.Quantity > 0 && s.MasterQuestTicket != null)).OrderBy(s => s.MasterQuestTicket.Priority);
	}
	
	public List<UserQuestTicket> GetAllListNoCondition()
	{
		return this.fda.GetListAll();
	}

	/// <summary>
	/// Returns only expiring rows (ExpireDate above 0) for the ticket, newest receive day first.
	/// </summary>
	public List<UserTicketHistory> GetListTicketHistoryById(string ticketId)
	{
		List<UserTicketHistory> history = new List<UserTicketHistory>();

		var listUserTicketHistory = userTicketHistoryCrud.GetListAll().OrderByDescending(m => m.ReceiveDate);

		foreach (UserTicketHistory ticketHistory in listUserTicketHistory)
		{
			if (ticketHistory.TicketId == ticketId && ticketHistory.ExpireDate > 0)
			{
				history.Add(ticketHistory);
			}
		}

		return history;
	}

	/// <summary>
	/// Keeps the newest rows up to the app-setting limit, or 100 when no setting row exists.
	/// </summary>
	public void ClearOldHistory(string ticketId)
	{
		List<UserTicketHistory> listHistory =  userTicketHistoryCrud.GetListAll().Where(s => s.TicketId == ticketId).OrderByDescending(m => m.ReceiveDate).ToList();
		int historyLimit = 100;
		if (CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne() != null)
		{
			historyLimit = CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne().LimitHistoryTicket;
		}
		if (listHistory.Count > historyLimit)
		{
			// Because the list is newest first, deleting from its end removes the oldest rows: 103
			// rows with a limit of 100 deletes the three oldest.
			int deleteCount = listHistory.Count - historyLimit;
			StorageHelper.Begin(true);
			for (int i = 0; i < deleteCount; i++)
			{
				this.userTicketHistoryCrud.Delete(listHistory[listHistory.Count - 1 - i]);
			}
			StorageHelper.Commit(true);
			UserDataSyncService.SyncForLogic(DataLogicType.TICKET_HISTORY);
		}
	}

	/// <summary>
	/// Picks the row with the earliest expiry among those that still have balance and expire today
	/// or later.
	/// </summary>
	public UserTicketHistory GetNearestExpireTicket(UserQuestTicket ticketInfo)
	{
		int dayValue = (int) (TimeHelper.CurrentTimeStamp() / TimeHelper.MILISECOND_IN_DAY);

		if (ticketInfo != null)
		{
			var sortedList = ticketInfo.ListTicketHistory.OrderBy(m => m.ExpireDate);
			foreach (UserTicketHistory ticketHistory in sortedList)
			{
				if (ticketHistory.DecreaseQuantity > 0 && ticketHistory.ExpireDate > 0 && ticketHistory.ExpireDate >= dayValue)
				{
					return ticketHistory;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Does nothing if this day number was already processed, so repeated calls on the same day
	/// have no effect.
	/// </summary>
	public void CheckTicketHistoryNewDay()
	{
		UserPreferenceService userPreferenceService = SF.Get<UserPreferenceService>();
		int lastTimeCheck = userPreferenceService.GetInt(GameDefine.CURRENT_DAY_CHECK_TICKET_HISTORY_ALREADY, 0);

		int dayValue = (int) (TimeHelper.CurrentTimeStamp() / TimeHelper.MILISECOND_IN_DAY);
		if (dayValue <= lastTimeCheck)
		{
			return;
		}

		List<UserQuestTicket> listUserTicket = fda.GetListAll();

		StorageHelper.Begin(true);

		for (int i = 0; i< listUserTicket.Count; i++)
		{
			List<UserTicketHistory> historyRemove = new List<UserTicketHistory>();
			List<UserTicketHistory> listTicketHistory = listUserTicket[i].ListTicketHistory;
			foreach (UserTicketHistory ticketHistory in listTicketHistory)
			{


				// Rows are collected first and changed in a second loop; a row counts as past
				// expiry once its ExpireDate is before today.
				if (!ticketHistory.IsExpired && ticketHistory.DecreaseQuantity >= 0 && ticketHistory.ExpireDate > 0 &&
				    ticketHistory.ExpireDate < dayValue)
				{
					historyRemove.Add(ticketHistory);
				}
			}

			foreach (UserTicketHistory ticketHistory in historyRemove)
			{
				// Unspent balance moves from Quantity into ExpireTicketCount only when both are
				// positive.
				if (listUserTicket[i].Quantity > 0 && ticketHistory.DecreaseQuantity > 0)
				{
					listUserTicket[i].Quantity = listUserTicket[i].Quantity - ticketHistory.DecreaseQuantity;

					// add to expire
					listUserTicket[i].ExpireTicketCount = listUserTicket[i].ExpireTicketCount + ticketHistory.DecreaseQuantity;
					fda.Update(listUserTicket[i], null, null);
				}
				// A row is flagged expired even when it had nothing left, so later runs skip it.
				ticketHistory.IsExpired = true;
				userTicketHistoryCrud.Update(ticketHistory, null, null);

				if (ticketHistory.DecreaseQuantity > 0)
				{
					TicketExpiredAction ticketExpiredAction =
						new TicketExpiredAction(listUserTicket[i].Id,  ticketHistory.DecreaseQuantity,  listUserTicket[i].Quantity, ticketHistory.ExpireDate);
					ActionWriter.InitWithAction(ticketExpiredAction).Write();
				}
			}
		}

		// The processed day is stored inside the same transaction as the expiry changes.
		userPreferenceService.SetInt(GameDefine.CURRENT_DAY_CHECK_TICKET_HISTORY_ALREADY, dayValue, null);

		StorageHelper.Commit(true);

		UserDataSyncService.SyncForLogic(DataLogicType.TICKET_HISTORY);
	}
	
	/// <summary>
	/// Sums only what GetAllList returns, so tickets without master data are not counted.
	/// </summary>
	public int CountAllTicket()
	{
		int total = 0;
		IEnumerable<UserQuestTicket> listTicket = GetAllList();
		foreach (UserQuestTicket t in listTicket)
		{
			total += t.Quantity;
		}
		return total;
	}

}
