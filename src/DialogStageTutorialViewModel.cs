using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Foundation.Databinding.Model;
using AppData;
using UnityEngine.UI;
[BasicView]
public class DialogStageTutorialViewModel : DialogContext {
	public DialogStageTutorialViewModel()
        : base()
    {
    }
 
    /// <summary>
    /// This function will be call every time the screen which has attached this view model file is active (went through PassParams phase and data binding phase) "update bind"
    /// </summary>
    public override void PassParams(params object[] args)
    {

        if(args != null && args.Length == 2)
        {
        }
    }

    // Path: Prototype/ButtonList/ButtonOk

    /// <summary>
    /// Called when [o k click].
    /// </summary>
    public void OnOKClick()
    {
        DialogCallBack((int)(DialogEnum.OK));
    }
    /// <summary>
    /// Hides the dialog and waits one frame before setting sorting. The requested order is doubled,
    /// with 10 more for forced dialogs, and it is only ever raised, never lowered. For example 50
    /// gives 100, or 110 when forced.
    /// </summary>
    protected virtual IEnumerator FixContext(int sortingOrder = 50)
    {
        canvasGroup.alpha = 0.0f;
        sortingOrder = sortingOrder * 2;
        yield return new WaitForEndOfFrame();
        canvas.overrideSorting = true;
        canvas.sortingLayerName = DIALOG_SORTING_LAYER_NAME;
       
        if (IsForceDialog)
        {
            sortingOrder += 10;
        }
        if (canvas.sortingOrder < sortingOrder)
        {
            canvas.sortingOrder = sortingOrder;
        }
    }
}
