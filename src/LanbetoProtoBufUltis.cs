using System.Collections.Generic;
using AppData;

/// <summary>
/// Conversions between the game's data objects and the protobuf messages that carry them over the
/// room socket and in saved battles. This part holds the monster and reward conversions; the
/// battle-side conversions (ConvertBattle, CreatePlayer) belong with the battle model classes.
/// </summary>
public static partial class LanbetoProtoBufUltis
{
    /// <summary>
    /// The monster as sent to the other players: its own values plus the battle stats it has now
    /// (before any arena scaling, which travels as ArenaLimitFactor).
    /// </summary>
    public static BattleProto.UserMonster ConvertUserMonster(UserMonster userMonster)
    {
        if (userMonster == null)
        {
            return null;
        }
        BattleProto.UserMonster proto = new BattleProto.UserMonster();
        proto.Id = userMonster.Id;
        proto.MonsterId = userMonster.MonsterId;
        proto.Level = userMonster.Level;
        proto.ActiveSkillList = userMonster.ActiveSkillList != null ? new List<CommonObj.ItemNum>(userMonster.ActiveSkillList) : new List<CommonObj.ItemNum>();
        proto.PersonalityType = (int)userMonster.PersonalityType;
        proto.EffortHp = userMonster.EffortHp;
        proto.EffortAtk = userMonster.EffortAtk;
        proto.EffortDef = userMonster.EffortDef;
        proto.EffortSpeed = userMonster.EffortSpeed;
        proto.RebirthHp = userMonster.RebirthHp;
        proto.RebirthAtk = userMonster.RebirthAtk;
        proto.RebirthDef = userMonster.RebirthDef;
        proto.RebirthSpeed = userMonster.RebirthSpeed;
        proto.ItemId = userMonster.ItemId;
        proto.ItemId2 = userMonster.ItemId2;
        proto.Atk = userMonster.ATK;
        proto.Def = userMonster.DEF;
        proto.Speed = userMonster.SPEED;
        proto.Hp = userMonster.HP;
        proto.TotalMonsterValue = userMonster.MonsterPower;
        proto.OverLimitLevel = userMonster.OverLimitLevel;
        proto.AttributeType = userMonster.AttributeType.ToString();
        proto.RebirthTime = userMonster.RebirthTime;
        proto.Awake = userMonster.Awake;
        proto.ArenaLimitFactor = userMonster.ArenaLimitFactor;
        return proto;
    }

    /// <summary>
    /// Another player's monster rebuilt as a local monster object (not stored); its stats are
    /// worked out again from the master data.
    /// </summary>
    public static UserMonster ConvertUserMonster(BattleProto.UserMonster proto)
    {
        if (proto == null)
        {
            return null;
        }
        UserMonster userMonster = new UserMonster();
        userMonster.Id = proto.Id;
        userMonster.MonsterId = proto.MonsterId;
        userMonster.Level = (ushort)proto.Level;
        userMonster.ActiveSkillList = proto.ActiveSkillList != null ? new List<CommonObj.ItemNum>(proto.ActiveSkillList) : new List<CommonObj.ItemNum>();
        userMonster.PersonalityType = (PersonalityTypeEnum)proto.PersonalityType;
        userMonster.EffortHp = (int)proto.EffortHp;
        userMonster.EffortAtk = (int)proto.EffortAtk;
        userMonster.EffortDef = (int)proto.EffortDef;
        userMonster.EffortSpeed = (int)proto.EffortSpeed;
        userMonster.RebirthHp = (int)proto.RebirthHp;
        userMonster.RebirthAtk = (int)proto.RebirthAtk;
        userMonster.RebirthDef = (int)proto.RebirthDef;
        userMonster.RebirthSpeed = (int)proto.RebirthSpeed;
        userMonster.ItemId = proto.ItemId;
        userMonster.ItemId2 = proto.ItemId2;
        userMonster.OverLimitLevel = (ushort)proto.OverLimitLevel;
        userMonster.RebirthTime = (ushort)proto.RebirthTime;
        userMonster.Awake = proto.Awake;
        userMonster.ArenaLimitFactor = proto.ArenaLimitFactor > 0f ? proto.ArenaLimitFactor : 1f;
        return userMonster;
    }

    public static BattleProto.Reward ConvertReward(CommonObj.Reward reward)
    {
        if (reward == null)
        {
            return null;
        }
        BattleProto.Reward proto = new BattleProto.Reward();
        proto.RewardType = (int)reward.RewardType;
        proto.Num = reward.Num;
        proto.MonsterId = reward.MonsterId;
        proto.JewelId = reward.JewelId;
        proto.MaterialId = reward.MaterialId;
        proto.TicketId = reward.TicketId;
        proto.Rate = reward.Rate;
        return proto;
    }

    public static CommonObj.Reward ConvertReward(BattleProto.Reward proto)
    {
        if (proto == null)
        {
            return null;
        }
        CommonObj.Reward reward = new CommonObj.Reward();
        reward.RewardType = (RewardTypeEnum)proto.RewardType;
        reward.Num = proto.Num;
        reward.MonsterId = proto.MonsterId;
        reward.JewelId = proto.JewelId;
        reward.MaterialId = proto.MaterialId;
        reward.TicketId = proto.TicketId;
        reward.Rate = proto.Rate;
        return reward;
    }
}
