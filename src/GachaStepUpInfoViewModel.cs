/*
 * Fills the text and badge of a step-up gacha panel and opens the step-up confirm dialog when
 * played. UpdateData stores the gacha and its current step from GachaService, and the click
 * handler relies on those stored values, so UpdateData must run first.
 */
using AppData;
using Foundation.Databinding.View;
using UnityEngine;

public class GachaStepUpInfoViewModel : ModuleContext
{
    public GameObject Bage4StarGacha;
    public MasterGacha MasterGacha;
    public MasterGacha MasterGachaStep;
    public SceneGachaViewModel SceneGachaViewModel;

    private string _stepProgress;
    private string _maxStep;
    private string _quanity;
    private string _price;

    public GachaStepUpInfoViewModel()
    {
    }

    public string StepProgress
    {
        get { return _stepProgress; }
        set
        {
            _stepProgress = value;
            this.NotifyProperty("StepProgress", _stepProgress);
        }
    }

    public string MaxStep
    {
        get { return _maxStep; }
        set
        {
            _maxStep = value;
            this.NotifyProperty("MaxStep", _maxStep);
        }
    }

    public string Quanity
    {
        get { return _quanity; }
        set
        {
            _quanity = value;
            this.NotifyProperty("Quanity", _quanity);
        }
    }

    public string Price
    {
        get { return _price; }
        set
        {
            _price = value;
            this.NotifyProperty("Price", _price);
        }
    }

    /// <summary>
    /// Both fields are overwritten before the checks. If any step-up data is missing, the method
    /// returns and the earlier texts stay shown.
    /// </summary>
    public void UpdateData(MasterGacha masterGacha)
    {
        MasterGacha = masterGacha;
        MasterGachaStep = SF.Get<GachaService>().GetGachaStep(MasterGacha);

        if (MasterGacha == null
            || MasterGachaStep == null
            || MasterGacha.UserGachaStepUp == null
            || MasterGacha.MasterGachaStepUp == null
            || MasterGacha.MasterGachaStepUp.StepInfoList == null)
        {
            return;
        }


        // Diamond steps show their own price. Other types show the formatted price of the step's
        // diamond package.
        if (MasterGachaStep.GachaPriceType == GachaPriceTypeEnum.DIAMOND)
        {
            Quanity = string.Format(GameDefine.QUANITY_GACHA_STEPUP_DIAMOND, MasterGachaStep.BatchQuantity);
            Price = string.Format(GameDefine.PRICE_GACHA_STEPUP_DIAMOND, MasterGachaStep.Price);
        }
        else
        {
            Quanity = string.Format(GameDefine.QUANITY_GACHA_STEPUP_PURCHASE, MasterGachaStep.BatchQuantity);
            Price = string.Format(GameDefine.PRICE_GACHA_STEPUP_PURCHASE, GUIUtils.FormatNumber(MasterGachaStep.DiamondPackage.Price));
        }

        // The badge is shown only for rare monster gacha steps.
        Bage4StarGacha.SetActive(MasterGachaStep.GachaType == GachaTypeEnum.RARE_MONSTER_GACHA);
        StepProgress = MasterGacha.UserGachaStepUp.GetCurrentStep().ToString();
        MaxStep = string.Format(GameDefine.STEP_INFO_GACHA_STEPUP, MasterGacha.UserGachaStepUp.GetMaxStep());
    }

    /// <summary>
    /// Does nothing while the gacha scene is switching gachas, when data is missing, or when the
    /// step-up has ended.
    /// </summary>
    public void OnClickPlayGachaStepUp()
    {
        if (SceneGachaViewModel.isClickChangeGacha)
            return;

        if (MasterGacha == null 
            || MasterGachaStep == null
            || MasterGacha.UserGachaStepUp == null 
            || MasterGacha.UserGachaStepUp.IsEnd == true)
        {
            return;
        }

        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CONFIRM_GACHA_STEPUP, null, MasterGacha);
    }
}
