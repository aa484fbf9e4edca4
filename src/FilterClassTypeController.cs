/*
 * Filter toggle for one class type string. Setting IsActive stores the flag and notifies bound
 * views.
 */
using UnityEngine;


public class FilterClassTypeController : BaseContext
{

    [SerializeField]
    public string ClassType;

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
