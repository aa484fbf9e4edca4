/*
 * Drives a three-slot looping banner carousel built on LoopScroll. Init binds the banner controls
 * once and loads the banner names. Each left or right change rotates the controls and recomputes
 * the indices. UpdateDataItem then fills the left, middle and right controls from listBanner.
 */
using System.Collections.Generic;
using UnityEngine;

public class LoopScrollViewBannerGacha : LoopScroll
{
    private bool init = false;

    public List<MultiGachaSkillBanner> listMultiGachaSkillBanner = new List<MultiGachaSkillBanner>();

    public List<string> listBanner = new List<string>();

    public void Init(List<string> list)
    {
        itemIndex = 1;
        // Controls are gathered only on the first call; later calls just reload data.
        if(!init)
        {
            init = true;
            GetAllControl();
            GetListItemControl(ref listMultiGachaSkillBanner);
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
            // A null or empty list leaves listBanner as it was.
            HaveOneItem(true);
        }
    }

    public override void ChangeLeftProcess()
    {
        base.ChangeLeftProcess();
        ChangeLeftItemControl(ref listMultiGachaSkillBanner);
        UpdateIndex(listBanner.Count);
    }

    public override void ChangeRightProcess()
    {
        base.ChangeRightProcess();
        ChangeRightItemControl(ref listMultiGachaSkillBanner);
        UpdateIndex(listBanner.Count);
    }

    public override void UpdateDataItem()
    {
        base.UpdateDataItem();
        if (listBanner != null && listBanner.Count > 0)
        {
            // Positions are 1-based, hence the minus one; with itemIndex 1 the middle control
            // shows listBanner[0]. Needs at least three controls.
            listMultiGachaSkillBanner[0].UpdateData(listBanner[itemLeftPos - 1]);
            listMultiGachaSkillBanner[1].UpdateData(listBanner[itemIndex - 1]);
            listMultiGachaSkillBanner[2].UpdateData(listBanner[itemRightPos - 1]);
        }
    }

}
