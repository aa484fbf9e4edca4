/*
 * Builds the material box screen's bound list by pairing every master material, read through the
 * CRUD factory and sorted by numeric id, with the player's owned quantity from MaterialService,
 * which defaults to zero when the player owns none. UserMaterialDetails is the row object the list
 * binds to, and it exposes trade checks and a formatted count. Tapping a row opens either an
 * exchange confirmation or a not-enough dialog. A confirmed exchange rebuilds the list from fresh
 * quantities and then shows a success dialog. Trade mode is reset on show and on hide, and is
 * flipped only through a reload.
 */
using Foundation.Databinding.Model;
using System;
using System.Collections.Generic;
using Foundation.Databinding.View;
using AppData;

namespace AppData
{
    public class UserMaterialDetails
    {
        public string Id { get; internal set; }

        public int Quantity { get; internal set; }

        public int QuantityToTrade { get; internal set; }

        public string IconId { get; internal set; }

        public string Title { get; internal set; }

        /// <summary>
        /// True when the owned count covers the exchange cost. For example, Quantity 12 against
        /// QuantityToTrade 10 gives true, while 9 gives false.
        /// </summary>
        public bool CanTrade
        {
            get
            {
                return Quantity >= QuantityToTrade;
            }
        }

        /// <summary>
        /// Unlike CanTrade, this ignores quantity and asks the master data whether the material has
        /// an exchange target. An exchange id of "0" means there is none, and an unknown material
        /// id gives false.
        /// </summary>
        public bool IsCanTrade
        {
            get
            {
                MasterMaterial mm = SF.Get<MaterialService>().FindMasterMaterial(Id);
                return mm != null && mm.ExchangeObj.Id != "0";
            }
        }

        /// <summary>
        /// Counts at or above GameDefine.MAX_MATERIAL are shown as that cap. Zero has its own
        /// branch because the "0,0" pattern prints at least two digits. With comma grouping, 1234
        /// becomes "1,234".
        /// </summary>
        public string QuantityForBinding
        {
            get
            {
                if (Quantity >= GameDefine.MAX_MATERIAL)
                {
                    return String.Format("{0:0,0}",GameDefine.MAX_MATERIAL);
                }
                else if (Quantity == 0)
                {
                    return "0";
                }
                else
                {
                    return String.Format("{0:0,0}", Quantity);
                }
            }
        }
    }
}

public class MaterialBoxController : SceneContext
{
    /// <summary>
    /// Backing field for IsTradeMode. Setting the property instead of this field also notifies the
    /// view and drives the tween.
    /// </summary>
    private bool _isTradeMode = false;

    /// <summary>
    /// Set by OnMaterialClick and passed to each dialog opened afterwards, including the success
    /// dialog from OnExchangeConfirm.
    /// </summary>
    private AppData.UserMaterial curMaterial;

    public ObservableCollection<AppData.UserMaterialDetails> MaterialList = new ObservableCollection<AppData.UserMaterialDetails>();
    public List<AppData.MasterMaterial> masterMaterial = new List<AppData.MasterMaterial>();
    public List<AppData.UserMaterial> userMaterial = new List<AppData.UserMaterial>();

    MaterialService materialService = SF.Get<MaterialService>();
    UserPreferenceService preferenceService = SF.Get<UserPreferenceService>();

    protected override FooterButtonType ActiveFooterButton { get { return FooterButtonType.MONSTER; } }

    public bool IsTradeMode
    {
        get
        {
            return _isTradeMode;
        }
        set
        {
            _isTradeMode = value;
            // Besides notifying bindings, the setter plays the "textpushmaterial" tween when
            // entering trade mode and stops it when leaving, so each mode change should go through
            // here.
            NotifyProperty("IsTradeMode", value);

            if(value)
            {
                TweenMaterialManager.Instance.PlayTweenByName("textpushmaterial");
            }
            else
            {
                TweenMaterialManager.Instance.StopTweenByName("textpushmaterial");
            }
        }
    }
    public override void BeforeLoad()
    {
        base.BeforeLoad();
        materialService.CheckListMaterial();
    }
    public override void PassParams(params object[] args)
    {
        // Removing the handler before adding it keeps the help handler subscribed once, even when
        // PassParams runs repeatedly.
        this.OnBtnHelpClick -= OnClickHelpButton;
        this.OnBtnHelpClick += OnClickHelpButton;

        // Opens the help page automatically while the HELP_BOX_MATERIAL preference is not set.
        if (!preferenceService.GetBool(GameDefine.HELP_BOX_MATERIAL))
        {
            OnClickHelpButton();
        }

        base.PassParams(args);
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        // Each show starts outside trade mode and rebuilds the list from scratch, so rows never
        // pile up across visits.
        IsTradeMode = false;
        MaterialList.Clear();
        CRUD<AppData.MasterMaterial> crud = CRUDFactory.GetCRUDByModel<AppData.MasterMaterial>();
        masterMaterial = crud.GetListAll();

        userMaterial = materialService.GetListMaterials();
        // Sorting happens only here. OnExchangeConfirm reuses this already-sorted list.
        masterMaterial.Sort(CompareMaterialId);

        foreach (AppData.MasterMaterial m in masterMaterial)
        {
            UserMaterialDetails entity = new UserMaterialDetails();
            entity.Id = m.Id;
            entity.IconId = m.IconId;
            entity.Title = m.Title;
            entity.QuantityToTrade = m.ExchangeObj.Number;

            int quantity = 0;

            // Linear lookup of the owned entry. The first match wins, and a material with no entry
            // keeps quantity 0.
            foreach (AppData.UserMaterial um in userMaterial)
            {
                if (um.Id == m.Id)
                {
                    quantity = um.Quantity;
                    break;
                }
            }

            entity.Quantity = quantity;
            MaterialList.Add(entity);
        }

        NotifyProperty("MaterialList", MaterialList);
    }

    public override void AfterHide()
    {
        base.AfterHide();
        // Leaving the screen drops trade mode, which also stops the tween.
        IsTradeMode = false;
    }

    /// <summary>
    /// Compares ids as integers so "9" sorts before "10". Ids that are not numeric strings make
    /// Convert.ToInt32 throw.
    /// </summary>
    private static int CompareMaterialId(AppData.MasterMaterial a, AppData.MasterMaterial b)
    {
        return Convert.ToInt32(a.Id).CompareTo(Convert.ToInt32(b.Id));
    }

    public void OnClickHelpButton()
    {
        string url = string.Format("{0}/web/page?id={1}&{2}",SettingHelper.SERVER_URL, GameDefine.HELP_MATERIAL,SettingHelper.WebParam());
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_WEB_VIEW, null, HelpViewModel.WebStaticType.HelpMaterial, url);
    }

    public void OnMaterialClick(BindingContext data)
    {
        UserMaterialDetails entity = data.DataInstance as UserMaterialDetails;
        MasterMaterial masterMaterial = materialService.FindMasterMaterial(entity.Id);
        curMaterial = materialService.FindById(entity.Id);

        // The confirmation dialog needs a confirm entry, an owned count at least its exchange
        // cost, and a real exchange target whose id is not empty and not "0". With a cost of 10,
        // owning 12 confirms, while owning 7 falls through to the NG dialog, which only needs the
        // real target. A material without a target opens nothing.
        UserMaterial confirmMaterial = materialService.GetConfirmMaterial(entity.Id);

        //Check material can find exhange obj
        if (confirmMaterial != null && 
            curMaterial.Quantity >= confirmMaterial.MasterMaterial.ExchangeObj.Number && 
            masterMaterial.ExchangeObj != null && 
            !string.IsNullOrEmpty(masterMaterial.ExchangeObj.Id) &&
            masterMaterial.ExchangeObj.Id != "0"
            ) //Open confirmation dialog
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MATERIAL_CONFIRM,
                DialogContext.CreateCallBacks(OnExchangeConfirm, OnExchangeCancel), curMaterial);
        }
        else if (masterMaterial.ExchangeObj != null && 
            !string.IsNullOrEmpty(masterMaterial.ExchangeObj.Id) &&
            masterMaterial.ExchangeObj.Id != "0")
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MATERIAL_NG, DialogContext.CreateCallBacks(OnNgMaterial), curMaterial);
        }
    }

    /// <summary>
    /// Runs as the confirm dialog's callback. It rebuilds the rows the same way as BeforeShow, but
    /// from the cached master list and fresh owned quantities.
    /// </summary>
    public void OnExchangeConfirm(params object[] args)
    {
        //Process to refresh material
        MaterialList.Clear();

        userMaterial = materialService.GetListMaterials();

        foreach (AppData.MasterMaterial m in masterMaterial)
        {
            UserMaterialDetails entity = new UserMaterialDetails();
            entity.Id = m.Id;
            entity.IconId = m.IconId;
            entity.Title = m.Title;
            entity.QuantityToTrade = m.ExchangeObj.Number;

            int quantity = 0;

            foreach (AppData.UserMaterial um in userMaterial)
            {
                if (um.Id == m.Id)
                {
                    quantity = um.Quantity;
                    break;
                }
            }

            entity.Quantity = quantity;
            MaterialList.Add(entity);
        }

        NotifyProperty("MaterialList", MaterialList);

        //Popup dialog notice success
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MATERIAL_EXCHANGE_SUCCESS,
            DialogContext.CreateCallBacks(OnExchangeMaterialSuccess), curMaterial);
    }

    public void OnExchangeCancel(params object[] args)
    {

    }

    public void OnNgMaterial(params object[] args)
    {

    }

    public void OnExchangeMaterialSuccess(params object[] args)
    {

    }

    /// <summary>
    /// Only requests a reload. The actual toggle of trade mode happens in OnReloadHide.
    /// </summary>
    public void ChangeTradeMode()
    {
        Reload();
    }

    public override void OnReloadHide(params object[] args)
    {
        // Flips the mode during the reload's hide step, so each ChangeTradeMode switches between
        // trade and normal views.
        IsTradeMode = !IsTradeMode;
    }

    public override void OnReloadShow(params object[] args)
    {
        
    }

}
