/*
 * Backs a data-bound panel that shows what one AwakeInfoChange brings. UpdateData is the only
 * entry point: it copies the change's stat gains as "+N" strings, its skill names and
 * descriptions, its flags and its unlockable skills into properties. Each setter raises
 * NotifyProperty, so the bound view refreshes field by field. Every call overwrites every
 * property, so reusing the panel for another change leaves nothing from the previous one.
 */
using AppData;
using Foundation.Databinding.Model;

/// <summary>
/// Panel of the awake screen that shows what the selected awake level brings to one form (evolution
/// or fusion, AwakeInfoChange): the stat gains, the new passive and special skill, an item unlock and
/// the skills that become learnable. Each part is shown only when it changes.
/// </summary>
public class AwakeInfo : ModuleContext
{
    /// <summary>
    /// Bound list of skills that become learnable. UpdateData clears and refills this same
    /// collection on each call rather than replacing it, so the object the view is bound to stays
    /// the same.
    /// </summary>
    public ObservableCollection<MasterSkill> ListActiveSkill = new ObservableCollection<MasterSkill>();

    private bool _isParamaterUp;
    public bool IsParamaterUp
    {
        get { return _isParamaterUp; }
        // Like every setter here, it notifies even when the value is unchanged, so each UpdateData
        // call raises every property.
        set
        {
            _isParamaterUp = value;
            NotifyProperty("IsParamaterUp", _isParamaterUp);
        }
    }

    private string _hp = string.Empty;
    public string HP
    {
        get { return _hp; }
        set
        {
            _hp = value;
            NotifyProperty("HP", _hp);
        }
    }

    private string _atk = string.Empty;
    public string ATK
    {
        get { return _atk; }
        set
        {
            _atk = value;
            NotifyProperty("ATK", _atk);
        }
    }

    private string _def = string.Empty;
    public string DEF
    {
        get { return _def; }
        set
        {
            _def = value;
            NotifyProperty("DEF", _def);
        }
    }

    private string _spd = string.Empty;
    public string SPD
    {
        get { return _spd; }
        set
        {
            _spd = value;
            NotifyProperty("SPD", _spd);
        }
    }

    private bool _isChangePassiveSkill;
    public bool IsChangePassiveSkill
    {
        get { return _isChangePassiveSkill; }
        set
        {
            _isChangePassiveSkill = value;
            NotifyProperty("IsChangePassiveSkill", _isChangePassiveSkill);
        }
    }

    private string _passiveSkillName = string.Empty;
    public string PassiveSkillName
    {
        get { return _passiveSkillName; }
        set
        {
            _passiveSkillName = value;
            NotifyProperty("PassiveSkillName", _passiveSkillName);
        }
    }

    private string _passiveSkillDescription = string.Empty;
    public string PassiveSkillDescription
    {
        get { return _passiveSkillDescription; }
        set
        {
            _passiveSkillDescription = value;
            NotifyProperty("PassiveSkillDescription", _passiveSkillDescription);
        }
    }

    private bool _isChangeSpecialSkill;
    public bool IsChangeSpecialSkill
    {
        get { return _isChangeSpecialSkill; }
        set
        {
            _isChangeSpecialSkill = value;
            NotifyProperty("IsChangeSpecialSkill", _isChangeSpecialSkill);
        }
    }

    private string _specialSkillName = string.Empty;
    public string SpecialSkillName
    {
        get { return _specialSkillName; }
        set
        {
            _specialSkillName = value;
            NotifyProperty("SpecialSkillName", _specialSkillName);
        }
    }

    private string _specialSkillDescription = string.Empty;
    public string SpecialSkillDescription
    {
        get { return _specialSkillDescription; }
        set
        {
            _specialSkillDescription = value;
            NotifyProperty("SpecialSkillDescription", _specialSkillDescription);
        }
    }

    private bool _isUnlockItem;
    public bool IsUnlockItem
    {
        get { return _isUnlockItem; }
        set
        {
            _isUnlockItem = value;
            NotifyProperty("IsUnlockItem", _isUnlockItem);
        }
    }

    private bool _isHaveUnlockSkill;
    public bool IsHaveUnlockSkill
    {
        get { return _isHaveUnlockSkill; }
        set
        {
            _isHaveUnlockSkill = value;
            NotifyProperty("IsHaveUnlockSkill", _isHaveUnlockSkill);
        }
    }

    public void UpdateData(AwakeInfoChange change)
    {
        // A null change is swapped for an empty AwakeInfoChange, so the panel is reset from that
        // object's answers instead of throwing.
        if (change == null)
        {
            change = new AwakeInfoChange();
        }

        IsParamaterUp = change.IsChangeParamaterUp();
        // Each stat goes through FormatGain, so a stat with zero gain becomes an empty string
        // rather than "+0".
        HP = FormatGain(change.HP);
        ATK = FormatGain(change.ATK);
        DEF = FormatGain(change.DEF);
        SPD = FormatGain(change.SPD);

        IsChangePassiveSkill = change.IsChangePassiveSkill();
        // IsChangePassiveSkill is set first because these lines read it. The skill object is
        // touched only when the flag is true.
        PassiveSkillName = IsChangePassiveSkill ? change.PassiveSkill.Title : string.Empty;
        PassiveSkillDescription = IsChangePassiveSkill ? change.PassiveSkill.Description : string.Empty;

        IsChangeSpecialSkill = change.IsChangeSpecialSkill();
        // Uses the same order for the special skill: the SpcialSkill object is read only when
        // IsChangeSpecialSkill is true.
        SpecialSkillName = IsChangeSpecialSkill ? change.SpcialSkill.Title : string.Empty;
        SpecialSkillDescription = IsChangeSpecialSkill ? change.SpcialSkill.Description : string.Empty;

        IsUnlockItem = change.IsChangeUnlockItem();

        ListActiveSkill.Clear();
        if (change.IsHaveUnlockSkill())
        {
            foreach (MasterSkill skill in change.ListActiveSkill)
            {
                ListActiveSkill.Add(skill);
            }
        }
        // Taken from the filled list, not from IsHaveUnlockSkill(). A change that reports
        // unlockable skills but lists none therefore still hides the section.
        IsHaveUnlockSkill = ListActiveSkill.Count > 0;
    }

    /// <summary>A gain shows as "+N"; no gain shows nothing.</summary>
    private static string FormatGain(long value)
    {
        // For example, 120 gives "+120" and 0 gives an empty string.
        return value != 0 ? "+" + value : string.Empty;
    }
}
