/*
 * Module view model that holds every diamond package sorted by ascending price. BeforeLoad reads
 * the full list through the CRUD for MasterDiamondPackage and sorts it in place. The other
 * lifecycle overrides and properties only defer to ModuleContext, so the sorted list is the only
 * state this class adds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Foundation.Databinding.View;
using AppData;

[BasicView]
public class ModuleBuyDiamondViewModel : ModuleContext
{
    /// <summary>
    /// The list starts empty so it is never null before BeforeLoad replaces it.
    /// </summary>
    public List<MasterDiamondPackage> DiamondPackages = new List<MasterDiamondPackage>();

    public ModuleBuyDiamondViewModel() {

    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
    }

    public override void BeforeLoad()
    {
        base.BeforeLoad();
        DiamondPackages = CRUDFactory.GetCRUDByModel<MasterDiamondPackage>().GetListAll();
        // List.Sort is not stable, so packages with equal prices may come out in any order.
        DiamondPackages.Sort(DiamonPackageCompare);
    }

    /// <summary>
    /// A negative result puts a before b. For prices 100 and 500 it returns -1, so the 100 package
    /// is listed first.
    /// </summary>
    private int DiamonPackageCompare(MasterDiamondPackage a, MasterDiamondPackage b)
    {
        return a.Price.CompareTo(b.Price);
    }

    public override void BeforeShow()
    {
        base.BeforeShow();        
    }

    public override void AfterShow()
    {
        base.AfterShow();       
    }

    public override void BeforeHide()
    {
        base.BeforeHide();
    }

    public override void AfterHide()
    {
        base.AfterHide();
    }

    public override void BeforeUnLoad()
    {
        base.BeforeUnLoad();
    }

    public override void AfterUnload()
    {
        base.AfterUnload();
    }

    public override bool IsCache
    {
        get
        {
            return base.IsCache;
        }
    }

    public override bool IsReadyHide
    {
        get
        {
            return base.IsReadyHide;
        }
    }

    public override bool IsReadyShow
    {
        get
        {
            return base.IsReadyShow;
        }
    }

    protected override IEnumerator ShowTransition()
    {
        yield return base.ShowTransition();
    }

    protected override IEnumerator HideTransition()
    {
        yield return base.HideTransition();
    }

    public override List<ContextEnum> HideModules()
    {
        return base.HideModules();
    }
}
