using UnityEngine;
using UnityEngine.UI;
using Foundation.Databinding;

public class MonsterEditSelectMonsterInTeam : ModuleContext {

    /// <summary>
    /// Monster detail info
    /// </summary>
    public MonsterDetailInfor monsterDetailInfo;

    /// <summary>
    /// Select or unselect
    /// </summary>
    private bool _isSelect;

    
    /// <summary>
    /// Is selected
    /// </summary>
    public bool IsSelect {
        get {
            return _isSelect;
        }

        set {
            _isSelect = value;

            // Raises the change notification after the field is stored, so bound views reading
            // IsSelect see the new value.
            NotifyProperty("IsSelect", value);
        }
    }
}
