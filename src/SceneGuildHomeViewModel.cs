/*
 * Guild home scene context with no behaviour of its own: its overrides only call the base
 * SceneContext methods, apart from marking the HOME footer button as active.
 */
using Foundation.Databinding.Model;
using UnityEngine;
using Foundation.Databinding.Components;

public class SceneGuildHomeViewModel : SceneContext
{
    #region Properties
    #endregion

    #region Constructors
    public SceneGuildHomeViewModel()
    {
    }
    #endregion

    #region Commands
    #endregion
    public override void BeforeLoad()
    {
        base.BeforeLoad();
    }
    #region overrides
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
    }

    #endregion

    #region WebApi calls
    #endregion

    #region Technical methods
    #endregion
    protected override FooterButtonType ActiveFooterButton
    {
        get { return FooterButtonType.HOME; }
    }
}
