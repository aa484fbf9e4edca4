/*
 * Holds banner view models for data binding. BannerItemViewModel stores a title and an image id by
 * key and raises a change notice on each set. BannerViewModel fetches the banner for the MY_PAGE
 * context before loading and keeps that banner's items in ListBannerItem.
 */
using System.Collections.Generic;
using Foundation.Databinding.Model;

/// <summary>
/// Model of thumbnail
/// </summary>

[BasicView]
public class BannerItemViewModel : CommonModuleContext
{
    [Show]
    public string Tittle
    {
        get
        {
            return GetValueAsString("Tittle");
        }
        set
        {
            SetValueAndNotify("Tittle", value);
        }
    }

    [Show]
    public long ImageId
    {
        get
        {
            return GetValueAsLong("ImageId");
        }
        set
        {
            SetValueAndNotify("ImageId", value);
        }
    }

    public BannerItemViewModel()
    {

    }
}

public class UIBannerItem : ObservableObject
{
}

[BasicView]
public class BannerViewModel : ModuleContext
{
    BannerService bannerService = SF.Get<BannerService>();
    public List<AppData.MasterBannerItem> ListBannerItem = new List<AppData.MasterBannerItem>();

    [Show]
    public string Tittle
    {
        get
        {
            return GetValueAsString("Tittle");
        }
        set
        {
            SetValueAndNotify("Tittle", value);
        }
    }

    public override void BeforeLoad()
    {
        base.BeforeLoad();
        // When no banner exists for this context, ListBannerItem keeps whatever it already held,
        // which is an empty list on first load.
        AppData.MasterBanner banner = bannerService.GetBannerInContext("MY_PAGE");
        if (banner != null)
        {
            ListBannerItem = banner.MasterBannerItemList;
        }
    }

    public void OnBannerItemClick()
    {
        // Only logs the tap and opens nothing.
        Logger.Log("on click banner", string.Empty, string.Empty);
    }
}
