/*
 * A message dialog that sets itself up with FixDialogContext(51) and closes through Hide when OK
 * is pressed.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Runtime.CompilerServices;
using Foundation.Databinding.Model;
using Foundation.Databinding;

public class DialogBlockInvited : DialogTimeScaleContext
{
    public DialogBlockInvited() {}

	protected override void FixDialog()
	{
		FixDialogContext(51);
	}
    public void OnClickOk()
    {
		Hide();
    }
}
