/*
 * Records the reward given for a mission. The constructor looks the mission id up in
 * MasterMission. Through the mission's linked MasterGameReward it copies each currency amount,
 * item list, the shougo and stamp ids, and the arena and stamina values onto public properties.
 * Serialize writes all of them, zeros included. The setters are public, so a caller can still
 * change any amount between construction and Serialize.
 */
using AppData;
using System.Collections.Generic;

public class MissionRewardAction : ActionBase
{
    /// <summary>
    /// This is private, so the mission id can only come from the constructor. It is stored even
    /// when the lookup finds nothing.
    /// </summary>
    private string MissionId { get; set; }

    public int Gold { get; set; }
    public int Diamond { get; set; }
    public int FriendPoint { get; set; }
    public int RareMedal { get; set; }
    public int BattlePoint { get; set; }
    public int EvrarioPoint { get; set; } //wai_wai_point
    public string ShougoId { get; set; }
    public string StampId { get; set; }

    public int ArenaMedal { get; set; }
    public int ArenaBoostItem { get; set; }
    public int StaminaAdd { get; set; }
    public List<CommonObj.ItemNum> MonsterList { get; set; }
    public List<CommonObj.ItemNum> JewelList { get; set; }
    public List<CommonObj.ItemNum> ItemList { get; set; }
    public List<CommonObj.ItemNum> MaterialList { get; set; }
    public List<CommonObj.ItemNum> QuestTicketList { get; set; }

    public MissionRewardAction(string _id)
    {
        actionType = ActionLogType.MISSION_REWARD;
        MissionId = _id;
        // A new lookup runs through the CRUD factory each time an action is built.
        MasterMission data_ = CRUDFactory.GetCRUDByModel<MasterMission>().FindById(_id);

        // Both the mission and its reward must be present. If either is null, numbers stay 0 and
        // strings and lists stay null, which Serialize writes as 0, null and empty lists.
        if (data_ != null && data_.MasterGameReward != null)
        {
            Gold = data_.MasterGameReward.Gold;
            Diamond = data_.MasterGameReward.Diamond;
            FriendPoint = data_.MasterGameReward.FriendPoint;
            RareMedal = data_.MasterGameReward.RareMedal;
            BattlePoint = data_.MasterGameReward.BattlePoint;
            EvrarioPoint = data_.MasterGameReward.EvraRioPoint;
            MonsterList = data_.MasterGameReward.MonsterList;
            JewelList = data_.MasterGameReward.JewelList;
            ItemList = data_.MasterGameReward.ItemList;
            MaterialList = data_.MasterGameReward.MaterialList;
            QuestTicketList = data_.MasterGameReward.QuestTicketList;
            ShougoId = data_.MasterGameReward.ShougoId;
            StampId = data_.MasterGameReward.StampId;
            ArenaMedal = data_.MasterGameReward.ArenaMedal;
            ArenaBoostItem = data_.MasterGameReward.ArenaBoostItem;
            StaminaAdd = data_.MasterGameReward.StaminaAdd;
        }
    }

    /// <summary>
    /// Every key is written, zero or not, unlike the login bonus records. Each list goes through
    /// ConvertAll, and a null list is written as an empty one.
    /// </summary>
    public override Dictionary<string, object> Serialize()
    {
        // Example: a mission with Gold 100 and no jewels writes "gold": 100, "diamond": 0 and an
        // empty "jewel_list". The EvrarioPoint property goes out under the wai_wai_point key.
        return new Dictionary<string, object>() {
            { "mission_id", MissionId },
            { "gold", Gold },
            { "diamond", Diamond },
            { "friend_point", FriendPoint },
            { "rare_medal", RareMedal },
            { "battle_point", BattlePoint },
            { "wai_wai_point", EvrarioPoint },
            { "shougo_id", ShougoId },
            { "stamp_id", StampId },
            { "monster_list", (MonsterList ?? new List<CommonObj.ItemNum>()).ConvertAll(s => s.ToDict()) },
            { "jewel_list", (JewelList ?? new List<CommonObj.ItemNum>()).ConvertAll(s => s.ToDict()) },
            { "item_list", (ItemList ?? new List<CommonObj.ItemNum>()).ConvertAll(s => s.ToDict())},
            { "material_list", (MaterialList ?? new List<CommonObj.ItemNum>()).ConvertAll(s => s.ToDict()) },
            { "quest_ticket_list", (QuestTicketList ?? new List<CommonObj.ItemNum>()).ConvertAll(s => s.ToDict()) },
            { "arena_medal", ArenaMedal },
            { "arena_boost_item", ArenaBoostItem },
            { "stamina_add", StaminaAdd },
        };
    }
}
