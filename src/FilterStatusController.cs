/*
 * Filter toggle for one status type. Setting IsActive stores the flag and notifies "IsActive" to
 * bound views.
 */
using UnityEngine;
using Foundation.Databinding.Model;

public class FilterStatusController : BaseContext
{
    [SerializeField]
    public StatusTypeEnum SttType;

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
