using System.Collections.Generic;
using System.Linq;
using AppData;
using BriteLix;

/// <summary>
/// The news of the master data that this device may show now: its device type (or ALL) is listed,
/// and the current time is inside the news' dates.
/// </summary>
public class NewsService : DomainService<MasterNews>, IService
{
    public NewsService()
    {
        crud = CRUDFactory.GetCRUDByModel<MasterNews>();
    }

    public void Init()
    {
    }

    /// <summary>
    /// By priority (higher first), then newest start first. Never null.
    /// </summary>
    public List<MasterNews> GetAllNewsAvailable()
    {
        string device = VersionControl.GetDeviceType().ToString();
        string all = DeviceTypeEnum.ALL.ToString();
        List<MasterNews> news = crud.GetListAll() ?? new List<MasterNews>();
        return news
            .Where(n => n != null
                && (n.DeviceTypeList == null || n.DeviceTypeList.Count == 0 || n.DeviceTypeList.Contains(device) || n.DeviceTypeList.Contains(all))
                && TimeHelper.InDate(n.StartDate, n.EndDate))
            .OrderByDescending(n => n.Priority)
            .ThenByDescending(n => n.StartDate)
            .ToList();
    }
}
