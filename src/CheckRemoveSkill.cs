/*
 * Holds a bindable check state for a skill row, with its index and binding context. Setting
 * IsChecked always notifies the "IsChecked" binding.
 */
using Foundation.Databinding;
using Foundation.Databinding.View;
using UnityEngine;

public class CheckRemoveSkill : CommonModuleContext
{
    public BindingContext data;
    [SerializeField]
    private bool _isChecked;
    public int index;
    public bool IsChecked
    {
        get
        {
            return _isChecked;
        }
        set
        {
            _isChecked = value;
            NotifyProperty("IsChecked", value);
        }
    }
}
