/*
 * Records account registration with the nickname and uid passed to the constructor. Serialize adds
 * the vendor id from VendorIdHelper, fetched on each call.
 */
using System.Collections.Generic;

public class RegisterAction : ActionBase
{
    private string _nickname;
    private string _uid;

    public RegisterAction(string nickname, string uid)
    {
        actionType = ActionLogType.REGISTER;
        this._nickname = nickname;
        this._uid = uid;
    }

    public override Dictionary<string, object> Serialize()
    {
        return new Dictionary<string, object>() {
            { "vendor_id", VendorIdHelper.GetVendorId() },
            { "nickname", _nickname },
            { "uid", _uid }
        };
    }
}
