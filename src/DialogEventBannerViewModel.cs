/*
 * Dialog view model for an event-area banner. PassParams reads an event type and, optionally, a
 * monster and an area name. It takes the banner id from the monster, fills Content from a format
 * string chosen by type, and sizes MainGroup. Properties notify the bound view through
 * NotifyProperty. Ok and cancel report results 0 and 1 through DialogCallBack.
 */
using System;
using UnityEngine;

public class DialogEventBannerViewModel : DialogContext
{
	private AppData.MasterMonster curMonster;

	[SerializeField]
	private string _bannerId = string.Empty;

	[SerializeField]
	private string _content = string.Empty;

	public DialogEventBannerViewModel.DialogEventType BoxType = DialogEventBannerViewModel.DialogEventType.UnlockEvent;

	public RectTransform MainGroup;

	private string _areaName = string.Empty;

	public string BannerId
	{
		get
		{
			return this._bannerId;
		}
		set
		{
			this._bannerId = value;
			base.NotifyProperty<string>("BannerId", value);
		}
	}

	public string Content
	{
		get
		{
			return this._content;
		}
		set
		{
			this._content = value;
			base.NotifyProperty<string>("Content", value);
		}
	}

	public override void PassParams(params object[] args)
	{
		base.PassParams(args);
		// args[0] must be a boxed DialogEventType. The monster and area name are read only when
		// more arguments follow; otherwise curMonster and _areaName keep their earlier values.
		this.BoxType = (DialogEventBannerViewModel.DialogEventType)args[0];
		if (args.Length > 1)
		{
			this.curMonster = (args[1] as AppData.MasterMonster);
			this._areaName = args[2].ToString();
		}
		if (this.curMonster != null)
		{
			this.BannerId = this.curMonster.StageBannerId;
		}
		// The panel defaults to 615x430, and only UnlockEvent enlarges it to 490 high.
		this.MainGroup.sizeDelta = new Vector2(615f, 430f);
		if (this.BoxType == DialogEventBannerViewModel.DialogEventType.UnlockEvent)
		{
			this.Content = string.Format(GameDefine.DIALOG_EVENT_BANNER_UNLOCKED_TYPE, this._areaName);
			this.MainGroup.sizeDelta = new Vector2(615f, 490f);
		}
		else if (this.BoxType == DialogEventBannerViewModel.DialogEventType.Single)
		{
			this.Content = string.Format(GameDefine.DIALOG_EVENT_BANNER_SINGLE_TYPE, this._areaName);
			// Single and Multi get their own text but are then folded into LockedEvent, so for the
			// four named values BoxType ends as LockedEvent or UnlockEvent.
			this.BoxType = DialogEventBannerViewModel.DialogEventType.LockedEvent;
		}
		else if (this.BoxType == DialogEventBannerViewModel.DialogEventType.Multi)
		{
			this.Content = string.Format(GameDefine.DIALOG_EVENT_BANNER_MULTI_TYPE, this._areaName);
			this.BoxType = DialogEventBannerViewModel.DialogEventType.LockedEvent;
		}
		else
		{
			this.Content = string.Format(GameDefine.DIALOG_EVENT_BANNER_LOCKED_TYPE, this._areaName);
		}
	}

	public void OnOkClick()
	{
		base.DialogCallBack(0, new object[0]);
	}

	public void OnCancelClick()
	{
		base.DialogCallBack(1, new object[0]);
	}


	public enum DialogEventType
	{
		Single,

		Multi,

		LockedEvent,

		UnlockEvent
	}
}
