/*
 * Filter toggle for one attribute type. Setting IsActive stores the flag and notifies "IsActive"
 * to bound views.
 */
using UnityEngine;
using Foundation.Databinding.Model;

public class FilterElementController : BaseContext
{
    [SerializeField]
    public AttributeTypeEnum AttType;

    [SerializeField]
    private bool _isActive;

    public bool IsActive
    {
        get
        {
            return _isActive;
        }
        set
        {
            _isActive = value;
            NotifyProperty("IsActive", _isActive);
        }
    }
}
