using UnityEngine;

/// <summary>
/// One entry of the skill jewel sort dialog's list, standing for a sort order. The chosen entry
/// has IsActive false (its button is drawn pressed); setting IsActive notifies any bound views.
/// </summary>
public class SortSkillTypeController : BaseContext
{
    [SerializeField]
    public UserSkillJewelService.SkillJewelSortEnum SortType;

    [SerializeField]
    private bool _isActive = true;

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
