/*
 * Dialog for choosing how guild members are sorted. The SortGuild setter keeps IsDefault in step,
 * true only for LastLogin; buttons pick a mode by index, reset restores LastLogin, and change
 * returns the chosen mode as result 0.
 */
using UnityEngine;
using Foundation.Databinding.Model;
using AppData;
using static CommonObj;

public class DialogSortMemberGuildViewModel : DialogContext
{
    private SortGuild _sortGuild;
    public SortGuild SortGuild
    {
        get { return _sortGuild; }
        set
        {
            _sortGuild = value;
            // IsDefault is updated before SortGuild is announced, so bindings reading both see
            // matching values.
            CheckIsDefault();
            NotifyProperty("SortGuild", _sortGuild);
        }
    }

    private bool _isDefault;
    public bool IsDefault
    {
        get { return _isDefault; }
        set
        {
            _isDefault = value;
            NotifyProperty("IsDefault", value);
        }
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // Only a single argument, which must be a SortGuild, sets the initial mode.
        if (args != null && args.Length == 1)
        {
            this.SortGuild = (SortGuild)args[0];
        }
    }

    private void CheckIsDefault()
    {
        IsDefault = SortGuild == SortGuild.LastLogin;
    }

    /// <summary>
    /// Index map: 0 LastLogin, 1 CheckIn, 2 Join, 3 Rank, 4 Class, 5 GooJob; any other index
    /// changes nothing.
    /// </summary>
    public void OnClickSort(int _sortGuildType)
    {
        switch (_sortGuildType)
        {
            case 0:
                this.SortGuild = SortGuild.LastLogin;
                break;
            case 1:
                this.SortGuild = SortGuild.CheckIn;
                break;
            case 2:
                this.SortGuild = SortGuild.Join;
                break;
            case 3:
                this.SortGuild = SortGuild.Rank;
                break;
            case 4:
                this.SortGuild = SortGuild.Class;
                break;
            case 5:
                this.SortGuild = SortGuild.GooJob;
                break;
        }
    }

    public void OnclickResetSort()
    {
        this.SortGuild = SortGuild.LastLogin;
    }

    public void OnClickChange()
    {
        DialogCallBack(0, this.SortGuild);
    }
}
