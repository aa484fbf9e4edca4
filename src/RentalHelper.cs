/*
 * Translates monsters and player profiles between the game's AppData types and the rental socket's
 * message forms. Going out, ToHelperMonster and ConvertUserInfoCommon build full RentalHelperProto
 * copies, which CreateUserMonster and CreateUserInfo serialize into the CustomData bytes of the
 * listing types. Coming in, the ...ByDes methods parse those bytes, and ConvertUserMonster and
 * ConverUserInfoCommonFromHelper rebuild the game objects. Every conversion returns null for null
 * input. Skill lists are always copied into a new list and are never left null.
 */
using System.Collections.Generic;
using AppData;

/// <summary>
/// Converts between the game's monsters and profiles (AppData.UserMonster, AppData.UserInfoCommon)
/// and the rental socket's forms: the full copies (RentalHelperProto.*) that travel serialized in
/// the CustomData bytes, and the listing forms (Rentalprotobuf.UserMonster, Rentalprotobuf.User).
/// </summary>
public static class RentalHelper
{
    /// <summary>
    /// The full copy of a monster, as sent inside a rental message.
    /// </summary>
    private static RentalHelperProto.UserMonster ToHelperMonster(AppData.UserMonster monster)
    {
        if (monster == null)
        {
            return null;
        }
        // The skill list is copied into a new list, and a null source list becomes an empty one.
        // Adding to or removing from either list later leaves the other unchanged.
        return new RentalHelperProto.UserMonster()
        {
            Id = monster.Id,
            MonsterId = monster.MonsterId,
            Rarity = monster.Rarity,
            Level = monster.Level,
            Exp = monster.Exp,
            OverLimitLevel = monster.OverLimitLevel,
            ActiveSkillList = monster.ActiveSkillList != null ? new List<CommonObj.ItemNum>(monster.ActiveSkillList) : new List<CommonObj.ItemNum>(),
            PersonalityType = monster.PersonalityType,
            EffortHp = monster.EffortHp,
            EffortAtk = monster.EffortAtk,
            EffortDef = monster.EffortDef,
            EffortSpeed = monster.EffortSpeed,
            RebirthHp = monster.RebirthHp,
            RebirthAtk = monster.RebirthAtk,
            RebirthDef = monster.RebirthDef,
            RebirthSpeed = monster.RebirthSpeed,
            ItemId = monster.ItemId,
            ItemId2 = monster.ItemId2,
            Awake = monster.Awake,
        };
    }

    /// <summary>
    /// The monster offered in a session: its full copy in CustomData.
    /// </summary>
    public static Rentalprotobuf.UserMonster CreateUserMonster(AppData.UserMonster monster)
    {
        if (monster == null)
        {
            return null;
        }
        // CustomData holds the whole monster as protobuf bytes; GetUserMonsterHelperByDes is the
        // step that parses them back.
        return new Rentalprotobuf.UserMonster()
        {
            CustomData = RentalHelperProto.UserMonster.SerializeToBytes(ToHelperMonster(monster)),
        };
    }

    /// <summary>
    /// The game's monster from its full copy; null for null.
    /// </summary>
    public static AppData.UserMonster ConvertUserMonster(RentalHelperProto.UserMonster monster)
    {
        if (monster == null)
        {
            return null;
        }
        // Level and OverLimitLevel are cast to ushort, and the effort and rebirth values to int.
        // In the default unchecked context, a value outside the target range wraps instead of
        // throwing.
        return new AppData.UserMonster()
        {
            Id = monster.Id,
            MonsterId = monster.MonsterId,
            Level = (ushort)monster.Level,
            Exp = monster.Exp,
            OverLimitLevel = (ushort)monster.OverLimitLevel,
            ActiveSkillList = monster.ActiveSkillList != null ? new List<CommonObj.ItemNum>(monster.ActiveSkillList) : new List<CommonObj.ItemNum>(),
            PersonalityType = monster.PersonalityType,
            EffortHp = (int)monster.EffortHp,
            EffortAtk = (int)monster.EffortAtk,
            EffortDef = (int)monster.EffortDef,
            EffortSpeed = (int)monster.EffortSpeed,
            RebirthHp = (int)monster.RebirthHp,
            RebirthAtk = (int)monster.RebirthAtk,
            RebirthDef = (int)monster.RebirthDef,
            RebirthSpeed = (int)monster.RebirthSpeed,
            ItemId = monster.ItemId,
            ItemId2 = monster.ItemId2,
            Awake = monster.Awake,
        };
    }

    /// <summary>
    /// The profile sent in a session, with its lent (leader) monster.
    /// </summary>
    public static RentalHelperProto.UserInfoCommon ConvertUserInfoCommon(AppData.UserInfoCommon userInfo)
    {
        if (userInfo == null)
        {
            return null;
        }
        // FriendMonster is filled only when the profile has a Leader, but the monster copied is
        // userInfo.FriendMonster. With no Leader, the lent monster is left out even if
        // FriendMonster is set.
        return new RentalHelperProto.UserInfoCommon()
        {
            Id = userInfo.Id,
            NickName = userInfo.Nickname,
            IconId = userInfo.IconId,
            Rank = userInfo.Rank,
            CustomerId = userInfo.CustomerId,
            GoodJob = userInfo.GoodJob,
            HeadTitle = userInfo.HeadTitle,
            TailTitle = userInfo.TailTitle,
            FriendMonster = userInfo.Leader != null ? ToHelperMonster(userInfo.FriendMonster) : null,
        };
    }

    /// <summary>
    /// The renting user of a join request: name, and the profile in CustomData.
    /// </summary>
    public static Rentalprotobuf.User CreateUserInfo(AppData.UserInfoCommon userInfo)
    {
        if (userInfo == null)
        {
            return null;
        }
        // Name travels as plain text for the listing. The rest of the profile, including the lent
        // monster, travels as protobuf bytes in CustomData, which GetUserInfoCommonHelperByDes
        // parses back.
        return new Rentalprotobuf.User()
        {
            Name = userInfo.Nickname,
            CustomData = RentalHelperProto.UserInfoCommon.SerializeToBytes(ConvertUserInfoCommon(userInfo)),
        };
    }

    /// <summary>
    /// The game's profile from its rental copy; the lent monster becomes its leader. Null for
    /// null.
    /// </summary>
    public static AppData.UserInfoCommon ConverUserInfoCommonFromHelper(RentalHelperProto.UserInfoCommon userInfo)
    {
        if (userInfo == null)
        {
            return null;
        }
        AppData.UserInfoCommon result = new AppData.UserInfoCommon();
        result.Id = userInfo.Id;
        result.Nickname = userInfo.NickName;
        result.IconId = userInfo.IconId;
        result.Rank = userInfo.Rank;
        result.CustomerId = userInfo.CustomerId;
        result.GoodJob = userInfo.GoodJob;
        result.HeadTitle = userInfo.HeadTitle;
        result.TailTitle = userInfo.TailTitle;
        // The lent monster fills both Leader and FriendMonster. The two are built as separate
        // objects, so changing one does not change the other.
        RentalHelperProto.UserMonster friend = userInfo.FriendMonster;
        if (friend != null)
        {
            long monsterId;
            // MonsterId is text in the rental copy but a long on LeaderItem. When parsing fails,
            // TryParse sets monsterId to 0, so an empty or non-numeric id gives a leader with
            // MonsterId 0, while FriendMonster keeps the original text.
            long.TryParse(friend.MonsterId, out monsterId);
            result.Leader = new AppData.UserInfoCommon.LeaderItem()
            {
                Id = friend.Id,
                MonsterId = monsterId,
                Rarity = friend.Rarity,
                Level = (ushort)friend.Level,
                Exp = friend.Exp,
                OverLimitLevel = (ushort)friend.OverLimitLevel,
                ActiveSkillList = friend.ActiveSkillList != null ? new List<CommonObj.ItemNum>(friend.ActiveSkillList) : new List<CommonObj.ItemNum>(),
                PersonalityType = friend.PersonalityType,
                EffortHp = (int)friend.EffortHp,
                EffortAtk = (int)friend.EffortAtk,
                EffortDef = (int)friend.EffortDef,
                EffortSpeed = (int)friend.EffortSpeed,
                RebirthHp = (int)friend.RebirthHp,
                RebirthAtk = (int)friend.RebirthAtk,
                RebirthDef = (int)friend.RebirthDef,
                RebirthSpeed = (int)friend.RebirthSpeed,
                ItemId = friend.ItemId,
                ItemId2 = friend.ItemId2,
                Awake = friend.Awake,
            };
            result.FriendMonster = ConvertUserMonster(friend);
        }
        return result;
    }

    public static RentalHelperProto.UserInfoCommon GetUserInfoCommonHelperByDes(byte[] data)
    {
        // Null or empty data gives a blank profile (null strings, zero numbers) rather than null,
        // so callers need no null check. For a null buffer, this also avoids the exception from
        // the MemoryStream constructor.
        if (data == null || data.Length == 0)
        {
            return new RentalHelperProto.UserInfoCommon();
        }
        return RentalHelperProto.UserInfoCommon.Deserialize(data);
    }

    public static RentalHelperProto.UserMonster GetUserMonsterHelperByDes(byte[] data)
    {
        // Unlike the profile parser, missing data gives null here, and ConvertUserMonster passes
        // that null straight through.
        if (data == null || data.Length == 0)
        {
            return null;
        }
        return RentalHelperProto.UserMonster.Deserialize(data);
    }
}
