/*
 * Bindable old and new value of one monster stat, plus a change label, each setter notifying bound
 * views.
 */
using UnityEngine;
using UnityEngine.UI;
using Foundation.Databinding;

public class MonsterAwakeInfor : ModuleContext {

    public MonsterAwakeInfor()
    {

    }

    private long _oldValue;
    public long OldValue
    {
        get { return _oldValue; }
        set
        {
            _oldValue = value;
            NotifyProperty("OldValue", _oldValue);
        }
    }

    private long _newValue;
    public long NewValue
    {
        get { return _newValue; }
        set
        {
            _newValue = value;
            NotifyProperty("NewValue", _newValue);
        }
    }

    private string _valueChange;
    public string ValueChange
    {
        get { return _valueChange; }
        set
        {
            _valueChange = value;
            NotifyProperty("ValueChange", _valueChange);
        }
    }


    /// <summary>
    /// A nonzero difference gives a label such as "(+150)" for 1200 to 1350; equal values give an
    /// empty label.
    /// </summary>
    public void UpdateData(long oldValue, long newValue)
    {
        OldValue = oldValue;
        NewValue = newValue;
        var change = newValue - oldValue;
        ValueChange = (change != 0) ? "(+" + change + ")" : string.Empty;
    }
}
