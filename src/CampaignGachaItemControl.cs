/*
 * Holds the bindable state of one campaign gacha day slot: whether it shows as got, locked or
 * framed, and its icon id. The 5-day campaign dialog calls UpdateData once per day index to
 * refresh every slot.
 */
using UnityEngine;

public class CampaignGachaItemControl : ModuleContext {

    private bool _isShowGet;
    public bool IsShowGet {
        get {
            return _isShowGet;
        }
        set {
			_isShowGet = value;
			// The notify key must match the property name the view binds to; the setter notifies
			// on every assignment, even when the value is unchanged.
			NotifyProperty("IsShowGet", value);
        }
    }
    private bool _isShowLock;
    public bool IsShowLock {
        get {
            return _isShowLock;
        }
        set {
			_isShowLock = value;
			NotifyProperty("IsShowLock", value);
        }
    }
    private bool _isShowFrame;
    public bool IsShowFrame {
        get {
            return _isShowFrame;
        }
        set {
			_isShowFrame = value;
			NotifyProperty("IsShowFrame", value);
        }
    }
    private string _iconGacha;
    public string IconGacha {
        get {
            return _iconGacha;
        }
        set {
            _iconGacha = value;
            NotifyProperty("IconGacha", value);
        }
    }

    /// <summary>
    /// Fires four notifications, in the order get, lock, frame and icon, each through its property
    /// setter.
    /// </summary>
    public void UpdateData(bool isShowGet, bool isShowLock, bool isShowFrame, string iconGacha) {
        IsShowGet = isShowGet;
        IsShowLock = isShowLock;
        IsShowFrame = isShowFrame;
        IconGacha  = iconGacha;
    }
}
