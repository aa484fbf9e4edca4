/*
 * Dialog showing a special reward image. PassParams takes the image id from a single-argument
 * call; when it matches the configured killer reward id, it shows the Ok button and plays its
 * sound. AfterShow runs a pending one-shot action, which AutoShowButton sets to reveal the button
 * two seconds after showing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogFistTimeSpecialRewardViewModel : DialogContext
{
	public Button okBtn;

	public AttachSound okButtonSound;

	/// <summary>
	/// Run once by AfterShow, then cleared.
	/// </summary>
	private Action afterShowTrigger;

	private string _imageID;

	public string ImageID
	{
		get
		{
			return this._imageID;
		}
		set
		{
			this._imageID = value;
			base.NotifyProperty<string>("ImageID", value);
		}
	}

	public override void PassParams(params object[] args)
	{
		base.PassParams(args);
		// Any other argument count leaves ImageID and the button untouched.
		if (args != null && args.Length == 1)
		{
			this.ImageID = (string)args[0];
			string killerRewardId = SF.Get<MasterAppSettingService>().GetConfig<AppData.CommonResource>().KillerRewardId;
			if (this.ImageID == killerRewardId)
			{
				this.okBtn.gameObject.SetActive(true);
				this.okButtonSound.Play(false);
			}
		}
	}

	public void OnClickOk()
	{
		base.DialogCallBack(0, new object[0]);
	}

	public override void AfterShow()
	{
		base.AfterShow();
		if (this.afterShowTrigger != null)
		{
			this.afterShowTrigger();
			this.afterShowTrigger = null;
		}
	}

	private void AutoShowButton()
	{
		this.okBtn.gameObject.SetActive(false);
		this.afterShowTrigger = delegate
		{
			RunUtil.RunAfter(this, 2f, delegate
            {
                this.okBtn.gameObject.SetActive(true);
                this.okButtonSound.Play(false);
            });
		};
	}
}
