/*
 * Holds a room's settings: name, passcode, friend and guild checks, point range, point type,
 * allowed attributes and message. It converts them to and from JSON through a dictionary whose
 * keys are the property names.
 */
using System.Text;
using System.Collections.Generic;
using MiniJSON;
using System;

[System.Serializable]
public class RoomSetting
{
    /// <summary>
    /// All five attributes. A room built without its own list uses this very list object, so
    /// editing Attributes also edits it.
    /// </summary>
    public List<String> DefaultAttributes = new List<string>(5) { "FIRE", "WATER", "TREE", "LIGHT", "DARK" };

    public RoomSetting(string roomName, string passCode, bool checkFriend, bool checkGuild, long minPoint, long maxPoint, string pointType, List<String> attributes = null)
    {
        RoomName = roomName;
        PassCode = passCode;
        CheckFriend = checkFriend;
        CheckGuild = checkGuild;
        MinPoint = minPoint;
        MaxPoint = maxPoint;
        PointType = pointType;
        Attributes = attributes;

        if (attributes == null)
        {
            Attributes = DefaultAttributes;
        }

        IsDefaultAttributes = true;
    }

    /// <summary>
    /// Defaults for a new room are friend and guild checks off, no passcode, points 0 to 999 and
    /// all five attributes.
    /// </summary>
    public RoomSetting(string pointType)
    {
        RoomName = "New room";
        PassCode = null;
        CheckFriend = false;
        CheckGuild = false;
        MinPoint = 0;
        MaxPoint = 999;
        PointType = pointType;
        Attributes = DefaultAttributes;
        IsDefaultAttributes = true;
        Message = null;
    }

    public string RoomName { get; set; }

    public string PassCode { get; set; }

    public bool CheckFriend { get; set; }

    public bool CheckGuild { get; set; }

    public long MinPoint { get; set; }

    public long MaxPoint { get; set; }

    public string PointType { get; set; }

    public List<String> Attributes { get; set; }

    public bool IsDefaultAttributes { get; set; }

    public String Message { get; set; }

    public String Serialize()
    {
        return Json.Serialize(ToDict());
    }

    public Dictionary<string, object> ToDict()
    {
        // These keys must match the ones read in Deserialize for a serialized room to read back.
        // The Attributes list goes in as it is and is written as a JSON array.
        return new Dictionary<string, object>()
        {
         {"RoomName", RoomName},
         {"PassCode",PassCode},
         {"CheckFriend", CheckFriend},
         {"CheckGuild", CheckGuild},
         {"MinPoint", MinPoint},
         {"MaxPoint", MaxPoint},
         {"PointType", PointType},
         {"Attributes", Attributes},
         {"IsDefaultAttributes", IsDefaultAttributes},
         {"Message", Message}
        };
    }

    public void Deserialize(string json)
    {
        var cData = Json.Deserialize(json) as Dictionary<string, object>;
        // Input that is not a JSON object leaves every property unchanged.
        if (cData != null)
        {
            RoomName = JsonParser.GetString(cData, "RoomName", string.Empty);
            PassCode = JsonParser.GetString(cData, "PassCode", string.Empty);
            // An empty passcode is stored as null, the same as a room built with no passcode.
            if (string.IsNullOrEmpty(PassCode))
            {
                PassCode = null;
            }

            CheckFriend = JsonParser.GetBool(cData, "CheckFriend", false);
            CheckGuild = JsonParser.GetBool(cData, "CheckGuild", false);
            MinPoint = JsonParser.GetLong(cData, "MinPoint");
            MaxPoint = JsonParser.GetLong(cData, "MaxPoint");
            PointType = JsonParser.GetString(cData, "PointType", string.Empty);
            Attributes = JsonParser.GetListString(cData, "Attributes");
            IsDefaultAttributes = JsonParser.GetBool(cData, "IsDefaultAttributes");
            // Message is not normalised, so an empty value stays an empty string.
            Message = JsonParser.GetString(cData, "Message", string.Empty);
        }
    }
}
