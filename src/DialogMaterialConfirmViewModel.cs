/*
 * Confirmation dialog for exchanging a user material into another material. PassParams takes the
 * UserMaterial from args[0], looks up the target master material through its exchange id and
 * formats the intro text. Yes runs the exchange through MaterialService and returns 0, and No
 * returns 1 without changing anything.
 */
using Foundation.Databinding.View;
using UnityEngine;

public class DialogMaterialConfirmViewModel : DialogContext
{
    /// <summary>
    /// Resolved once when the component is created, and shared by PassParams and OnClickYesBtn.
    /// </summary>
    MaterialService materialService = SF.Get<MaterialService>();

    #region Binding Property

    [SerializeField]
    AppData.UserMaterial _userMaterial = new AppData.UserMaterial();

    public AppData.UserMaterial userMaterial
    {
        get { return _userMaterial; }
        set
        {
            _userMaterial = value;
            NotifyProperty("userMaterial", value);
        }
    }

    [SerializeField]
    AppData.MasterMaterial _exchangeMaterial = new AppData.MasterMaterial();

    public AppData.MasterMaterial ExchangeMaterial
    {
        get { return _exchangeMaterial; }
        set
        {
            _exchangeMaterial = value;
            NotifyProperty("ExchangeMaterial", value);
        }
    }

    [SerializeField]
    string _exchangeMaterialName = string.Empty;

    public string ExchangeMaterialName
    {
        get { return _exchangeMaterialName; }
        set
        {
            _exchangeMaterialName = value;
            NotifyProperty("ExchangeMaterialName", value);
        }
    }

    [SerializeField]
    string _introText = string.Empty;

    public string IntroText
    {
        get { return _introText; }
        set
        {
            _introText = value;
            NotifyProperty("IntroText", value);
        }
    }

    #endregion

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);

        // args[0] must be a UserMaterial with a MasterMaterial and ExchangeObj. Otherwise the next
        // line throws.
        userMaterial = args[0] as AppData.UserMaterial;
        ExchangeMaterial = materialService.FindMasterMaterial(userMaterial.MasterMaterial.ExchangeObj.Id);
        // Fills the format with the source title, the required count, the target title and a fixed
        // output quantity of "1".
        IntroText = string.Format(GameDefine.MATERIAL_INTRO_TEXT,
            userMaterial.MasterMaterial.Title, userMaterial.MasterMaterial.ExchangeObj.Number, ExchangeMaterial.Title, "1");
    }

    // OnClick YesBtn
    public void OnClickYesBtn()
    {
        // Exchanges before the callback, so the caller receiving 0 sees the updated materials.
        materialService.ProcessExchange(userMaterial);
        DialogCallBack(0);
    }

    public void OnClickNoBtn()
    {
        DialogCallBack(1);
    }
}
