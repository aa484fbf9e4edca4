/*
 * Builds a log record for a login-bonus stamp. The constructor stores the bonus id, name, day and
 * reward id. When a reward id is given, it copies the matching MasterGameReward's title, currency
 * amounts and item lists onto privately set properties. Serialize writes the five identifying keys
 * every time and adds each amount or list only when it carries something. Apart from its action
 * tag, the record is built and written the same way as LoginBonusAction.
 */
using AppData;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

public class LoginBonusStampAction : ActionBase
{
    public string BonusId { get; private set; }
    public string BonusName { get; private set; }
    public int Day { get; private set; }
    public string GameRewardId { get; private set; }
    public string GameRewardName { get; private set; }
    public int Gold { get; private set; }
    public int Diamond { get; private set; }
    public int FriendPoint { get; private set; }
    public int RareMedal { get; private set; }
    public int BattlePoint { get; private set; }
    /// <summary>
    /// The reward lists hold what the master record's properties returned. They stay null when
    /// there is no reward id or no master entry.
    /// </summary>
    public List<CommonObj.ItemNum> MonsterList { get; private set; }
    public List<CommonObj.ItemNum> JewelList { get; private set; }
    public List<CommonObj.ItemNum> ItemList { get; private set; }
    public List<CommonObj.ItemNum> MaterialList { get; private set; }
    public List<CommonObj.ItemNum> QuestTicketList { get; private set; }

    public LoginBonusStampAction(string BonusId, string BonusName, int Day, string GameRewardId)
    {
        actionType = ActionLogType.LOGIN_BONUS_STAMP;

        this.BonusId = BonusId;
        this.BonusName = BonusName;
        this.Day = Day;
        this.GameRewardId = GameRewardId;

        // GameRewardName is assigned once, after the lookup. Without a reward id, or when the
        // master entry is missing, it is an empty string rather than null.
        string GameRewardName = string.Empty;

        //ゲーム報酬が設定されている
        if (!string.IsNullOrEmpty(GameRewardId))
        {
            //マスタ情報を取得
            CRUD<MasterGameReward> MasterGameRewardList = CRUDFactory.GetCRUDByModel<MasterGameReward>();
            MasterGameReward MasterGameRewardInfo = MasterGameRewardList.FindById(GameRewardId);

            // A lookup that returns null is not an error here: the amounts keep 0 and the lists
            // keep null, which Serialize omits.
            if (MasterGameRewardInfo != null)
            {
                GameRewardName = MasterGameRewardInfo.Title;
                Gold = MasterGameRewardInfo.Gold;
                Diamond = MasterGameRewardInfo.Diamond;
                FriendPoint = MasterGameRewardInfo.FriendPoint;
                RareMedal = MasterGameRewardInfo.RareMedal;
                BattlePoint = MasterGameRewardInfo.BattlePoint;
                MonsterList = MasterGameRewardInfo.MonsterList;
                JewelList = MasterGameRewardInfo.JewelList;
                ItemList = MasterGameRewardInfo.ItemList;
                MaterialList = MasterGameRewardInfo.MaterialList;
                QuestTicketList = MasterGameRewardInfo.QuestTicketList;
            }
        }

        this.GameRewardName = GameRewardName;
    }

    public override Dictionary<string, object> Serialize()
    {
        // Keys are fixed and unique, so each Add succeeds; a repeated key would throw.
        Dictionary<string, object> dictRet = new Dictionary<string, object>();
        dictRet.Add("bonus_id", BonusId);
        dictRet.Add("bonus_name", BonusName);
        dictRet.Add("day", Day);
        dictRet.Add("gamereward_id", GameRewardId);
        dictRet.Add("gamereward_name", GameRewardName);
        // Only positive amounts are written. A reward of Gold 300 and RareMedal 0 yields "gold":
        // 300 with no "rare_medal" key.
        if (Gold > 0)
        {
            dictRet.Add("gold", Gold);
        }
        if (Diamond > 0)
        {
            dictRet.Add("diamond", Diamond);
        }
        if (FriendPoint > 0)
        {
            dictRet.Add("friend_point", FriendPoint);
        }
        if (RareMedal > 0)
        {
            dictRet.Add("rare_medal", RareMedal);
        }
        if (BattlePoint > 0)
        {
            dictRet.Add("battle_point", BattlePoint);
        }
        // Lists are converted item by item with ToDict. A null or empty list is skipped entirely,
        // so readers must treat a missing key as "none given".
        if (MonsterList != null && MonsterList.Count > 0)
        {
            List<object> monsterList = new List<object>();
            foreach (CommonObj.ItemNum item in MonsterList)
            {
                monsterList.Add(item.ToDict());
            }
            dictRet.Add("monster_list", monsterList);
        }
        if (JewelList != null && JewelList.Count > 0)
        {
            List<object> jewelList = new List<object>();
            foreach (CommonObj.ItemNum item in JewelList)
            {
                jewelList.Add(item.ToDict());
            }
            dictRet.Add("jewel_list", jewelList);
        }
        if (ItemList != null && ItemList.Count > 0)
        {
            List<object> itemList = new List<object>();
            foreach (CommonObj.ItemNum item in ItemList)
            {
                itemList.Add(item.ToDict());
            }
            dictRet.Add("item_list", itemList);
        }
        if (MaterialList != null && MaterialList.Count > 0)
        {
            List<object> materialList = new List<object>();
            foreach (CommonObj.ItemNum item in MaterialList)
            {
                materialList.Add(item.ToDict());
            }
            dictRet.Add("material_list", materialList);
        }
        if (QuestTicketList != null && QuestTicketList.Count > 0)
        {
            List<object> questTicketList = new List<object>();
            foreach (CommonObj.ItemNum item in QuestTicketList)
            {
                questTicketList.Add(item.ToDict());
            }
            dictRet.Add("quest_ticket_list", questTicketList);
        }
        return dictRet;
    }
}
