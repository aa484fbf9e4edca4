/*
 * Diamond shortage notice: Yes switches to the diamond purchase scene and hides; Cancel only
 * hides.
 */
using UnityEngine;

public class DialogGachaRareNotEnoughDiamondViewModel : DialogContext
{

	public DialogGachaRareNotEnoughDiamondViewModel()
	{

	}

	public void OnClickYes()
	{
		SceneManager.Instance.SwitchState(ContextEnum.SCENE_BUY_DIAMOND);
		this.Hide();
	}

	public void OnClickCancel()
	{
		this.Hide();
	}
}
