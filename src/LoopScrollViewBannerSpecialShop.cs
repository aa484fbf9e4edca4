using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The looping banner strip at the top of the special shop: three banner slots slide left and
/// right over the list of banner image ids, as in the gacha banner strip.
/// </summary>
public class LoopScrollViewBannerSpecialShop : LoopScroll
{
    private bool init = false;

    public List<MultiGachaSkillBanner> listBannerItem = new List<MultiGachaSkillBanner>();

    public List<string> listBanner = new List<string>();

    public void Init(List<string> list)
    {
        // Positions are 1-based, since lookups subtract one. Each call resets to the first banner.
        itemIndex = 1;
        if (!init)
        {
            init = true;
            GetAllControl();
            GetListItemControl(ref listBannerItem);
        }
        if (list != null && list.Count > 0)
        {
            listBanner = list;
            HaveOneItem(listBanner.Count == 1);
            UpdateIndex(listBanner.Count);
            ResetAutoMove();
        }
        else
        {
            HaveOneItem(true);
        }
    }

    public override void ChangeLeftProcess()
    {
        base.ChangeLeftProcess();
        ChangeLeftItemControl(ref listBannerItem);
        UpdateIndex(listBanner.Count);
    }

    public override void ChangeRightProcess()
    {
        base.ChangeRightProcess();
        ChangeRightItemControl(ref listBannerItem);
        UpdateIndex(listBanner.Count);
    }

    public override void UpdateDataItem()
    {
        base.UpdateDataItem();
        if (listBanner != null && listBanner.Count > 0 && listBannerItem.Count >= 3)
        {
            listBannerItem[0].UpdateData(listBanner[itemLeftPos - 1]);
            listBannerItem[1].UpdateData(listBanner[itemIndex - 1]);
            listBannerItem[2].UpdateData(listBanner[itemRightPos - 1]);
        }
    }

    /// <summary>
    /// Frees each banner's cached image by id, then clears the list so nothing is shown.
    /// </summary>
    public void ClearCacheImage()
    {
        if (listBanner != null)
        {
            for (int i = 0; i < listBanner.Count; i++)
            {
                TextureManager.Instance.ClearCacheById(listBanner[i]);
            }
            listBanner.Clear();
        }
    }
}
