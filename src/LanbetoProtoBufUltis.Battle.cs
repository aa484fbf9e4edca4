/*
 * Converts the logic battle to its protobuf form and back, at two weights: the whole battle, and
 * the lighter per-turn form that ConvertSimpleBattle sends. Writing is a plain walk over the
 * objects. Reading always goes through MergeBattle, which updates local objects in place and pairs
 * every fighter code with an object through a single CharacterLookup, so that turns, effects and
 * passive results point at the same fighters the battle holds. ResolveSkill matches skills back to
 * a fighter's own active skills, and master rows are fetched by id with FindMaster or kept with
 * KeepOrFind. Lists the battle already owns are refilled by Refill, which keeps their identity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppData;

/// <summary>
/// The battle-side conversions: the logic battle (Battle.Battle) and its turn, fighters, skills,
/// states and results to and from their protobuf messages (BattleProto.*), as sent over the room
/// socket and written to the resume file. Fighters are referred to by code inside a battle; a
/// fighter named in a turn also travels whole, so that a turn read back without the battle (or
/// naming a fighter already removed from it) still has it. Master data travels by id and is
/// looked up again on reading.
/// </summary>
public static partial class LanbetoProtoBufUltis
{
    #region Player

    /// <summary>
    /// A battle member made without a room member behind it: the local player, a friend, or the
    /// enemy side's bot (empty id).
    /// </summary>
    public static Battle.Player CreatePlayer(string id, string name, bool isMine, Battle.TeamEnum team, bool master, bool isConnecting = true)
    {
        // isConnecting defaults to true, so only callers that pass false get a member whose
        // IsConnecting is false.
        return new Battle.Player
        {
            Id = id,
            Name = name,
            IsMine = isMine,
            team = team,
            Master = master,
            IsConnecting = isConnecting,
        };
    }

    static BattleProto.Player ConvertPlayer(Battle.Player player)
    {
        // Custom data prefers the raw bytes already held in Dto, which are sent unchanged; Data is
        // serialized only when there are none, and with neither the field stays null.
        byte[] customData = null;
        if (player.Dto != null && player.Dto.CustomData != null)
        {
            customData = player.Dto.CustomData;
        }
        else if (player.Data != null)
        {
            customData = BattleProto.PlayerData.SerializeToBytes(player.Data);
        }
        return new BattleProto.Player
        {
            Id = player.Id ?? string.Empty,
            Name = player.Name,
            Master = player.Master,
            Slot = (uint)Math.Max(0, player.Slot),
            Team = (int)player.team,
            CustomData = customData,
        };
    }

    static Battle.Player ConvertPlayer(BattleProto.Player proto)
    {
        Battle.Player player = new Battle.Player
        {
            Id = proto.Id,
            Name = proto.Name,
            Master = proto.Master,
            Slot = (int)proto.Slot,
            team = (Battle.TeamEnum)proto.Team,
            IsConnecting = true,
        };
        // Empty or absent custom data is not parsed, and Data stays at the new object's default.
        if (proto.CustomData != null && proto.CustomData.Length > 0)
        {
            player.Data = BattleProto.PlayerData.Deserialize(proto.CustomData);
        }
        return player;
    }

    #endregion

    #region Battle

    /// <summary>
    /// The whole battle: stage, waves, teams, every fighter, members, turn order, current turn and
    /// running result.
    /// </summary>
    public static BattleProto.Battle ConvertBattle(this Battle.Battle battle)
    {
        // Starts from the turn-to-turn form and then adds what only the whole form carries: the
        // stage, the members and the settings.
        BattleProto.Battle proto = ConvertSimpleBattle(battle);
        // Only the stage id travels; the reader looks the row up again.
        proto.Stage = battle.stage != null ? battle.stage.Id : null;
        proto.BattleInfo = (int)battle.BattleInfo;
        // Null members are skipped and a null list becomes an empty one, so ConvertPlayer never
        // receives null.
        proto.Players = battle.Players != null ? battle.Players.Where(p => p != null).Select(ConvertPlayer).ToList() : new List<BattleProto.Player>();
        proto.StartDate = battle.StartDate;
        proto.TutorialSteps = battle.TutorialSteps != null ? battle.TutorialSteps.Select(s => (int)s).ToList() : new List<int>();
        proto.IsUpdateStamina = battle.IsUpdateStamina;
        proto.IsGachi = battle.IsGachi;
        proto.IsProcessTicket = battle.IsProcessQuestTicket;
        proto.StartAutoDate = battle.StartAutoDate;
        proto.SeasonId = battle.SeasonId;
        proto.IsPvpArenaRule = battle.isPvpArenaRule;
        proto.IsTrainingArena = battle.IsTrainingArena;
        proto.IsScoreBattle = battle.IsScoreBattle;
        proto.HeroChallengeSeasonId = battle.HeroChallengeSeasonId;
        return proto;
    }

    /// <summary>
    /// A new battle from its whole form.
    /// </summary>
    public static Battle.Battle ConvertBattle(this BattleProto.Battle proto)
    {
        Battle.Battle battle = new Battle.Battle();
        // FindMaster returns null for a missing or empty id, so a battle sent without a stage
        // reads back with a null stage.
        battle.stage = FindMaster<MasterStage>(proto.Stage);
        battle.BattleInfo = (Battle.BattleType)proto.BattleInfo;
        battle.Players = proto.Players != null ? proto.Players.Select(ConvertPlayer).ToList() : new List<Battle.Player>();
        battle.StartDate = proto.StartDate;
        battle.TutorialSteps = proto.TutorialSteps != null ? proto.TutorialSteps.Select(s => (StageTutorialEnum)s).ToList() : new List<StageTutorialEnum>();
        battle.IsUpdateStamina = proto.IsUpdateStamina;
        battle.IsGachi = proto.IsGachi;
        battle.IsProcessQuestTicket = proto.IsProcessTicket;
        battle.StartAutoDate = proto.StartAutoDate;
        battle.SeasonId = proto.SeasonId;
        battle.isPvpArenaRule = proto.IsPvpArenaRule;
        battle.IsTrainingArena = proto.IsTrainingArena;
        battle.IsScoreBattle = proto.IsScoreBattle;
        battle.HeroChallengeSeasonId = proto.HeroChallengeSeasonId;
        // The result and an empty fighter list are set before merging. Every CharacterByCode
        // lookup in MergeBattle then misses, so each fighter in the form is built as a new object,
        // and a sent result is filled into this result object.
        battle.BattleResult = new Battle.BattleResultAction();
        battle.characters = new List<Battle.Character>();
        MergeBattle(proto, battle);
        return battle;
    }

    /// <summary>
    /// What changes from turn to turn: waves, teams, fighters, turn order, current turn, drops and
    /// running result. The stage, members and settings are left out; the other side already has
    /// them.
    /// </summary>
    public static BattleProto.Battle ConvertSimpleBattle(this Battle.Battle battle)
    {
        BattleProto.Battle proto = new BattleProto.Battle();
        // teams, characters, waves, removed_waves, lstDropReward, sortTurn and allSortTurn are
        // used without null checks, so the battle must have all of them set.
        proto.Teams = battle.teams.Select(ConvertTeam).ToList();
        proto.Characters = battle.characters.Select(ConvertCharacter).ToList();
        proto.Waves = battle.waves.Select(ConvertWave).ToList();
        proto.RemovedWaves = battle.removed_waves.Select(ConvertWave).ToList();
        // Rewards that convert to null are dropped.
        proto.LstDropReward = battle.lstDropReward.Select(ConvertReward).Where(r => r != null).ToList();
        // A null code in the turn order is sent as an empty string, which keeps every position in
        // the order.
        proto.SortTurnCode = battle.sortTurn.Select(c => c ?? string.Empty).ToList();
        proto.AllSortTurnCode = battle.allSortTurn.Select(c => c ?? string.Empty).ToList();
        // When there is no current turn, null is sent, and the reader then clears its own current
        // turn.
        proto.CurTurn = battle.curTurn != null ? ConvertTurn(battle.curTurn) : null;
        proto.FeverGold = battle.FeverGold;
        proto.BattleResult = ConvertBattleResult(battle.BattleResult);
        proto.IsContinue = battle.IsContinue;
        proto.TotalContinue = battle.TotalContinue;
        proto.TotalHpEffect = battle.TotalHpEffect;
        proto.IsStartWave = battle.IsStartWave;
        proto.FinalResult = ConvertFinalResult(battle.FinalResult);
        proto.CurWaveResult = ConvertWaveResult(battle.CurWaveResult);
        return proto;
    }

    /// <summary>
    /// Merges the turn-to-turn form into the local battle src and returns it. Fighters already
    /// there are updated in place (so what shows them keeps them); new ones are added and those
    /// the sender no longer has are dropped. Without a local battle, a new one is built from what
    /// the form holds. An empty form (an empty payload: no teams, fighters or turn) leaves src as
    /// it is.
    /// </summary>
    public static Battle.Battle ConvertSimpleBattle(this BattleProto.Battle proto, Battle.Battle src)
    {
        if (src == null)
        {
            // With no local battle the form is read as a whole battle, so stage, members and
            // settings come out at their defaults unless the form carries them.
            return ConvertBattle(proto);
        }
        // For example, a form with waves and FeverGold but no teams, no fighters and no current
        // turn counts as empty, and even its waves and FeverGold are not applied.
        if ((proto.Teams == null || proto.Teams.Count == 0) && (proto.Characters == null || proto.Characters.Count == 0) && proto.CurTurn == null)
        {
            return src;
        }
        MergeBattle(proto, src);
        return src;
    }

    /// <summary>
    /// Applies a form to a battle in a fixed order: waves, teams, fighters in two passes, then
    /// drops, turn order and the current turn, and the results last. The turn is read after the
    /// fighters, so its codes resolve through a lookup that already holds both the new fighter list
    /// and the list it replaced. Stage, members and settings are never touched here.
    /// </summary>
    static void MergeBattle(BattleProto.Battle proto, Battle.Battle battle)
    {
        // Lists are refilled in place, so whoever holds them sees the update.
        if (proto.Waves != null)
        {
            // A null wave list leaves the local waves alone, while an empty one clears them.
            battle.waves = Refill(battle.waves, proto.Waves.Select(ConvertWave));
        }
        if (proto.RemovedWaves != null)
        {
            battle.removed_waves = Refill(battle.removed_waves, proto.RemovedWaves.Select(ConvertWave));
        }
        // Teams are replaced only when the form has some. Local team objects are matched by
        // TeamEnum and updated in place; a local team missing from the form is dropped, and an
        // unknown TeamEnum gets a new team named after the enum member.
        if (proto.Teams != null && proto.Teams.Count > 0)
        {
            List<Battle.Team> teams = new List<Battle.Team>();
            foreach (BattleProto.Team pt in proto.Teams)
            {
                Battle.TeamEnum teamEnum = (Battle.TeamEnum)pt.TeamEnum;
                Battle.Team team = battle.teams.FirstOrDefault(t => t.team == teamEnum) ?? new Battle.Team { name = teamEnum.ToString(), team = teamEnum };
                FillTeam(team, pt);
                teams.Add(team);
            }
            battle.teams = teams;
        }

        // Fighters first get their object (the existing one or a new one) so that references by
        // code between them resolve whatever their order; then each is filled.
        List<Battle.Character> previous = battle.characters ?? new List<Battle.Character>();
        List<BattleProto.Character> protoChars = proto.Characters ?? new List<BattleProto.Character>();
        List<Battle.Character> characters = new List<Battle.Character>();
        foreach (BattleProto.Character pc in protoChars)
        {
            // For example, form codes A, B, A with local A and B give local A, local B and a new
            // object for the second A, because an object already taken is never paired twice. A
            // null code always gets a new object.
            Battle.Character c = pc.Code != null ? battle.CharacterByCode(pc.Code) : null;
            if (c == null || characters.Contains(c))
            {
                c = new Battle.Character { code = pc.Code };
            }
            characters.Add(c);
        }
        // The new list is placed on the battle before any fighter is filled, because
        // CharacterLookup searches the battle's list and fighters refer to one another by code.
        battle.characters = characters;
        CharacterLookup lookup = new CharacterLookup(battle, previous);
        // characters and protoChars were built in the same order, so index i pairs each object
        // with its own form.
        for (int i = 0; i < protoChars.Count; i++)
        {
            FillCharacter(characters[i], protoChars[i], lookup);
        }

        // Unlike waves, a null drop list or turn order clears the local one, because Refill turns
        // null into an empty list.
        battle.lstDropReward = Refill(battle.lstDropReward, proto.LstDropReward != null ? proto.LstDropReward.Select(r => ConvertReward(r)) : null);
        battle.sortTurn = Refill(battle.sortTurn, proto.SortTurnCode);
        battle.allSortTurn = Refill(battle.allSortTurn, proto.AllSortTurnCode);
        // Uses the same lookup as the fighters, so the turn's codes reach the new fighter list
        // first, then fighters the turn carries whole, then the fighters from before this update.
        battle.curTurn = proto.CurTurn != null ? ConvertTurn(proto.CurTurn, lookup) : null;
        battle.FeverGold = proto.FeverGold;
        // A result missing from the form keeps the local one; a sent result is written into the
        // existing object rather than replacing it.
        if (proto.BattleResult != null)
        {
            if (battle.BattleResult == null)
            {
                battle.BattleResult = new Battle.BattleResultAction();
            }
            FillBattleResult(battle.BattleResult, proto.BattleResult, battle);
        }
        battle.IsContinue = proto.IsContinue;
        battle.TotalContinue = proto.TotalContinue;
        battle.TotalHpEffect = proto.TotalHpEffect;
        battle.IsStartWave = proto.IsStartWave;
        // Hero-challenge results are kept when absent, whereas a missing current turn is cleared.
        if (proto.FinalResult != null)
        {
            battle.FinalResult = ConvertFinalResult(proto.FinalResult);
        }
        if (proto.CurWaveResult != null)
        {
            battle.CurWaveResult = ConvertWaveResult(proto.CurWaveResult);
        }
    }

    #endregion

    #region Turn

    /// <summary>
    /// A turn; the fighters it names travel by code and whole.
    /// </summary>
    public static BattleProto.Turn ConvertTurn(this Battle.Turn turn)
    {
        // A null turn gives null, just as the reading ConvertTurn overloads do.
        if (turn == null)
        {
            return null;
        }
        BattleProto.Turn proto = new BattleProto.Turn();
        if (turn.info != null)
        {
            // A null revival list is sent as an empty one. Codes and whole forms are filtered the
            // same way, so both lists keep the same order and length.
            List<Battle.Character> revivalChars = turn.info.revivalChars ?? new List<Battle.Character>();
            proto.Info = new BattleProto.TurnInfo
            {
                Type = (int)turn.info.type,
                SkillType = (int)turn.info.skillType,
                Team = (int)turn.info.team,
                RevivalCharsCode = revivalChars.Where(c => c != null).Select(c => c.code ?? string.Empty).ToList(),
                RevivalChars = revivalChars.Where(c => c != null).Select(ConvertCharacter).ToList(),
            };
        }
        // Each named fighter is sent twice, whole and by code; a missing fighter gives a null form
        // and a null code.
        proto.Character = ConvertCharacter(turn.character);
        proto.CharacterCode = CodeOf(turn.character);
        proto.TargetEnemy = ConvertCharacter(turn.targetEnemy);
        proto.TargetEnemyCode = CodeOf(turn.targetEnemy);
        proto.TargetAlly = ConvertCharacter(turn.targetAlly);
        proto.TargetAllyCode = CodeOf(turn.targetAlly);
        proto.ISkip = turn.iSkip;
        proto.IFullCoop = turn.iFullCoop;
        // Only the skill's form travels, and the reader matches it back to the fighter's own skill
        // through ResolveSkill.
        proto.UserSkill = ConvertSkill(turn.useSkill);
        proto.RouletteCycle = turn.RouletteCycle;
        // Null entries in the effect, skill and passive lists are dropped, and a null list becomes
        // an empty one.
        proto.Effects = (turn.effects ?? new List<Battle.EffectResult>()).Where(e => e != null).Select(ConvertEffectResult).ToList();
        proto.Skills = (turn.skills ?? new List<Battle.SkillResult>()).Where(s => s != null).Select(ConvertSkillResult).ToList();
        proto.PassiveEffects = (turn.passiveEffects ?? new List<Battle.PassiveEffectResult>()).Where(p => p != null).Select(ConvertPassiveEffectResult).ToList();
        proto.OverStar = turn.overStar;
        proto.RouletteResult = ConvertRouletteResult(turn.rouletteResult);
        proto.SummonMonster = turn.SummonMonster != null ? turn.SummonMonster.Id : null;
        proto.ItemType = (int)turn.ItemType;
        proto.StartTurnDate = turn.StartTurnDate;
        return proto;
    }

    /// <summary>
    /// A turn read back against the live battle: the fighters it names are the battle's own
    /// objects where the battle has them.
    /// </summary>
    public static Battle.Turn ConvertTurn(this BattleProto.Turn proto, Battle.Battle battle)
    {
        // Null gives null before any lookup is made.
        if (proto == null)
        {
            return null;
        }
        // This lookup has no earlier fighter list, so a fighter that is not in the battle can come
        // only from a form the turn carries.
        return ConvertTurn(proto, new CharacterLookup(battle));
    }

    static Battle.Turn ConvertTurn(BattleProto.Turn proto, CharacterLookup lookup)
    {
        // Fighters carried whole are registered first, so every code in the turn finds them.
        lookup.Register(proto.Character, proto.CharacterCode);
        lookup.Register(proto.TargetEnemy, proto.TargetEnemyCode);
        lookup.Register(proto.TargetAlly, proto.TargetAllyCode);
        if (proto.Info != null && proto.Info.RevivalChars != null)
        {
            foreach (BattleProto.Character pc in proto.Info.RevivalChars)
            {
                lookup.Register(pc, pc.Code);
            }
        }

        Battle.Turn turn = new Battle.Turn();
        if (proto.Info != null)
        {
            turn.info = new Battle.TurnInfo
            {
                type = (Battle.TurnEnum)proto.Info.Type,
                skillType = (Battle.SkillTypeEnum)proto.Info.SkillType,
                team = (Battle.TeamEnum)proto.Info.Team,
            };
            // Codes are preferred over whole forms. A code that matches no fighter is dropped, so
            // the list can come out shorter than it was sent.
            if (proto.Info.RevivalCharsCode != null && proto.Info.RevivalCharsCode.Count > 0)
            {
                turn.info.revivalChars = proto.Info.RevivalCharsCode.Select(code => lookup.Find(code)).Where(c => c != null).ToList();
            }
            else if (proto.Info.RevivalChars != null)
            {
                turn.info.revivalChars = proto.Info.RevivalChars.Select(pc => lookup.Find(pc.Code, pc)).Where(c => c != null).ToList();
            }
        }
        // The acting fighter is never null: with no match and no form it becomes a blank
        // Character. The two targets can still be null.
        turn.character = lookup.Find(proto.CharacterCode, proto.Character) ?? new Battle.Character();
        turn.targetEnemy = lookup.Find(proto.TargetEnemyCode, proto.TargetEnemy);
        turn.targetAlly = lookup.Find(proto.TargetAllyCode, proto.TargetAlly);
        turn.iSkip = proto.ISkip;
        turn.iFullCoop = proto.IFullCoop;
        // Resolved after character is set, so a skill the fighter owns comes back as that same
        // object.
        turn.useSkill = ResolveSkill(proto.UserSkill, turn.character);
        turn.RouletteCycle = proto.RouletteCycle;
        turn.effects = proto.Effects != null ? proto.Effects.Select(e => ConvertEffectResult(e, lookup)).ToList() : new List<Battle.EffectResult>();
        turn.skills = proto.Skills != null ? proto.Skills.Select(s => ConvertSkillResult(s, lookup)).ToList() : new List<Battle.SkillResult>();
        turn.passiveEffects = proto.PassiveEffects != null ? proto.PassiveEffects.Select(p => ConvertPassiveEffectResult(p, lookup)).ToList() : new List<Battle.PassiveEffectResult>();
        // A null overStar reads back as an empty string.
        turn.overStar = proto.OverStar ?? string.Empty;
        // The roulette skill is matched against the acting fighter's skills, and its poison
        // effects use the same lookup.
        turn.rouletteResult = ConvertRouletteResult(proto.RouletteResult, turn.character, lookup);
        turn.SummonMonster = FindMaster<MasterSummonMonster>(proto.SummonMonster);
        turn.ItemType = (ItemTypeEnum)proto.ItemType;
        turn.StartTurnDate = proto.StartTurnDate;
        return turn;
    }

    #endregion

    #region Character

    static string CodeOf(Battle.Character character)
    {
        return character != null ? character.code : null;
    }

    static BattleProto.Character ConvertCharacter(Battle.Character c)
    {
        // Null gives null, so a turn without a target sends a null form.
        if (c == null)
        {
            return null;
        }
        BattleProto.Character p = new BattleProto.Character();
        p.Code = c.code;
        p.PlayerId = c.playerId;
        p.OwnerId = c.OwnerId;
        p.Team = (int)c.team;
        p.Attribute = (int)c.attribute;
        p.ClassId = c.classId;
        p.Priority = c.priority;
        // Master rows travel by id only, and a null row gives a null id.
        p.MonsterItemId = c.monsterItem != null ? c.monsterItem.Id : null;
        p.MonsterItem2Id = c.monsterItem2 != null ? c.monsterItem2.Id : null;
        p.Hp = c.hp;
        p.MaxHp = c.maxHp;
        p.RandomSpeed = c.randomSpeed;
        p.CurrentTurnNum = c.CurrentTurnNum;
        p.MaxTurnNum = c.MaxTurnNum;
        p.CountTurn = c.CountTurn;
        // The preparation's used skill travels whole.
        p.PreparationReaction = ConvertPreparation(c.PreparationReaction);
        p.DisableCycle = c.DisableCycle;
        p.BotMonsterId = c.BotMonster != null ? c.BotMonster.Id : null;
        p.IdxScenarios = c.IdxScenarios;
        p.MasterMonsterId = c.masterMonster != null ? c.masterMonster.Id : null;
        p.UserMonster = ConvertUserMonster(c.userMonster);
        p.ActiveSkills = (c.activeSkills ?? new List<Battle.Skill>()).Where(s => s != null).Select(ConvertSkill).ToList();
        // Passive skills travel as ids. A null id is sent as an empty string, which FindMaster
        // reads back as null and FillCharacter then drops.
        p.PassiveSkillIds = c.passiveSkills != null ? c.passiveSkills.Where(s => s != null).Select(s => s.Id ?? string.Empty).ToList() : new List<string>();
        p.StatusList = (c.StatusList ?? new List<Battle.State>()).Where(s => s != null).Select(ConvertState).ToList();
        p.RemoveStatusList = (c.RemoveStatusList ?? new List<Battle.State>()).Where(s => s != null).Select(ConvertState).ToList();
        // Copied, so later changes to the fighter's own list do not reach the form.
        p.IgnoreIdxScenarios = c.IgnoreIdxScenarios != null ? new List<int>(c.IgnoreIdxScenarios) : new List<int>();
        p.MasterEnemyId = c.masterEnemy != null ? c.masterEnemy.Id : null;
        p.SpecialSkillId = c.specialSkill != null ? c.specialSkill.Id : null;
        p.DropReward = ConvertReward(c.DropReward);
        p.IsBoss = c.IsBoss;
        p.Level = c.Level;
        p.Atk = c.Atk;
        p.Def = c.Def;
        p.Spd = c.Spd;
        p.Spd2 = c.Spd2;
        p.Spd3 = c.Spd3;
        p.ConsecutiveDamageUnit = c.ConsecutiveDamageUnit;
        p.ConsecutiveDamageAoe = c.ConsecutiveDamageAoe;
        p.PassiveEffectList = c.PassiveEffectList != null ? c.PassiveEffectList.Where(e => e != null).Select(ConvertPassiveEffectResult).ToList() : new List<BattleProto.PassiveEffectResult>();
        p.ChangeParameters = c.ListChangeParameters != null ? c.ListChangeParameters.Where(e => e != null).Select(ConvertChangeParameter).ToList() : new List<BattleProto.ChangeParameter>();
        // Cast to float for the form, so a wider value loses precision.
        p.PersonalityAtk = (float)c.PersonalityAtk;
        p.PersonalityDef = (float)c.PersonalityDef;
        p.PersonalitySpd = (float)c.PersonalitySpd;
        p.PersonalityHp = (float)c.PersonalityHp;
        p.HighestDamage = c.HighestDamage;
        p.HighestFeverHit = c.HighestFeverHit;
        p.SkillHighestDamage = c.SkillHighestDamage;
        p.TotalCycle = c.TotalCycle;
        p.TotalDamage = c.TotalDamage;
        p.TotalMiss = c.TotalMiss;
        p.TotalKill = c.TotalKill;
        p.TotalKillWithNormalSkill = c.TotalKillWithNormalSkill;
        p.TotalRouletteCycle = c.TotalRouletteCycle;
        return p;
    }

    /// <summary>
    /// Writes a fighter's form into c (a new object or the local one being updated). Master data
    /// already held under the same id is kept; active skills keep their objects while the skill
    /// list is the same.
    /// </summary>
    static void FillCharacter(Battle.Character c, BattleProto.Character p, CharacterLookup lookup)
    {
        c.code = p.Code;
        c.playerId = p.PlayerId;
        c.OwnerId = p.OwnerId;
        c.team = (Battle.TeamEnum)p.Team;
        c.attribute = (AttributeTypeEnum)p.Attribute;
        c.classId = p.ClassId;
        c.priority = p.Priority;
        // KeepOrFind keeps the held row while its id still matches and fetches only when the id
        // changes: the same monster item id stays the same object, a new id is fetched, and a null
        // id gives null.
        c.monsterItem = KeepOrFind(c.monsterItem, p.MonsterItemId, m => m.Id);
        c.monsterItem2 = KeepOrFind(c.monsterItem2, p.MonsterItem2Id, m => m.Id);
        c.hp = p.Hp;
        c.maxHp = p.MaxHp;
        c.randomSpeed = p.RandomSpeed;
        c.CurrentTurnNum = p.CurrentTurnNum;
        c.MaxTurnNum = p.MaxTurnNum;
        c.CountTurn = p.CountTurn;
        c.DisableCycle = p.DisableCycle;
        c.BotMonster = KeepOrFind(c.BotMonster, p.BotMonsterId, m => m.Id);
        c.IdxScenarios = p.IdxScenarios;
        c.masterMonster = KeepOrFind(c.masterMonster, p.MasterMonsterId, m => m.Id);
        // A form without a user monster clears it. A form with the same id as the local one keeps
        // the local object unchanged, and only a different id builds a new one from the form.
        if (p.UserMonster == null)
        {
            c.userMonster = null;
        }
        else if (c.userMonster == null || c.userMonster.Id != p.UserMonster.Id)
        {
            c.userMonster = ConvertUserMonster(p.UserMonster);
        }
        c.masterEnemy = KeepOrFind(c.masterEnemy, p.MasterEnemyId, m => m.Id);
        c.specialSkill = KeepOrFind(c.specialSkill, p.SpecialSkillId, m => m.Id);

        // Active skills are filled before the states and the preparation below, because those
        // match their skills against c.activeSkills through ResolveSkill.
        c.activeSkills = FillSkills(c.activeSkills, p.ActiveSkills);
        List<string> passiveIds = p.PassiveSkillIds ?? new List<string>();
        // The passive list is rebuilt only when its ids differ in content or order: local A, B
        // against form A, B keeps the list, while against B, A it is rebuilt. Ids with no master
        // row are dropped.
        if (c.passiveSkills == null || !c.passiveSkills.Select(s => s != null ? s.Id : null).SequenceEqual(passiveIds))
        {
            c.passiveSkills = passiveIds.Select(id => FindMaster<MasterPassiveSkill>(id)).Where(s => s != null).ToList();
        }
        // States are always built anew, with c as their owner, so their skills resolve to c's own
        // skills.
        c.StatusList = p.StatusList != null ? p.StatusList.Select(s => ConvertState(s, c)).ToList() : new List<Battle.State>();
        c.RemoveStatusList = p.RemoveStatusList != null ? p.RemoveStatusList.Select(s => ConvertState(s, c)).ToList() : new List<Battle.State>();
        c.IgnoreIdxScenarios = p.IgnoreIdxScenarios != null ? new List<int>(p.IgnoreIdxScenarios) : new List<int>();
        c.PreparationReaction = ConvertPreparation(p.PreparationReaction, c);
        c.DropReward = ConvertReward(p.DropReward);
        c.IsBoss = p.IsBoss;
        c.Level = p.Level;
        c.Atk = p.Atk;
        c.Def = p.Def;
        c.Spd = p.Spd;
        c.Spd2 = p.Spd2;
        c.Spd3 = p.Spd3;
        c.ConsecutiveDamageUnit = p.ConsecutiveDamageUnit;
        c.ConsecutiveDamageAoe = p.ConsecutiveDamageAoe;
        // Passive results can name other fighters, which the lookup resolves or registers.
        c.PassiveEffectList = p.PassiveEffectList != null ? p.PassiveEffectList.Select(e => ConvertPassiveEffectResult(e, lookup)).ToList() : new List<Battle.PassiveEffectResult>();
        c.ListChangeParameters = p.ChangeParameters != null ? p.ChangeParameters.Select(ConvertChangeParameter).ToList() : new List<Battle.ChangeParameter>();
        c.PersonalityAtk = (float)p.PersonalityAtk;
        c.PersonalityDef = (float)p.PersonalityDef;
        c.PersonalitySpd = (float)p.PersonalitySpd;
        c.PersonalityHp = (float)p.PersonalityHp;
        c.HighestDamage = p.HighestDamage;
        c.HighestFeverHit = p.HighestFeverHit;
        c.SkillHighestDamage = p.SkillHighestDamage;
        c.TotalCycle = p.TotalCycle;
        c.TotalDamage = p.TotalDamage;
        c.TotalMiss = p.TotalMiss;
        c.TotalKill = p.TotalKill;
        c.TotalKillWithNormalSkill = p.TotalKillWithNormalSkill;
        c.TotalRouletteCycle = p.TotalRouletteCycle;
    }

    /// <summary>
    /// Finds fighters by code: first among those of the battle, then among those a turn carried
    /// whole, then among those the local battle had before this update (a fighter the sender has
    /// already removed, e.g. an enemy killed this turn); a fighter that is nowhere else is rebuilt
    /// from its whole form.
    /// </summary>
    sealed class CharacterLookup
    {
        /// <summary>
        /// May be null, in which case FromBattle finds nothing.
        /// </summary>
        readonly Battle.Battle _battle;
        /// <summary>
        /// The battle's fighters before the current update, or null for a lookup made for a single
        /// turn.
        /// </summary>
        readonly List<Battle.Character> _previous;
        /// <summary>
        /// Fighters rebuilt from forms, keyed by code; the first form registered for a code wins,
        /// and later ones are ignored.
        /// </summary>
        readonly Dictionary<string, Battle.Character> _carried = new Dictionary<string, Battle.Character>();

        public CharacterLookup(Battle.Battle battle, List<Battle.Character> previous = null)
        {
            _battle = battle;
            _previous = previous;
        }

        /// <summary>
        /// Takes in a fighter a turn carried whole, unless the battle has it (the battle's own
        /// state is never overwritten from a turn). A fighter the local battle had before is
        /// updated in place.
        /// </summary>
        public void Register(BattleProto.Character proto, string code)
        {
            // A null code falls back to the form's own code.
            code = code ?? (proto != null ? proto.Code : null);
            // Nothing is taken in without both a form and a code, a second time for the same code,
            // or for a code the battle already holds.
            if (proto == null || string.IsNullOrEmpty(code) || _carried.ContainsKey(code) || FromBattle(code) != null)
            {
                return;
            }
            // A fighter from before the update is refilled in place, so whoever still holds it
            // sees its new state.
            Battle.Character c = FromPrevious(code) ?? new Battle.Character { code = code };
            // Stored before FillCharacter runs, because filling can resolve passive results that
            // name this same code; those must find this entry rather than register it again
            // without end.
            _carried[code] = c;
            FillCharacter(c, proto, this);
        }

        public Battle.Character Find(string code, BattleProto.Character proto = null)
        {
            // Searches the battle first, then fighters carried by forms, and the fighters from
            // before the update only when no form is given.
            if (!string.IsNullOrEmpty(code))
            {
                Battle.Character c = FromBattle(code);
                if (c != null)
                {
                    return c;
                }
                if (_carried.TryGetValue(code, out c))
                {
                    return c;
                }
                // When a form is given, a fighter from before is not returned as it stands;
                // Register below refills it from the form first.
                if (proto == null && (c = FromPrevious(code)) != null)
                {
                    return c;
                }
            }
            // Without a form there is nothing to build, so an unknown code gives null.
            if (proto == null)
            {
                return null;
            }
            // Registers under the given code, or the form's own if none is given, then searches
            // again; that second Find returns the battle's fighter when the battle has one.
            if (!string.IsNullOrEmpty(code ?? proto.Code))
            {
                Register(proto, code);
                return Find(code ?? proto.Code);
            }
            // With no code at all, the fighter is built loose and stored nowhere, so every Find of
            // such a form returns a new object.
            Battle.Character loose = new Battle.Character();
            FillCharacter(loose, proto, this);
            return loose;
        }

        Battle.Character FromBattle(string code)
        {
            // No battle, or a battle without a fighter list, finds nothing.
            return _battle != null && _battle.characters != null ? _battle.CharacterByCode(code) : null;
        }

        Battle.Character FromPrevious(string code)
        {
            return _previous != null ? _previous.FirstOrDefault(c => c != null && c.code == code) : null;
        }
    }

    #endregion

    #region Skill, state, effects

    static BattleProto.Skill ConvertSkill(Battle.Skill skill)
    {
        // A null skill gives null, and the master skill travels by id.
        if (skill == null)
        {
            return null;
        }
        return new BattleProto.Skill
        {
            Name = skill.name,
            Attribute = (int)skill.attribute,
            MasterSkill = skill.masterSkill != null ? skill.masterSkill.Id : null,
            DamageFactor = skill.damageFactor,
            NumPoint = skill.numPoint,
            StartPoint = skill.startPoint,
            SkillStatus = skill.skillStatus != null ? skill.skillStatus.Select(s => (int)s).ToList() : new List<int>(),
        };
    }

    static Battle.Skill ConvertSkill(BattleProto.Skill proto)
    {
        if (proto == null)
        {
            return null;
        }
        Battle.Skill skill = new Battle.Skill();
        // The master row is set here and not in FillSkill, so refilling a kept skill never changes
        // its master skill.
        skill.masterSkill = FindMaster<MasterSkill>(proto.MasterSkill);
        FillSkill(skill, proto);
        return skill;
    }

    static void FillSkill(Battle.Skill skill, BattleProto.Skill proto)
    {
        skill.name = proto.Name;
        skill.attribute = (AttributeTypeEnum)proto.Attribute;
        skill.damageFactor = proto.DamageFactor;
        skill.numPoint = proto.NumPoint;
        skill.startPoint = proto.StartPoint;
        skill.skillStatus = proto.SkillStatus != null ? proto.SkillStatus.Select(s => (StatusTypeEnum)s).ToList() : new List<StatusTypeEnum>();
    }

    /// <summary>
    /// The active skills of a fighter: the same objects, updated, while the list holds the same
    /// master skills in the same order; else a new list.
    /// </summary>
    static List<Battle.Skill> FillSkills(List<Battle.Skill> current, List<BattleProto.Skill> protos)
    {
        // A null form list counts as empty.
        protos = protos ?? new List<BattleProto.Skill>();
        // Reuse needs equal, nonzero counts. Local [m1, m2] against form [m1, m2] keeps both
        // objects and refills them, while a form of [m1] or [m2, m1] builds a new list; an empty
        // local list always gives a new one.
        if (current != null && current.Count == protos.Count && current.Count > 0)
        {
            bool same = true;
            for (int i = 0; i < protos.Count; i++)
            {
                string id = current[i] != null && current[i].masterSkill != null ? current[i].masterSkill.Id : null;
                // A null local entry, or a master skill that differs at any position, ends reuse.
                if (current[i] == null || id != protos[i].MasterSkill)
                {
                    same = false;
                    break;
                }
            }
            if (same)
            {
                for (int i = 0; i < protos.Count; i++)
                {
                    FillSkill(current[i], protos[i]);
                }
                return current;
            }
        }
        return protos.Select(ConvertSkill).ToList();
    }

    /// <summary>
    /// A skill that names one of the owner's active skills (same master skill, same points) is that
    /// skill; any other is a new object.
    /// </summary>
    static Battle.Skill ResolveSkill(BattleProto.Skill proto, Battle.Character owner)
    {
        if (proto == null)
        {
            return null;
        }
        // The first active skill with the same master id, start point and point count wins, so two
        // skills of the same master are told apart by their points.
        if (owner != null && owner.activeSkills != null)
        {
            Battle.Skill own = owner.activeSkills.FirstOrDefault(s => s != null && s.masterSkill != null && s.masterSkill.Id == proto.MasterSkill
                && s.startPoint == proto.StartPoint && s.numPoint == proto.NumPoint);
            if (own != null)
            {
                return own;
            }
        }
        // With no owner or no match, a new object is built; it is equal in content to the sent
        // skill but is not any skill the fighter holds.
        return ConvertSkill(proto);
    }

    static BattleProto.State ConvertState(Battle.State state)
    {
        // Effected skills travel whole, and the reader matches them back to the owner.
        return new BattleProto.State
        {
            Name = state.name,
            MasterStateEffect = state.masterStateEffect != null ? state.masterStateEffect.Id : null,
            CountCycle = state.countCycle,
            EffectedSkills = state.effectedSkills != null ? state.effectedSkills.Where(s => s != null).Select(ConvertSkill).ToList() : new List<BattleProto.Skill>(),
            EffectedPoint = state.effectedPoint != null ? new List<int>(state.effectedPoint) : new List<int>(),
            SlipValue = state.slipValue,
        };
    }

    static Battle.State ConvertState(BattleProto.State proto, Battle.Character owner)
    {
        // The master effect goes to the constructor and may be null when the id is missing or
        // unknown.
        Battle.State state = new Battle.State(FindMaster<MasterStateEffect>(proto.MasterStateEffect));
        state.name = proto.Name;
        state.countCycle = proto.CountCycle;
        state.slipValue = proto.SlipValue;
        // Skills resolve against the owner: FillCharacter passes the fighter itself, and
        // ConvertEffectResult passes the effect's target.
        state.effectedSkills = proto.EffectedSkills != null ? proto.EffectedSkills.Select(s => ResolveSkill(s, owner)).ToList() : new List<Battle.Skill>();
        state.effectedPoint = proto.EffectedPoint != null ? new List<int>(proto.EffectedPoint) : new List<int>();
        return state;
    }

    static BattleProto.PreparationEffect ConvertPreparation(Battle.PreparationEffect effect)
    {
        if (effect == null)
        {
            return null;
        }
        // Null reactions are sent as empty strings.
        return new BattleProto.PreparationEffect
        {
            DisableCycle = effect.DisableCycle,
            EffectReaction = effect.EffectReaction != null ? effect.EffectReaction.Select(c => c ?? string.Empty).ToList() : new List<string>(),
            UsedSkill = ConvertSkill(effect.UsedSkill),
        };
    }

    static Battle.PreparationEffect ConvertPreparation(BattleProto.PreparationEffect proto, Battle.Character owner)
    {
        if (proto == null)
        {
            return null;
        }
        // The reaction list is copied, and the used skill resolves to one of the owner's skills
        // when it matches one.
        return new Battle.PreparationEffect
        {
            DisableCycle = proto.DisableCycle,
            EffectReaction = proto.EffectReaction != null ? new List<string>(proto.EffectReaction) : new List<string>(),
            UsedSkill = ResolveSkill(proto.UsedSkill, owner),
        };
    }

    static BattleProto.ChangeParameter ConvertChangeParameter(Battle.ChangeParameter change)
    {
        return new BattleProto.ChangeParameter
        {
            Parameter = (int)change.parameter,
            CountCycle = change.countCycle,
            IsDisable = change.isDisable,
            Value = change.value,
            TimeStamp = change.TimeStamp,
            IsRouletteItem = change.IsRouletteItem,
        };
    }

    static Battle.ChangeParameter ConvertChangeParameter(BattleProto.ChangeParameter proto)
    {
        return new Battle.ChangeParameter
        {
            parameter = (Battle.ParameterEnum)proto.Parameter,
            countCycle = proto.CountCycle,
            isDisable = proto.IsDisable,
            value = proto.Value,
            TimeStamp = proto.TimeStamp,
            IsRouletteItem = proto.IsRouletteItem,
        };
    }

    static BattleProto.PassiveEffectResult ConvertPassiveEffectResult(Battle.PassiveEffectResult result)
    {
        // Only codes are written, so a reader with no whole form to go on also searches the
        // fighters from before the update.
        return new BattleProto.PassiveEffectResult
        {
            CharacterCode = CodeOf(result.character),
            TargetCode = CodeOf(result.target),
            PassiveEffect = result.passiveEffect != null ? result.passiveEffect.Id : null,
            MonsterItem = result.MonsterItem != null ? result.MonsterItem.Id : null,
            ResultType = (int)result.ResultType,
            IsNew = result.IsNew,
            TimeStamp = result.TimeStamp,
        };
    }

    static Battle.PassiveEffectResult ConvertPassiveEffectResult(BattleProto.PassiveEffectResult proto, CharacterLookup lookup)
    {
        // Character and target each go through the lookup together with any whole form the message
        // holds; with neither a match nor a form they stay null.
        return new Battle.PassiveEffectResult
        {
            character = lookup.Find(proto.CharacterCode, proto.Character),
            target = lookup.Find(proto.TargetCode, proto.Target),
            passiveEffect = FindMaster<MasterPassiveEffect>(proto.PassiveEffect),
            MonsterItem = FindMaster<MasterMonsterItem>(proto.MonsterItem),
            ResultType = (Battle.PassiveResultTypeEnum)proto.ResultType,
            IsNew = proto.IsNew,
            TimeStamp = proto.TimeStamp,
        };
    }

    static BattleProto.EffectResult ConvertEffectResult(Battle.EffectResult result)
    {
        // Both fighters travel whole and by code, so the reader can still resolve an effect on a
        // fighter that has since left the battle.
        return new BattleProto.EffectResult
        {
            CurCharacter = ConvertCharacter(result.curCharacter),
            CurCharCode = CodeOf(result.curCharacter),
            Target = ConvertCharacter(result.target),
            TargetCode = CodeOf(result.target),
            Skill = result.skill != null ? result.skill.Id : null,
            SkillEffect = result.skillEffect != null ? result.skillEffect.Id : null,
            PassiveEffect = result.passiveEffect != null ? result.passiveEffect.Where(p => p != null).Select(ConvertPassiveEffectResult).ToList() : new List<BattleProto.PassiveEffectResult>(),
            Parameter = (int)result.parameter,
            Value = result.value,
            NumCycle = result.numCycle,
            Gold = result.gold,
            SpecialSkillTurn = result.specialSkillTurn,
            AddState = result.addState != null ? result.addState.Where(s => s != null).Select(ConvertState).ToList() : new List<BattleProto.State>(),
            RemoveStateType = result.removeStateType != null ? result.removeStateType.Select(s => (int)s).ToList() : new List<int>(),
            IsCritical = result.isCritical,
            IsDisable = result.isDisable,
            IsPreparation = result.isPreparation,
            IsSuccessRate = result.isSuccessRate,
            ResistanceAttribute = result.resistanceAttribute,
            UnFrezzeSkill = ConvertSkill(result.UnFrezzeSkill),
            ItemEffectType = (int)result.ItemEffectType,
            ResultType = (int)result.ResultType,
            SkipShowDamage = result.skipShowDamage,
            RainbowSkill = ConvertSkill(result.RainbowSkill),
            IsRebirth = result.IsRebirth,
            IsSkipShowEffect = result.IsSkipShowEffect,
            FilledRainBow = result.FilledRainBow != null ? new List<int>(result.FilledRainBow) : new List<int>(),
            MinusHp = result.MinusHp,
        };
    }

    static Battle.EffectResult ConvertEffectResult(BattleProto.EffectResult proto, CharacterLookup lookup)
    {
        Battle.EffectResult result = new Battle.EffectResult();
        // The fighters are resolved first, because the states and skills below use them as owners.
        result.curCharacter = lookup.Find(proto.CurCharCode, proto.CurCharacter);
        result.target = lookup.Find(proto.TargetCode, proto.Target);
        result.skill = FindMaster<MasterSkill>(proto.Skill);
        result.skillEffect = FindMaster<MasterSkillEffect>(proto.SkillEffect);
        result.passiveEffect = proto.PassiveEffect != null ? proto.PassiveEffect.Select(p => ConvertPassiveEffectResult(p, lookup)).ToList() : new List<Battle.PassiveEffectResult>();
        result.parameter = (Battle.ParameterEnum)proto.Parameter;
        result.value = proto.Value;
        result.numCycle = proto.NumCycle;
        result.gold = proto.Gold;
        result.specialSkillTurn = proto.SpecialSkillTurn;
        // Added states belong to the target, so their skills resolve against the target's skills.
        result.addState = proto.AddState != null ? proto.AddState.Select(s => ConvertState(s, result.target)).ToList() : new List<Battle.State>();
        result.removeStateType = proto.RemoveStateType != null ? proto.RemoveStateType.Select(s => (StatusTypeEnum)s).ToList() : new List<StatusTypeEnum>();
        result.isCritical = proto.IsCritical;
        result.isDisable = proto.IsDisable;
        result.isPreparation = proto.IsPreparation;
        result.isSuccessRate = proto.IsSuccessRate;
        result.resistanceAttribute = proto.ResistanceAttribute;
        // UnFrezzeSkill is matched against the target and RainbowSkill against the acting fighter.
        result.UnFrezzeSkill = ResolveSkill(proto.UnFrezzeSkill, result.target);
        result.ItemEffectType = (ItemTypeEnum)proto.ItemEffectType;
        result.ResultType = (Battle.ResultTypeEnum)proto.ResultType;
        result.skipShowDamage = proto.SkipShowDamage;
        result.RainbowSkill = ResolveSkill(proto.RainbowSkill, result.curCharacter);
        result.IsRebirth = proto.IsRebirth;
        result.IsSkipShowEffect = proto.IsSkipShowEffect;
        result.FilledRainBow = proto.FilledRainBow != null ? new List<int>(proto.FilledRainBow) : new List<int>();
        result.MinusHp = proto.MinusHp;
        return result;
    }

    static BattleProto.SkillResult ConvertSkillResult(Battle.SkillResult result)
    {
        // Only the attacker's code is written.
        return new BattleProto.SkillResult
        {
            AttackerCode = CodeOf(result.attacker),
            Skill = result.skill != null ? result.skill.Id : null,
        };
    }

    static Battle.SkillResult ConvertSkillResult(BattleProto.SkillResult proto, CharacterLookup lookup)
    {
        // The attacker is found by code, or built from a whole form when the message holds one.
        return new Battle.SkillResult
        {
            attacker = lookup.Find(proto.AttackerCode, proto.Attacker),
            skill = FindMaster<MasterSkill>(proto.Skill),
        };
    }

    static BattleProto.Result ConvertRouletteResult(Roulette.Result result)
    {
        if (result == null)
        {
            return null;
        }
        // Poison effects travel whole, each carrying both of its fighters.
        return new BattleProto.Result
        {
            Name = result.name,
            IdxStop = result.idxStop,
            IdxStopAt = result.idxStopAt,
            Skill = ConvertSkill(result.skill),
            IsCoop = result.isCoop,
            IsSkip = result.isSkip,
            ListPoisionEffect = result.listPoisonEffect != null ? result.listPoisonEffect.Where(e => e != null).Select(ConvertEffectResult).ToList() : new List<BattleProto.EffectResult>(),
        };
    }

    static Roulette.Result ConvertRouletteResult(BattleProto.Result proto, Battle.Character owner, CharacterLookup lookup)
    {
        if (proto == null)
        {
            return null;
        }
        // The roulette skill resolves against owner, which ConvertTurn passes as the acting
        // fighter.
        return new Roulette.Result
        {
            name = proto.Name,
            idxStop = proto.IdxStop,
            idxStopAt = proto.IdxStopAt,
            skill = ResolveSkill(proto.Skill, owner),
            isCoop = proto.IsCoop,
            isSkip = proto.IsSkip,
            listPoisonEffect = proto.ListPoisionEffect != null ? proto.ListPoisionEffect.Select(e => ConvertEffectResult(e, lookup)).ToList() : new List<Battle.EffectResult>(),
        };
    }

    #endregion

    #region Team, waves, results

    static BattleProto.Team ConvertTeam(Battle.Team team)
    {
        // Coop flags and roulette items are copied into new lists.
        return new BattleProto.Team
        {
            TeamEnum = (int)team.team,
            FeverGauge = team.feverGauge,
            FeverGaugeMax = team.feverGaugeMax,
            CoopFilled = team.coopFilled != null ? new List<bool>(team.coopFilled) : new List<bool>(),
            IsFever = team.isFever,
            IsCoop = team.isCoop,
            RouletteItems = team.RouletteItems != null ? team.RouletteItems.Where(r => r != null).Select(ConvertRouletteItem).ToList() : new List<BattleProto.RouletteItemResult>(),
            IsFirstTurn = team.IsFirstTurn,
        };
    }

    static void FillTeam(Battle.Team team, BattleProto.Team proto)
    {
        team.feverGauge = proto.FeverGauge;
        team.feverGaugeMax = proto.FeverGaugeMax;
        // An empty coop list keeps the local flags: a form of [] leaves local [true, false] as it
        // is, while a form of [false, false] replaces it. Roulette items are always replaced.
        if (proto.CoopFilled != null && proto.CoopFilled.Count > 0)
        {
            // Stored as an array, although the form holds a list.
            team.coopFilled = proto.CoopFilled.ToArray();
        }
        team.isFever = proto.IsFever;
        team.isCoop = proto.IsCoop;
        team.RouletteItems = proto.RouletteItems != null ? proto.RouletteItems.Select(ConvertRouletteItem).ToList() : new List<Battle.RouletteItemResult>();
        team.IsFirstTurn = proto.IsFirstTurn;
    }

    static BattleProto.RouletteItemResult ConvertRouletteItem(Battle.RouletteItemResult item)
    {
        // Null member names are sent as empty strings.
        return new BattleProto.RouletteItemResult
        {
            RoulettePointIdx = item.RoulettePointIdx,
            Item = (int)item.Item,
            ItemLevel = item.ItemLevel,
            ItemCountTurn = item.ItemCountTurn,
            ItemWidth = item.ItemWidth,
            IsItem2 = item.IsItem2,
            EffectMember = item.EffectMember,
            EffectCycle = item.EffectCycle,
            EffectedMemers = item.EffectedMemers != null ? item.EffectedMemers.Select(m => m ?? string.Empty).ToList() : new List<string>(),
        };
    }

    static Battle.RouletteItemResult ConvertRouletteItem(BattleProto.RouletteItemResult proto)
    {
        return new Battle.RouletteItemResult
        {
            RoulettePointIdx = proto.RoulettePointIdx,
            Item = (ItemTypeEnum)proto.Item,
            ItemLevel = proto.ItemLevel,
            ItemCountTurn = proto.ItemCountTurn,
            ItemWidth = proto.ItemWidth,
            IsItem2 = proto.IsItem2,
            EffectMember = proto.EffectMember,
            EffectCycle = proto.EffectCycle,
            EffectedMemers = proto.EffectedMemers != null ? new List<string>(proto.EffectedMemers) : new List<string>(),
        };
    }

    static BattleProto.Wave ConvertWave(MasterStage.Wave wave)
    {
        // Waves travel with their own fields rather than by id, and they read back as new
        // MasterStage.Wave objects, not as master rows.
        return new BattleProto.Wave
        {
            Id = wave.Id,
            AnimationId = wave.AnimationId,
            Rate = wave.Rate,
            ReceiveExp = wave.ReceiveExp,
        };
    }

    static MasterStage.Wave ConvertWave(BattleProto.Wave proto)
    {
        return new MasterStage.Wave
        {
            Id = proto.Id,
            AnimationId = proto.AnimationId,
            Rate = proto.Rate,
            ReceiveExp = proto.ReceiveExp,
        };
    }

    static BattleProto.BattleResultAction ConvertBattleResult(Battle.BattleResultAction result)
    {
        if (result == null)
        {
            // Null gives null, and ConvertSimpleBattle then sends no result.
            return null;
        }
        return new BattleProto.BattleResultAction
        {
            StageId = result.StageId,
            AreaType = (int)result.AreaType,
            IsDaily = result.IsDaily,
            HostId = result.HostId,
            IsMulti = result.IsMulti,
            ClientList = result.ClientList != null ? result.ClientList.Select(c => c ?? string.Empty).ToList() : new List<string>(),
            MonsterList = result.MonsterList != null ? result.MonsterList.Where(m => m != null).Select(ConvertMonsterObj).ToList() : new List<BattleProto.MonsterObj>(),
            TeamEnemyList = result.TeamEnemyList != null ? result.TeamEnemyList.Select(e => e ?? string.Empty).ToList() : new List<string>(),
            TotalFever = result.TotalFever,
            TotalCoop = result.TotalCoop,
            TotalTurn = result.TotalTurn,
            Duration = result.Duration,
            TeamWin = (int)result.TeamWin,
            RoomId = result.RoomId,
            AreaId = result.AreaId,
            IsGiveUp = result.IsGiveUp,
            AutoDuration = result.AutoDuration,
        };
    }

    /// <summary>
    /// Writes the sent result into the local one; its log type follows the battle as when it was
    /// first made, and the stamina cost is read again from the stage.
    /// </summary>
    static void FillBattleResult(Battle.BattleResultAction result, BattleProto.BattleResultAction proto, Battle.Battle battle)
    {
        // The log type is set from the battle's kind on every fill, so a result read into a score
        // battle is logged as a hero-challenge result.
        result.actionType = battle.IsScoreBattle ? ActionLogType.HERO_CHALLENGE_BATTLE_RESULT_START : ActionLogType.BATTLE_RESULT_START;
        result.StageId = proto.StageId;
        result.AreaType = (AreaTypeEnum)proto.AreaType;
        result.IsDaily = proto.IsDaily;
        result.HostId = proto.HostId;
        result.IsMulti = proto.IsMulti;
        result.ClientList = proto.ClientList != null ? new List<string>(proto.ClientList) : new List<string>();
        result.MonsterList = proto.MonsterList != null ? proto.MonsterList.Select(ConvertMonsterObj).ToList() : new List<CommonObj.MonsterObj>();
        result.TeamEnemyList = proto.TeamEnemyList != null ? new List<string>(proto.TeamEnemyList) : new List<string>();
        result.TotalFever = proto.TotalFever;
        result.TotalCoop = proto.TotalCoop;
        result.TotalTurn = proto.TotalTurn;
        result.Duration = proto.Duration;
        result.TeamWin = (Battle.TeamEnum)proto.TeamWin;
        result.RoomId = proto.RoomId;
        result.AreaId = proto.AreaId;
        result.IsGiveUp = proto.IsGiveUp;
        result.AutoDuration = proto.AutoDuration;
        // The cost is looked up only while it is still 0, so a nonzero local cost is kept.
        if (result.StaminaCost == 0)
        {
            result.GetInfoStaminaCost();
        }
    }

    static BattleProto.MonsterObj ConvertMonsterObj(CommonObj.MonsterObj monster)
    {
        // The used-skill counts are copied into a new list.
        return new BattleProto.MonsterObj
        {
            UserMonsterId = monster.UserMonsterId,
            MasterMonsterId = monster.MasterMonsterId,
            Level = monster.Level,
            AttributeType = (int)monster.AttributeType,
            Position = monster.Position,
            MonsterName = monster.MonsterName,
            RarityType = (int)monster.RarityType,
            OwnerId = monster.OwnerId,
            CountUsedSkillList = monster.CountUsedSkillList != null ? new List<CommonObj.ItemNum>(monster.CountUsedSkillList) : new List<CommonObj.ItemNum>(),
            Overlimit = monster.Overlimit,
            RebirthTime = monster.RebirthTime,
            ItemId = monster.ItemId,
            EffortHp = monster.EffortHp,
            EffortDef = monster.EffortDef,
            EffortSpd = monster.EffortSpd,
            EffortAtk = monster.EffortAtk,
            TotalDie = monster.TotalDie,
        };
    }

    static CommonObj.MonsterObj ConvertMonsterObj(BattleProto.MonsterObj proto)
    {
        return new CommonObj.MonsterObj
        {
            UserMonsterId = proto.UserMonsterId,
            MasterMonsterId = proto.MasterMonsterId,
            Level = proto.Level,
            AttributeType = (AttributeTypeEnum)proto.AttributeType,
            Position = proto.Position,
            MonsterName = proto.MonsterName,
            RarityType = (RarityTypeEnum)proto.RarityType,
            OwnerId = proto.OwnerId,
            CountUsedSkillList = proto.CountUsedSkillList != null ? new List<CommonObj.ItemNum>(proto.CountUsedSkillList) : new List<CommonObj.ItemNum>(),
            Overlimit = proto.Overlimit,
            RebirthTime = proto.RebirthTime,
            ItemId = proto.ItemId,
            EffortHp = proto.EffortHp,
            EffortDef = proto.EffortDef,
            EffortSpd = proto.EffortSpd,
            EffortAtk = proto.EffortAtk,
            TotalDie = proto.TotalDie,
        };
    }

    static BattleProto.HeroChallengeFinalResult ConvertFinalResult(Battle.HeroChallengeFinalResult result)
    {
        if (result == null)
        {
            return null;
        }
        return new BattleProto.HeroChallengeFinalResult
        {
            AliveMonsterPoint = result.AliveMonsterPoint,
            CrushingTurnBonus = result.CrushingTurnBonus,
            HpBonus = result.HpBonus,
            DifferentMonsterBonus = result.DifferentMonsterBonus,
            HighestDamageBonus = result.HighestDamageBonus,
            WaveResults = result.WaveResults != null ? result.WaveResults.Where(w => w != null).Select(ConvertWaveResult).ToList() : new List<BattleProto.HeroChallengeWaveResult>(),
        };
    }

    static Battle.HeroChallengeFinalResult ConvertFinalResult(BattleProto.HeroChallengeFinalResult proto)
    {
        // Has no null check; MergeBattle checks for a null form before calling it.
        return new Battle.HeroChallengeFinalResult
        {
            AliveMonsterPoint = proto.AliveMonsterPoint,
            CrushingTurnBonus = proto.CrushingTurnBonus,
            HpBonus = proto.HpBonus,
            DifferentMonsterBonus = proto.DifferentMonsterBonus,
            HighestDamageBonus = proto.HighestDamageBonus,
            WaveResults = proto.WaveResults != null ? proto.WaveResults.Select(ConvertWaveResult).ToList() : new List<Battle.HeroChallengeWaveResult>(),
        };
    }

    static BattleProto.HeroChallengeWaveResult ConvertWaveResult(Battle.HeroChallengeWaveResult result)
    {
        if (result == null)
        {
            return null;
        }
        return new BattleProto.HeroChallengeWaveResult
        {
            WaveId = result.WaveId,
            BattleScore = result.BattleScore,
            CoopFinishPoint = result.CoopFinishPoint,
            FourthPlayerFinishBonus = result.FourthPlayerFinishBonus,
            SpecialSkillFinishBonus = result.SpecialSkillFinishBonus,
            CriticalFinishBonus = result.CriticalFinishBonus,
            OverKillBonus = result.OverKillBonus,
            BattleItemBonus = result.BattleItemBonus,
        };
    }

    static Battle.HeroChallengeWaveResult ConvertWaveResult(BattleProto.HeroChallengeWaveResult proto)
    {
        // Has no null check; MergeBattle checks the current wave result before calling it.
        return new Battle.HeroChallengeWaveResult
        {
            WaveId = proto.WaveId,
            BattleScore = proto.BattleScore,
            CoopFinishPoint = proto.CoopFinishPoint,
            FourthPlayerFinishBonus = proto.FourthPlayerFinishBonus,
            SpecialSkillFinishBonus = proto.SpecialSkillFinishBonus,
            CriticalFinishBonus = proto.CriticalFinishBonus,
            OverKillBonus = proto.OverKillBonus,
            BattleItemBonus = proto.BattleItemBonus,
        };
    }

    #endregion

    #region Master data

    static List<T> Refill<T>(List<T> list, IEnumerable<T> items)
    {
        // items is copied before the Clear, so a lazy query that reads list itself still sees its
        // old contents. For example, list [a, b] with items [c] ends as the same list object
        // holding [c]. A null list returns a new list, and null items clear the list.
        List<T> fresh = items != null ? items.ToList() : new List<T>();
        if (list == null)
        {
            return fresh;
        }
        list.Clear();
        list.AddRange(fresh);
        return list;
    }

    static T FindMaster<T>(string id) where T : class, JsonSerializer, new()
    {
        // A null or empty id gives null without any lookup; otherwise the row comes by id from the
        // CRUD store for the model type.
        if (string.IsNullOrEmpty(id))
        {
            return null;
        }
        return CRUDFactory.GetCRUDByModel<T>().FindById(id);
    }

    static T KeepOrFind<T>(T current, string id, Func<T, string> idOf) where T : class, JsonSerializer, new()
    {
        // A held row with id X is kept when the id is X, a new id Y fetches row Y, and a null id
        // with a held row whose id is not null gives null.
        if (current != null && idOf(current) == id)
        {
            return current;
        }
        return FindMaster<T>(id);
    }

    #endregion
}
