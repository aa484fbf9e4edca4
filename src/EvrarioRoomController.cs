/*
 * Binds one PvP room's data to its view. Any assignment, through DataInstance or CurRoomInfo,
 * stores the value and raises "CurRoomInfo" so bound elements refresh.
 */
using UnityEngine;

public class EvrarioRoomController : ModuleContext, IBinding
{
    private PvPData.PvPRoomInfo _roomInfo;

    public object DataInstance
    {
        get
        {
            return _roomInfo;
        }
        set
        {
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
            NotifyProperty("CurRoomInfo", value);
        }
    }
}
