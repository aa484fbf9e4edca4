/*
 * Scroller cell that points its BindingContext at the given RewardArenaPointController, so the
 * cell's bindings read from that controller.
 */
using UnityEngine;
using EnhancedUI.EnhancedScroller;
using Foundation.Databinding.View;

public class RewardPointView : EnhancedUI.EnhancedScroller.EnhancedScrollerCellView
{
    public BindingContext BindingContext;
    public void SetData (UI.RewardArenaPointController RewardArenaPointController) 
    {
        BindingContext.DataInstance = RewardArenaPointController;
    }
}
