/*
 * Holds one room's data for a bound list entry in the observer room list. Setting it through the
 * binding interface or CurRoomInfo stores it and notifies bindings under the name "CurRoomInfo".
 */
using UnityEngine;

public class EvrarioObserverRoomController : ModuleContext, IBinding
{
    public SceneObserverRoomListViewModel roomController;

    [SerializeField] PvPData.PvPRoomInfo _roomInfo;

    public object DataInstance
    {
        get
        {
            return _roomInfo;
        }
        set
        {
            // A null value is stored as null. An object of another type throws
            // InvalidCastException.
            CurRoomInfo = (PvPData.PvPRoomInfo)value;
        }
    }

    public PvPData.PvPRoomInfo CurRoomInfo
    {
        get
        {
            return _roomInfo;
        }
        set
        {
            _roomInfo = value;
            NotifyProperty("CurRoomInfo", _roomInfo);
        }
    }
}
