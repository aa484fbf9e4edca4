/*
 * Yes/no battery alert that dims the gacha text animation while shown and restores it on hide; Yes
 * returns 0 and No returns 1.
 */
using System;
using System.Collections;
using UnityEngine;

public class DialogBatteryAlertViewModel : DialogContext
{
	public DialogBatteryAlertViewModel()
	{
	}

	public override void BeforeShow()
	{
		base.BeforeShow();

		// Any exception from the lookup or the LWFObject call is swallowed, so a missing gacha
		// scene or component never stops the dialog from showing.
		try
		{
			GachaAniViewModel gachaAniViewModel = UnityEngine.Object.FindObjectOfType<GachaAniViewModel>();
			if (gachaAniViewModel != null)
			{
				gachaAniViewModel.gachaText_GO.GetComponent<LWFObject>().SetAlpha(0.1f);
			}
		}
		catch
		{
		}
	}

	public override void BeforeHide()
	{
		base.BeforeHide();

		try
		{
			GachaAniViewModel gachaAniViewModel = UnityEngine.Object.FindObjectOfType<GachaAniViewModel>();
			if (gachaAniViewModel != null)
			{
				// Back to full opacity, undoing the 0.1 alpha set in BeforeShow.
				gachaAniViewModel.gachaText_GO.GetComponent<LWFObject>().SetAlpha(1f);
			}
		}
		catch
		{
		}
	}

	public void OnYesBtnClick()
	{
		DialogCallBack(0);
	}

	public void OnNoBtnClick()
	{
		DialogCallBack(1);
	}

	/// <summary>
	/// Declared with new, so it hides the base method rather than overriding it; it marks the
	/// dialog as forced and uses sorting order 100 whatever value is passed.
	/// </summary>
	protected new virtual IEnumerator FixContext(int sortingOrder = 50)
	{
		base.IsForceDialog = true;
		return base.FixContext(100);
	}
}
