using Foundation.Databinding.View;

/// <summary>
/// One row of the mission screen's pooled mission list (MissionViewModel.listPoolSnap). The pool hands each row its
/// MissionItemController through IBinding; the row is the BindingContext of its binders, through which
/// MissionViewModel and MissionItemController find the row of a mission (BindingContext.DataInstance).
/// </summary>
public class MissionBindingItem : BindingContext, IBinding
{
}
