/*
 * Shows a custom tutorial entry passed through PassParams, choosing the OK button or the Yes/No
 * pair. PassParams acts only when args has exactly two elements, a MasterCustomTutorial and a
 * bool; any other shape leaves earlier state unchanged. The tutorial step is recorded as finished
 * through CustomTutorialService both on the review click and again in BeforeHide, which also
 * restores the time scale through SceneManager.
 */
using System.Collections;
using AppData;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[BasicView]
public class DialogCustomTutorialViewModel : DialogTimeScaleContext
{
    public TextMeshProUGUI Title;
    public TextMeshProUGUI Description;
    public RawImage TutorialImage;
    public Button okBtn;

    public TextMeshProUGUI ButtonText;
    public GameObject ButtonOk;
    public GameObject ButtonYesNo;

    private MasterCustomTutorial _customTutorial;

    public MasterCustomTutorial CustomTutorial
    {
        get { return _customTutorial; }
        set
        {
            _customTutorial = value;
            NotifyProperty("CustomTutorial", _customTutorial);
        }
    }

    public override void PassParams(params object[] args)
    {
        if (args != null && args.Length == 2)
        {
            CustomTutorial = (MasterCustomTutorial)args[0];
            bool hasYesNo = (bool)args[1];

            // The two button groups are exclusive: true shows Yes/No and hides OK.
            ButtonOk.SetActive(!hasYesNo);
            ButtonYesNo.SetActive(hasYesNo);
        }
        
    }

    public override void BeforeHide()
    {
        base.BeforeHide();
        SceneManager.Instance.TimeScale();

        OnSaveStatus();
    }

    public void OnOKClick()
    {
        DialogCallBack(0);
    }

    public void OnReviewClick()
    {
        // The step is saved before the rating request; closing the dialog later calls OnSaveStatus
        // again.
        OnSaveStatus();
        AndroidInterface.Instance.RateApp();
    }

    private void OnSaveStatus()
    {
        if (CustomTutorial != null)
        {
            var customTutorialService = SF.Get<CustomTutorialService>();
            customTutorialService.FinishCustomTutorialStep(CustomTutorial.TutorialType);
        }
    }

    #region Fix Sorting Layer & Order
    /// <summary>
    /// The requested order is doubled, and a force dialog adds 10, so the default 50 gives 100, or
    /// 110 for a force dialog. The canvas order is only raised, never lowered; the sorting layer is
    /// set after waiting one frame.
    /// </summary>
    protected virtual IEnumerator FixContext(int sortingOrder = 50)
    {
        canvasGroup.alpha = 0;
        sortingOrder *= 2;                  // Nhằm đảm bảo dialog show ra luôn đè lên được các context khác
        yield return new WaitForEndOfFrame();
        canvas.overrideSorting = true;
        canvas.sortingLayerName = DIALOG_SORTING_LAYER_NAME;
        if (IsForceDialog)
            sortingOrder += 10;             // mức 1: nếu là ForceDialog thì +10
        if (canvas.sortingOrder < sortingOrder)
            canvas.sortingOrder = sortingOrder;
    }
    #endregion Fix Sorting Layer & Order
}
