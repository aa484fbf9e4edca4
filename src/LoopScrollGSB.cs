/*
 * A carousel of score pages built on LoopScroll, with three item controls for the left, centre and
 * right pages. Init collects the controls once; each call then replaces the data and resets to the
 * first page. The left/right handlers rotate the controls before recomputing indices, and
 * UpdateDataItem maps the 1-based positions to listData entries.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LoopScrollGSB : LoopScroll
{
  
  	private bool init = false;

    public List<ItemGSB> listItemGSB = new List<ItemGSB>();
    public List<DataGSB> listData = new List<DataGSB>();

    public void Init(List<DataGSB> list)
    {
        // itemIndex is 1-based, so every Init starts from the first page.
        itemIndex = 1;

        if (!init)
        {
            init = true;
            GetAllControl();
            GetListItemControl(ref listItemGSB);
        }

        if (list != null && list.Count > 0)
        {
            listData = list;
            // A single page has no neighbours. A null or empty list keeps the previous listData
            // and shows a single item.
            HaveOneItem(listData.Count == 1);
            UpdateIndex(listData.Count);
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
        ChangeLeftItemControl(ref listItemGSB);
        UpdateIndex(listData.Count);
    }

    public override void ChangeRightProcess()
    {
        base.ChangeRightProcess();
        ChangeRightItemControl(ref listItemGSB);
        UpdateIndex(listData.Count);
    }

    public override void UpdateDataItem()
    {
        base.UpdateDataItem();
        if (listData != null && listData.Count > 0)
        {
            if (listData.Count > 1)
            {
                // Neighbours are filled only when there are two or more pages. Positions are
                // 1-based, hence the -1; the centre control always shows itemIndex.
                listItemGSB[0].UpdateData(listData[itemLeftPos - 1]);
                listItemGSB[2].UpdateData(listData[itemRightPos - 1]);
            }
            listItemGSB[1].UpdateData(listData[itemIndex-1]);
        }
    }
}
