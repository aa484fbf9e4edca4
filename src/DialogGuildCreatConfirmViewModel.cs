/*
 * Confirmation dialog for guild mark changes. PassParams fills the condition text, an optional
 * mark icon and free flag, and picks the Blue and Red text pair matching the condition; OK and
 * Cancel report results 0 and 1.
 */
using UnityEngine;
using Foundation.Databinding.Model;
using AppData;
using static CommonObj;

public class DialogGuildCreatConfirmViewModel : DialogContext
{
    private string _condition;
    public string Condition
    {
        get { return _condition; }
        set
        {
            _condition = value;
            NotifyProperty("Condition", _condition);
        }
    }

    private string _icon;
    public string Icon
    {
        get
        {
            return _icon;
        }
        set
        {
            _icon = value;
            NotifyProperty("Icon", _icon);
        }
    }

    private bool _isFree;
    public bool IsFree
    {
        get { return _isFree; }
        set
        {
            _isFree = value;
            NotifyProperty("IsFree", _isFree);
        }
    }

    private string _blue;
    public string Blue
    {
        get { return _blue; }
        set
        {
            _blue = value;
            NotifyProperty("Blue", value);
        }
    }

    private string _red;
    public string Red
    {
        get { return _red; }
        set
        {
            _red = value;
            NotifyProperty("Red", value);
        }
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // Icon is cleared on each call, so a call without three arguments shows no stale mark.
        Icon = string.Empty;
        if (args != null && args.Length > 0)
        {
            Condition = args[0].ToString();
            // Only a three-argument call carries the mark id in args[1] and a bool in args[2]; a
            // non-bool args[2] throws on the cast.
            if(args.Length == 3)
            {
                Icon = SF.Get<GuildService>().GetGuildMark(args[1].ToString());
                IsFree = (bool)args[2];
            }
        }
        // A Condition matching none of the three keys, or one kept from an earlier call when no
        // arguments arrive, leaves Blue and Red as they were.
        if (Condition == GameDefine.GUILD_CHANGE_MARK_CONFIRM_FREE)
        {
            Blue = GameDefine.FIST_TIME_MARK_B;
            Red = GameDefine.FIST_TIME_MARK_R;
        }
        else if (Condition == GameDefine.GUILD_CHANGE_MARK_CONFIRM_NORMAN)
        {
            Blue = GameDefine.MARK_B;
            Red = GameDefine.MARK_R;
        }
        else if (Condition == GameDefine.NOT_ENOUGH_DIAMOND_CHANGE_MARK)
        {
            Blue = GameDefine.DIAMOND_B;
            Red = GameDefine.DIAMOND_R;
        }
    }

    public void OnClickOK()
    {
        DialogCallBack(0);
    }

    public void OnClickCancel()
    {
        DialogCallBack(1);
    }
}
