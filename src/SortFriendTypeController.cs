/*
 * Holds one sort option's SortType, set in the inspector, and an IsActive flag bound by name.
 * BeforeLoad switches the flag on before loading.
 */
using UnityEngine;

public class SortFriendTypeController : BaseContext
{
	[SerializeField]
	public UserFriendService.FriendSortEnum SortType;
    #region Datafield Binding
    [SerializeField]
    bool _isActive;

    public bool IsActive
    {
        get
        {
            return _isActive;
        }
        set
        {
            _isActive = value;
            NotifyProperty("IsActive", value);
        }
    }
    #endregion
    public override void BeforeLoad()
    {
        base.BeforeLoad();
        IsActive = true;
    }
}
