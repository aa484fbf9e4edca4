/*
 * Picks the banners to show for a page context from the full MasterBanner list read through fda.
 * Each query applies the same gate: PageList contains the context, DeviceTypeList holds the
 * current device type or "ALL", TimeHelper.InDate accepts the start and end dates, UserArea is
 * null or active, and UserFilterService accepts the user filters. The queries differ only in
 * ordering and output. They return one lowest-Priority match, one highest-Priority match from a
 * manual scan, a sorted list, or one merged banner whose items are flattened while ListEndDate and
 * ListShowEndDate are refilled in step.
 */
using System.Collections.Generic;
using System.Linq;
using AppData;
using UnityEngine;

public class BannerService : DomainService <MasterBanner>
{
    /// <summary>
    /// Both lists start empty so the first GetListBannerInContext call can Clear them without a
    /// null check.
    /// </summary>
    public BannerService()
    {
        fda = CRUDFactory.GetCRUDByModel<MasterBanner>();
        ListEndDate = new List<long>();
        ListShowEndDate = new List<bool>();
    }

    /// <summary>
    /// Parallel to the merged MasterBannerItemList: entry k holds the EndDate (and, in the next
    /// list, the ShowTime) of the banner that item k came from. Both are rebuilt on every
    /// GetListBannerInContext call, so they are only meaningful after it.
    /// </summary>
    public List<long> ListEndDate;
    public List<bool> ListShowEndDate;

    /// <summary>
    /// Only ALL is read here, through its name text, which a banner lists to match any device.
    /// </summary>
    private enum DeviceType
    {
        ALL,
        IOS,
        ANDROID,
    }

    public MasterBanner GetListBannerInContext(string context)
    {
        UserFilterService userFilterService = SF.Get<UserFilterService>();

        // OrderBy is stable, so banners with equal Priority keep their stored order in the merged
        // item list.
        List<MasterBanner> listContext = fda.GetListAll()
            .Where(banner => banner.PageList.Contains(context))
            .Where(banner => (banner.DeviceTypeList.Contains(VersionControl.GetDeviceType().ToString()) || banner.DeviceTypeList.Contains(DeviceType.ALL.ToString())) && TimeHelper.InDate(banner.StartDate, banner.EndDate) &&
                             (banner.UserArea == null || banner.UserArea.IsActived) && userFilterService.CheckValidUser(banner.UserFilterList))
            .OrderBy(banner => banner.Priority)
            .ToList();

        ListEndDate.Clear();
        ListShowEndDate.Clear();

        List<MasterBannerItem> OutputListContext = new List<MasterBannerItem>();
        for (int i = 0; i < listContext.Count; i++)
        {
            OutputListContext.AddRange(listContext[i].MasterBannerItemList);
            // Adds one entry per item, not per banner. For example, banners with 3 and 2 items
            // give 5 items, with the first banner's EndDate repeated 3 times and then the second's
            // twice.
            for (int j = 0; j < listContext[i].MasterBannerItemList.Count; j++)
            {
                ListEndDate.Add(listContext[i].EndDate);
                ListShowEndDate.Add(listContext[i].ShowTime);
            }
        }

        // With no match the caller still gets a non-null banner with an empty item list and
        // default dates.
        MasterBanner masterBannerResult = new MasterBanner();
        masterBannerResult.MasterBannerItemList = new List<MasterBannerItem>();

        if (listContext.Count > 0)
        {
            masterBannerResult.MasterBannerItemList = OutputListContext;
            // The dates and ShowTime come from the lowest-Priority banner only; per-item values
            // live in the two parallel lists.
            masterBannerResult.StartDate = listContext[0].StartDate;
            masterBannerResult.EndDate = listContext[0].EndDate;
            masterBannerResult.ShowTime = listContext[0].ShowTime;
        }

        return masterBannerResult;
    }
    
    /// <summary>
    /// Returns only the lowest-Priority match, or null when nothing matches.
    /// </summary>
    public MasterBanner GetBannerInContext(string context)
    {
        List<MasterBanner> listAll = fda.GetListAll();
        UserFilterService userFilterService = SF.Get<UserFilterService>();

        // Same gate as the other queries. Ascending Priority plus FirstOrDefault keeps the lowest
        // value, and on ties the one stored first.
        return listAll.Where(banner => banner.PageList.Contains(context))
            .Where(banner => banner.DeviceTypeList.Contains(VersionControl.GetDeviceType().ToString()) || banner.DeviceTypeList.Contains(DeviceType.ALL.ToString()))
            .Where(banner => TimeHelper.InDate(banner.StartDate, banner.EndDate) && userFilterService.CheckValidUser(banner.UserFilterList) && (banner.UserArea == null || banner.UserArea.IsActived))
            .OrderBy(banner => banner.Priority)
            .FirstOrDefault();
    }
    public MasterBanner GetBannerAtFirst(string context)
    {
        UserFilterService userFilterService = SF.Get<UserFilterService>();
        // Starting at -1 means a banner whose Priority is -1 or lower is never picked.
        int currentPriority = -1;
        string deviceType = VersionControl.GetDeviceType().ToString();
        string deviceTypeAll = DeviceType.ALL.ToString();
        MasterBanner masterBanner = new MasterBanner();

        List<MasterBanner> listAll = fda.GetListAll();

        for (int i = 0, size = listAll.Count; i < size; i++)
        {
            // Only a strictly higher Priority replaces the current pick, so the scan returns the
            // highest-Priority match and, on ties, the first one in list order. For example,
            // priorities 2, 5, 5, 3 give the first 5. With no match the fresh empty MasterBanner
            // is returned, not null.
            if (listAll[i].Priority <= currentPriority)
            {
                continue;
            }

            if (!listAll[i].PageList.Contains(context))
            {
                continue;
            }

            if (!listAll[i].DeviceTypeList.Contains(deviceType) && !listAll[i].DeviceTypeList.Contains(deviceTypeAll))
            {
                continue;
            }

            if (!TimeHelper.InDate(listAll[i].StartDate, listAll[i].EndDate))
            {
                continue;
            }

            if (listAll[i].UserArea != null && !listAll[i].UserArea.IsActived)
            {
                continue;
            }

            if (!userFilterService.CheckValidUser(listAll[i].UserFilterList))
            {
                continue;
            }

            masterBanner = listAll[i];
            currentPriority = listAll[i].Priority;
        }

        return masterBanner;
    }

    public List<MasterBanner> GetListContext(string context)
    {
        UserFilterService userFilterService = SF.Get<UserFilterService>();

        // Highest Priority comes first. Ties are broken by the id converted through
        // PrimitiveHelper.StringToInt, ascending, so "10" sorts after "9" rather than before it.
        return fda.GetListAll()
            .Where(banner => banner.PageList.Contains(context))
            .Where(banner => (banner.DeviceTypeList.Contains(VersionControl.GetDeviceType().ToString()) || banner.DeviceTypeList.Contains(DeviceType.ALL.ToString())) && TimeHelper.InDate(banner.StartDate, banner.EndDate) &&
                             (banner.UserArea == null || banner.UserArea.IsActived) && userFilterService.CheckValidUser(banner.UserFilterList))
            .OrderByDescending(banner => banner.Priority)
            .ThenBy(banner => PrimitiveHelper.StringToInt(banner.GetId()))
            .ToList();
    }
}
