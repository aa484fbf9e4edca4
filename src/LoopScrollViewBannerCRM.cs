/*
 * A looping banner carousel built on LoopScroll that drives three reusable ItemBannerCRM slots
 * (left, centre, right), plus a separate single slot when there is only one banner. Init chooses
 * the Main or One layout from the banner count and resets the position. The scroll overrides
 * rotate the slots and refresh the index, and UpdateDataItem fills each slot from listBanner.
 */
using AppData;
using System;
using System.Collections.Generic;
using UnityEngine;
public class LoopScrollViewBannerCRM : LoopScroll
{
	private bool init;

	public ItemBannerCRM ItemBannerCRM;

	public CanvasGroup Main;

	public CanvasGroup One;

	public List<ItemBannerCRM> listItemBannerCRM = new List<ItemBannerCRM>();

	public List<MasterBannerItem> listBanner = new List<MasterBannerItem>();

	public void Init(List<MasterBannerItem> list)
	{
		// The scroll position is 1-based: UpdateDataItem subtracts 1 from itemIndex, itemLeftPos
		// and itemRightPos to index listBanner.
		base.itemIndex = 1;
		// Control lookup runs only on the first Init, so later calls reuse the same three slots.
		if (!this.init)
		{
			this.init = true;
			this.GetAllControl();
			this.GetListItemControl<ItemBannerCRM>(ref this.listItemBannerCRM);
		}
		if (list != null && list.Count > 0)
		{
			if (list.Count == 1)
			{
				this.Main.gameObject.SetActive(false);
				this.One.gameObject.SetActive(true);
			}
			else
			{
				this.Main.gameObject.SetActive(true);
				this.One.gameObject.SetActive(false);
			}
			// The caller's list is kept by reference, so ClearCacheImage's Clear also empties the
			// caller's list.
			this.listBanner = list;
			this.HaveOneItem(this.listBanner.Count == 1);
			this.UpdateIndex(this.listBanner.Count);
			this.ResetAutoMove();
		}
		else
		{
			this.HaveOneItem(true);
		}
	}

	public override void ChangeLeftProcess()
	{
		base.ChangeLeftProcess();
		this.ChangeLeftItemControl<ItemBannerCRM>(ref this.listItemBannerCRM);
		this.UpdateIndex(this.listBanner.Count);
	}

	public override void ChangeRightProcess()
	{
		base.ChangeRightProcess();
		this.ChangeRightItemControl<ItemBannerCRM>(ref this.listItemBannerCRM);
		this.UpdateIndex(this.listBanner.Count);
	}

	public override void UpdateDataItem()
	{
		base.UpdateDataItem();
		if (this.listBanner != null && this.listBanner.Count > 0)
		{
			// Slot 0 shows the left neighbour, slot 2 the right neighbour and slot 1 the current
			// banner. For example, with 4 banners and itemIndex 1, slot 1 gets listBanner[0].
			if (this.listBanner.Count > 1)
			{
				this.listItemBannerCRM[0].UpdateData(this.listBanner[base.itemLeftPos - 1]);
				this.listItemBannerCRM[2].UpdateData(this.listBanner[base.itemRightPos - 1]);
				this.listItemBannerCRM[1].UpdateData(this.listBanner[base.itemIndex - 1]);
			}
			else if (this.listBanner.Count == 1)
			{
				this.ItemBannerCRM.UpdateData(this.listBanner[base.itemIndex - 1]);
			}
		}
	}

	/// <summary>
	/// Blanks every slot, drops each banner image from the texture cache by id and empties the
	/// list. Nothing happens when the list is already empty.
	/// </summary>
	public void ClearCacheImage()
	{
		if (this.listBanner != null && this.listBanner.Count > 0)
		{
			this.listItemBannerCRM[0].UpdateData(null);
			this.listItemBannerCRM[1].UpdateData(null);
			this.listItemBannerCRM[2].UpdateData(null);
			if (this.listBanner.Count == 1)
			{
				this.ItemBannerCRM.UpdateData(null);
			}
		}
		if (this.listBanner != null && this.listBanner.Count > 0)
		{
			for (int i = 0; i < this.listBanner.Count; i++)
			{
				TextureTipManager.Instance.ClearCacheById(this.listBanner[i].ImageId);
			}
			this.listBanner.Clear();
		}
	}
}
