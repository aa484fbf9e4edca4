/*
 * Advances a battle turn by turn and settles its results. NextTurn is the entry point: it collects
 * drops from characters that died, applies a continue or rebirth, and then either closes the game
 * or wave or picks the next turn's kind (fever, coop or normal skill) and actor. Wave changes go
 * through NextWaveLogic, which heals team A, refills enemy slots and repairs the shared sortTurn
 * order. DefineMonster picks a summon by turning the chain gauge from GaugeCalculate into a rank
 * and testing recipe conditions through CheckFailSummonCondition. EndPvp and EndArena decide
 * winners and rewards, and NextTurn saves a checkpoint after every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppData;
using Gameprotobuf;
using UnityEngine;
using static CommonObj;

namespace Battle
{
    public partial class BattleLogic
    {
        /// <summary>
        /// Applies every effect of the turn to its target, but only outside PVP; in PVP the effects
        /// are left untouched here, yet TotalCoop is still counted.
        /// </summary>
        public static void DoChain(Battle model, Turn turn, ResultTypeEnum doType = ResultTypeEnum.SKILL)
        {
            if (model.BattleInfo != BattleType.PVP)
            {
                foreach (EffectResult effect in turn.effects)
                {
                    switch (effect.parameter)
                    {
                        case ParameterEnum.HP:
                            // Called before hp changes, so the overkill bonus sees the target's hp
                            // from before this hit.
                            UpdateOverKillBonus(model, effect);
                            // Clamps hp to the range 0..maxHp. For example, with hp 100 and maxHp
                            // 120, a value of -150 gives 0, and a value of +50 gives 150, which is
                            // cut to 120.
                            effect.target.hp = Math.Max(0, effect.target.hp + effect.value);
                            effect.target.hp = Math.Min(effect.target.hp, effect.target.maxHp);
                            // Adds the raw, unclamped value, so overkill damage and overheal still
                            // count in the total.
                            model.TotalHpEffect += effect.value;
                            if (effect.skillEffect != null && effect.skillEffect.IsAtkEffect)
                            {
                                // Any attack effect wakes the target by removing all of its SLEEP
                                // states.
                                effect.target.StatusList.RemoveAll(s => s.masterStateEffect.StatusType == StatusTypeEnum.SLEEP);
                            }
                            UpdateFeverGauge(model, effect);
                            break;
                        case ParameterEnum.ATK:
                        case ParameterEnum.DEF:
                        case ParameterEnum.SPD:
                        case ParameterEnum.CRIT:
                            // Stat effects are stored as timed ChangeParameter entries with their
                            // cycle count rather than written to the stat directly, and the value
                            // is truncated to int.
                            effect.target.ListChangeParameters.Add(new ChangeParameter(effect.parameter, effect.numCycle, (int)effect.value, effect.isDisable));
                            // Cached stats must be dropped so that the next read includes the new
                            // change.
                            effect.target.ClearCacheParameter();
                            break;
                        default:
                            break;
                    }
                    if (effect.addState != null && effect.isSuccessRate)
                    {
                        // States are attached only when the success roll passed.
                        effect.target.StatusList.AddRange(effect.addState);
                    }
                    if (effect.removeStateType.Count > 0)
                    {
                        // Removal runs after the add, so a state whose type is in both the add
                        // list and the remove list ends up removed.
                        effect.target.StatusList.RemoveAll(s => effect.removeStateType.Contains(s.masterStateEffect.StatusType));
                    }
                }
            }
            model.BattleResult.TotalCoop++;
        }
        /// <summary>
        /// The tutorial always gets one fixed summon. Otherwise the gauge rank selects a pool,
        /// recipe monsters are tried in random order against their conditions, and the first to
        /// pass them all wins. If none pass, a random non-recipe monster of the same rank is
        /// returned.
        /// </summary>
        private static MasterSummonMonster DefineMonster(Battle model, Turn turn)
        {
            RankTypeEnum summonRank;
            if (model.IsTutorial) {
                return CRUDFactory.GetCRUDByModel<MasterSummonMonster>().FindById("13");
            }
            // Ranks are chosen by upper bounds. A gauge at or below CHAIN_RANK_1 is RANK_1, at or
            // below CHAIN_RANK_2 is RANK_2, at or below CHAIN_RANK_3 is RANK_3, and anything above
            // is RANK_4.
            int Rank = GaugeCalculate(turn);
            if (Rank <= BattleConstant.CHAIN_RANK_1)
            {
                summonRank = RankTypeEnum.RANK_1;
            } else if (Rank <= BattleConstant.CHAIN_RANK_2)
            {
                summonRank = RankTypeEnum.RANK_2;
            } else if (Rank <= BattleConstant.CHAIN_RANK_3)
            {
                summonRank = RankTypeEnum.RANK_3;
            } else
            {
                summonRank = RankTypeEnum.RANK_4;
            }
            List<MasterSummonMonster> lstMonster = CRUDFactory.GetCRUDByModel<MasterSummonMonster>().GetListAll().Where(m => m.RankType == summonRank).OrderBy(m => m.Id).ToList();
            // Each recipe monster gets a random sort key, so candidates are tried in a random
            // order. The query runs lazily when the foreach below starts.
            IOrderedEnumerable<MasterSummonMonster> lstRange = lstMonster.Where(m => m.IsRecipe == true).OrderBy(s => RandomService.RandomRange(0, 100, GetRandomSeed(model, BattleSeed.SUMMON_MONSTER)));
            var teamA = model.Characters(turn.info.team);
            foreach (MasterSummonMonster masterMonster in lstRange)
            {
                // An AllySurvive of 0 means no constraint; any other value must equal the acting
                // team's character count exactly.
                if (masterMonster.AllySurvive != 0 && masterMonster.AllySurvive != teamA.Count)
                {
                    continue;
                }
                var totalHp = teamA.Sum(s => (long)s.hp);
                var totalMaxHp = teamA.Sum(s => (long)s.maxHp);
                // Integer percentage of team hp. For example, 750 of 1000 gives 75, which is
                // passed as text to the filter with the monster's Hp threshold.
                var teamHp = 100 * totalHp / totalMaxHp;
                if (masterMonster.AllyHpObj.ConstraintType != FilterConstraintTypeEnum.NONE)
                {
                    if (!SF.Get<UserFilterService>().Operation(teamHp.ToString(), masterMonster.AllyHpObj.ConstraintType, masterMonster.AllyHpObj.Hp.ToString()))
                    {
                        continue;
                    }
                }
                if (masterMonster.SkillAttributeTypeList.Count > 0)
                {
                    // Each condition block builds matching string-keyed counts on both sides, from
                    // the team and from the recipe, and skips the monster if
                    // CheckFailSummonCondition reports a mismatch.
                    var teamContext = turn.skills.GroupBy(s => s.skill.AttributeType)
                        .ToDictionary(s => s.Key.ToString(), s => s.Count());
                    var summonCondition = masterMonster.SkillAttributeTypeList.GroupBy(s => s.Type)
                        .ToDictionary(s => s.Key.ToString(), s => s.Count());
                    if (CheckFailSummonCondition(teamContext, summonCondition, masterMonster.IsAnySkillAttribute))
                    {
                        continue;
                    }
                }
                if (masterMonster.SkillAliasTypeList.Count > 0)
                {
                    var teamContext = turn.skills.GroupBy(s => s.skill.SkillAliasType)
                        .ToDictionary(s => s.Key.ToString(), s => s.Count());
                    var summonCondition = masterMonster.SkillAliasTypeList.GroupBy(s => s.Type)
                        .ToDictionary(s => s.Key.ToString(), s => s.Count());
                    if (CheckFailSummonCondition(teamContext, summonCondition, masterMonster.IsAnySkillAlias))
                    {
                        continue;
                    }
                }
                if (masterMonster.AllyAttributeTypeList.Count > 0)
                {
                    var teamContext = teamA.GroupBy(s => s.masterMonster.AttributeType)
                        .ToDictionary(s => s.Key.ToString(), s => s.Count());
                    var summonCondition = masterMonster.AllyAttributeTypeList.GroupBy(s => s.Type)
                        .ToDictionary(s => s.Key.ToString(), s => s.Count());
                    if (CheckFailSummonCondition(teamContext, summonCondition, masterMonster.IsAnyAllyAttribute))
                    {
                        continue;
                    }
                }
                if (masterMonster.AllyStatusTypeList.Count > 0)
                {
                    // Counts every status on every ally, so two allies each poisoned count as 2
                    // for that status type.
                    var teamContext = teamA.SelectMany(s => s.StatusList).GroupBy(s => s.masterStateEffect.StatusType)
                            .ToDictionary(s => s.Key.ToString(), s => s.Count());
                    var summonCondition = masterMonster.AllyStatusTypeList.GroupBy(s => s.Type)
                        .ToDictionary(s => s.Key.ToString(), s => s.Count());
                    if (CheckFailSummonCondition(teamContext, summonCondition, masterMonster.IsAnyAllyStatus))
                    {
                        continue;
                    }
                }
                if (masterMonster.AllyClassList.Count > 0)
                {
                    var teamContext = teamA.GroupBy(s => s.classId).ToDictionary(s => s.Key.ToString(), s => s.Count());
                    var summonCondition = masterMonster.AllyClassList.GroupBy(s => s.Id)
                        .ToDictionary(s => s.Key.ToString(), s => s.Count());
                    if (CheckFailSummonCondition(teamContext, summonCondition, masterMonster.IsAnyAllyClass))
                    {
                        continue;
                    }
                }
                // All checks that apply have passed; checks whose lists are empty are skipped.
                return masterMonster;
            }
            // Fallback pool, reached only when no recipe monster qualified.
            lstMonster = lstMonster.Where(s => s.IsRecipe == false).ToList();
            if (lstMonster.Count == 0)
            {
                return null; // Summon should not fail but to be sure
            }
            int randomMonster;
            randomMonster = RandomService.RandomRange(0, lstMonster.Count() - 1, GetRandomSeed(model, BattleSeed.SUMMON_MONSTER));
            return lstMonster[randomMonster];
        }
        /// <summary>
        /// Returns true as soon as one required key is missing from the team or has the wrong
        /// count. With isAny false the count must be equal; with isAny true it must be at least the
        /// required one. For example, a condition of FIRE:2 against a team with FIRE:3 fails
        /// exactly but passes with isAny. An empty condition set never fails.
        /// </summary>
        private static bool CheckFailSummonCondition(Dictionary<string, int> teamContext, Dictionary<string, int> summonCondition, bool isAny)
        {
            var isFail = false;
            foreach (var condition in summonCondition)
            {
                if (teamContext.TryGetValue(condition.Key, out int value))
                {
                    if ((value == condition.Value && !isAny) || (value >= condition.Value && isAny))
                        continue;
                }
                isFail = true;
                break;
            }
            return isFail;
        }
        /// <summary>
        /// Sums gauge over the turn's skills in order. A miss adds a rarity-based amount and then
        /// lifts the running total to at least CHAIN_GAUGE_MIN, while a hit adds SkillGauge and
        /// caps the running total at CHAIN_RANK_4. The clamps apply to the total so far, so the
        /// order of skills can change the result.
        /// </summary>
        public static int GaugeCalculate(Turn turn)
        {
            int GaugeAmount = 0;
            foreach (SkillResult skill in turn.skills)
            {
                if (skill.skill.IsMiss)
                {
                    // Rarities not listed add nothing, though the minimum is still applied.
                    switch (skill.attacker.masterMonster.RarityType)
                    {
                        case RarityTypeEnum.ONE:
                            GaugeAmount += BattleConstant.CHAIN_MISS_1;
                            break;
                        case RarityTypeEnum.TWO:
                            GaugeAmount += BattleConstant.CHAIN_MISS_2;
                            break;
                        case RarityTypeEnum.THREE:
                            GaugeAmount += BattleConstant.CHAIN_MISS_3;
                            break;
                        case RarityTypeEnum.FOUR:
                            GaugeAmount += BattleConstant.CHAIN_MISS_4;
                            break;
                        case RarityTypeEnum.FIVE:
                            GaugeAmount += BattleConstant.CHAIN_MISS_5;
                            break;
                        case RarityTypeEnum.SIX:
                            GaugeAmount += BattleConstant.CHAIN_MISS_6;
                            break;
                    }
                    GaugeAmount = Math.Max(BattleConstant.CHAIN_GAUGE_MIN, GaugeAmount);
                } else
                {
                    GaugeAmount += BattleService.SkillGauge(skill.skill);
                    GaugeAmount = Math.Min(BattleConstant.CHAIN_RANK_4, GaugeAmount);
                }
            }
            return GaugeAmount;
        }
        /// <summary>
        /// Heals each team A character by a percentage of maxHp taken from the app settings, and
        /// records the heal as a NEXT_WAVE effect on the turn.
        /// </summary>
        private static void NextWaveRecovery(Battle model, Turn turn)
        {
            var hpPercent = CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne().NextWaveRecovery;
            var teamA = model.Characters(TeamEnum.TeamA, true, false);
            foreach (var character in teamA)
            {
                EffectResult hpChain = new EffectResult();
                hpChain.curCharacter = character;
                hpChain.target = character;
                hpChain.parameter = ParameterEnum.HP;
                // Truncated toward zero. For example, maxHp 1234 at 30 percent gives 370.2, so the
                // value is 370.
                hpChain.value = (long)(character.maxHp * hpPercent / 100.0f);
                hpChain.ResultType = ResultTypeEnum.NEXT_WAVE;
                // The recorded effect keeps the full heal amount even when the cap below trims the
                // actual hp.
                character.hp += hpChain.value;
                // Keeps hp from exceeding maxHp after the heal.
                character.hp = Math.Min(character.maxHp, character.hp);
                turn.effects.Add(hpChain);
            }
        }
        /// <summary>
        /// Order matters here: allies are healed first, then dead characters with no OwnerId are
        /// dropped, new enemies are mapped in, sortTurn is reconciled, and finally start-of-wave
        /// passives run while IsStartWave is set.
        /// </summary>
        private static void NextWaveLogic(Battle model, Turn turn)
        {
            NextWaveRecovery(model, turn);
            //remove dead monsters To prepare next monsters
            model.characters.RemoveAll(m => m.hp <= 0 && string.IsNullOrEmpty(m.OwnerId));
            //put new monsters from other waves Into empty slots.
            model = BattleMapping.EnemyMapping(model);

            // Sync TurnCode For teamA
            var teamACodes = model.Characters(TeamEnum.TeamA).Select(s => s.code + "_1").ToList();
            // Count All turn codes of allied team is In next wave (turncode old And turncode New )
            if (model.sortTurn.Intersect(teamACodes).Count() == teamACodes.Count())
            {
                // sortTurn is correct For team A, clear Log For next wave
                model.sortTurn.Clear();
            } else if (model.sortTurn.Count > 0)
            {
                // have some codes not sync sortTurn
                var teamInSortOfTeamA = model.Characters(TeamEnum.TeamA).Where(s => model.sortTurn.Contains(s.code + "_1")).ToList();
                // Only reached when sortTurn holds some but not all team A codes.
                if (teamInSortOfTeamA.Count > 0)
                {
                    // The slowest team A member still waiting in sortTurn sets the threshold for
                    // appending enemy entries.
                    long minSpeed = teamInSortOfTeamA.Min(s => s.speed); //If team A have turncode In sortTurn, sort First member By speed
                    //Add turn code enemy which speed Is higher than team A To continue sort
                    model.sortTurn.AddRange(model.Characters(TeamEnum.TeamB).Where(s => s.speed > minSpeed).Select(s => s.code + "_1"));
                    // The second and third speed values are appended under the _2 and _3 suffixes,
                    // so an enemy can get up to three entries.
                    model.sortTurn.AddRange(model.Characters(TeamEnum.TeamB).Where(s => s.speed2 > minSpeed).Select(s => s.code + "_2"));
                    model.sortTurn.AddRange(model.Characters(TeamEnum.TeamB).Where(s => s.speed3 > minSpeed).Select(s => s.code + "_3"));
                }
            }
            // The flag is true only while the start-wave passives and their skills run, and it is
            // cleared right after.
            model.IsStartWave = true;
            //do passive skill before passive effect
            //because in start wave there are passives that change parameters
            PassiveSkill(model, turn, PassiveResultTypeEnum.NEXT_WAVE);
            //do passive effect For start wave
            ExecutePassiveSkillEffect(model, turn, PassiveResultTypeEnum.NEXT_WAVE);
            // Resolves the skills queued by the passives as PASSIVE_SKILL results.
            DoSkill(model, turn, ResultTypeEnum.PASSIVE_SKILL);
            model.IsStartWave = false;
        }
        /**
		 *PVP:
		 *win or draw give reward
		 */
        public static void EndPvp(Battle model, Turn turn, bool isDraw = false)
        {
            // Only the local user's player gets a reward, and only on an EndGame turn.
            UserInfo userInfo = SF.Get<UserInfoService>().FindOne();
            Player player = model.Players.FirstOrDefault(p => p.Id == userInfo.Id);
            if (player != null && turn.info.type == TurnEnum.EndGame)
            {
                // If a positive gold reward already exists, the method returns early, so calling
                // it twice does not pay twice.
                if (model.lstDropReward.Any(s => s.RewardType == RewardTypeEnum.GOLD && s.Num > 0))
                    return;
                Reward rewardGold = new Reward
                {
                    RewardType = RewardTypeEnum.GOLD
                };
                // Only the winning team receives the win points.
                int winPoint = player.team == model.BattleResult.TeamWin ? BattleConstant.WIN_PVP_REWARD : 0;
                float multiHost = 1.0f;
                if (player == model.HostPlayer)
                {
                    multiHost = BattleConstant.HOST_PVP_REWARD;
                }
                var roomBonus = BattleService.GetRoomBonus(player, Ref.Battle().multi.roomDto);
                // The reward is (base * room bonus + win points) * host multiplier, rounded to two
                // decimals and then ceiled before conversion. For example, (10*1.5+5)*1.2 gives
                // 24, times EVRARIO_TO_GOLD.
                var pvpReward = Math.Round((BattleConstant.BASE_PVP_REWARD * roomBonus + winPoint) * multiHost, 2);
                // The rounded value is ceiled before the int cast, so 24.01 becomes 25, which is
                // then multiplied by EVRARIO_TO_GOLD.
                rewardGold.Num = (int)Math.Ceiling(pvpReward) * BattleConstant.EVRARIO_TO_GOLD;
                model.lstDropReward.Add(rewardGold);
                // The PvP log is written on the main thread, because NextTurn may run elsewhere.
                ThreadUtil.ForceRunMainThread(() =>
                {
                    SF.Get<StageService>().WriteLogPvP(model, Ref.Battle().multi.roomDto, false);
                });
            }
        }
        /// <summary>
        /// Sets the arena winner from the result type. DRAW means no winner, while GIVE_UP,
        /// DISCONNECT and NORMAL credit the turn's team. Result types not listed leave TeamWin
        /// unchanged.
        /// </summary>
        public static void EndArena(Battle model, Turn turn, bool isHaveWinTeam = true)
        {
            switch (model.ArenaResultType)
            {
                case ArenaResultType.DRAW:
                    model.BattleResult.TeamWin = TeamEnum.None;
                    break;
                case ArenaResultType.GIVE_UP:
                case ArenaResultType.DISCONNECT:
                    model.BattleResult.TeamWin = turn.info.team;
                    break;
                case ArenaResultType.NORMAL:
                    model.BattleResult.TeamWin = turn.info.team;
                    // When no winner was decided, a wiped-out side decides it. A winner is set
                    // only if one team has zero characters and the other has more; if both have
                    // zero, the turn's team stays the winner.
                    if (!isHaveWinTeam)
                    {
                        try
                        {
                            int alive_num_a = model.Characters(TeamEnum.TeamA).Count;
                            int alive_num_b = model.Characters(TeamEnum.TeamB).Count;
                            if (alive_num_a > alive_num_b && alive_num_b == 0)
                            {
                                model.BattleResult.TeamWin = TeamEnum.TeamA;

                            }
                            if (alive_num_a < alive_num_b && alive_num_a == 0)
                            {
                                model.BattleResult.TeamWin = TeamEnum.TeamB;
                            }
                        }
                        catch (Exception) { } // error define team win by alive charactors
                    }
                    break;
            }
        }

		/// <summary>
		/// In score battles, opens a new wave record numbered one past those already stored, so two
		/// recorded waves give WaveId 3. The record is also kept as CurWaveResult for updates.
		/// </summary>
		public static void InitWaveResult(Battle model)
        {
            if (model.IsScoreBattle)
            {
                int waveId = model.FinalResult.WaveResults.Count + 1;
                model.CurWaveResult = new HeroChallengeWaveResult();
                model.CurWaveResult.WaveId = waveId;
                model.FinalResult.WaveResults.Add(model.CurWaveResult);
            }
        }
        public static void NextTurn(Battle model)
        {
            // The random cache is cleared at both the start and the end of the turn, so seeds
            // cached before the turn or during its setup do not carry into the next one.
            RandomService.RandomDict.Clear(); // clear cache random seed after each turn
            TeamEnum curTeam = TeamEnum.TeamA;
            if (model.curTurn != null)
            {
                curTeam = model.curTurn.info.team;
                // Drops come from characters hit during the previous turn that now have hp at or
                // below zero. Distinct keeps a character hit several times from dropping more than
                // once.
                IEnumerable<Character> deathCharacters = model.curTurn.effects
                    .Where(m => m.target.hp <= 0)
                    .Select(s => s.target).Distinct();
                var dropRewards = deathCharacters.Where(m => m.DropReward != null)
                    .Select(m => m.DropReward).ToList();
                model.lstDropReward.AddRange(dropRewards);
            }
            Turn turn = new Turn();
            // A continue restores everyone and counts the continue. A rebirth item is used only
            // when no continue is pending.
            if (model.IsContinue)
            {
                turn.effects.AddRange(RecoveryAll(model));
                DoSkill(model, turn, ResultTypeEnum.CONTINUE);
                model.IsContinue = false;
                model.TotalContinue++;
            } else if (model.IsRebirthItem)
            {
                turn.effects.AddRange(RebirthItem(model));
                DoSkill(model, turn, ResultTypeEnum.ROULETTE_ITEM_REBIRTH);
            }
            DefineTeamWin(model, turn);

            // The type is read as it stands after DefineTeamWin. Ending and wave-change turns are
            // handled here and do not count toward TotalTurn.
            if (turn.info.type == TurnEnum.EndGame || turn.info.type == TurnEnum.NextWave)
            {
                switch (model.BattleInfo)
                {
                    case BattleType.PVP:
                        // In PVP the turn's team is the winner, and no gold reward is given for
                        // Gachi matches.
                        model.BattleResult.TeamWin = turn.info.team;
                        if (!model.IsGachi)
                        {
                            EndPvp(model, turn);
                        }
                        break;
                    default:
                        if (turn.info.type == TurnEnum.NextWave)
                        {
                            NextWaveLogic(model, turn);
                        }
                        break;
                }

                // Runs after NextWaveLogic, so the new wave record starts once the new enemies are
                // in place.
                if (turn.info.type == TurnEnum.NextWave)
                {
                    InitWaveResult(model);
                }

                //save new list monster to local DB
                ThreadUtil.Run(delegate () {
                    var listMonsterCode = model.characters.Select(m => m.masterMonster.Id).Distinct().ToList();
                    if (listMonsterCode.Any())
                    {
                        SF.Get<UserMonsterCollectionService>().Save(listMonsterCode, 2);
                    }
                });
            } else
            {
                // Turn kinds are chosen in priority order: forced fever, then a coop when the last
                // team's coop gauge is full, then fever after an attack skill with a full fever
                // gauge, and otherwise a normal skill turn.
                if (model.IsForceFever)
                {
                    turn.info.type = TurnEnum.Fever;
                    turn.info.team = TeamEnum.TeamA;
                    turn.character = model.Characters(TeamEnum.TeamA).FirstOrDefault();
                    model.IsForceFever = false;
                }
                else if (model.curTurn != null && curTeam.TeamOf(model).IsCoopFull())
                {
                    turn.info.type = TurnEnum.Coop;
                    turn.info.team = curTeam;
                    turn.targetEnemy = model.curTurn.targetEnemy;
                    // This is the same team as curTeam, and activating coop here ties it to this
                    // coop turn.
                    model.curTurn.info.team.TeamOf(model).ActiveCoop();
                }
                else if (model.curTurn != null && curTeam.TeamOf(model).IsFeverFull() && model.curTurn.useSkill != null && model.curTurn.useSkill.masterSkill.IsAttack)
                {
                    turn.info.type = TurnEnum.Fever;
                    turn.info.team = curTeam;
                    turn.character = model.curTurn.character;
                    // After a fever the gauge is reset to a random value within the stage's
                    // second-start range rather than to zero.
                    curTeam.TeamOf(model).feverGauge = RandomService.RandomRange(model.stage.SecondInitFeverObj.From, model.stage.SecondInitFeverObj.To, GetRandomSeed(model, BattleSeed.FEVER_GAUGE));
                }
                else
                {
                    // Pre-turn passives run before the next actor is chosen, so any changes they
                    // make to stats are in place when the order is sorted.
                    PassiveSkill(model, turn, PassiveResultTypeEnum.PRE);
                    turn.info.type = TurnEnum.Skill;
                    turn.character = SortNextTurn(model);
                    turn.info.team = turn.character.team;
                    if (model.BattleInfo == BattleType.PVP || turn.info.team == TeamEnum.TeamA)
                    {
                        GenerateItem(model, turn);
                        GenerateItem2(model, turn);
                    }
                    // In PVP, characters of the acting team count down their turn number. Outside
                    // PVP, every character counts down, but only on team A turns.
                    foreach (Character character in model.Characters(TeamEnum.None))
                    {
                        if (model.BattleInfo == BattleType.PVP)
                        {
                            if (turn.info.team == character.team)
                            {
                                character.CurrentTurnNum--;
                            }
                        } else
                        {
                            if (turn.info.team == TeamEnum.TeamA)
                            {
                                character.CurrentTurnNum--;
                            }
                        }
                    }
                    if (model.curTurn != null)
                    {
                        // team change
                        if (turn.info.team != model.curTurn.info.team)
                        {
                            // reset consecutive damage
                            foreach (Character character in model.characters)
                            {
                                // Consecutive damage counters track hits within one side's run of
                                // turns, so they reset whenever the acting team changes.
                                character.ConsecutiveDamageAoe = 0;
                                character.ConsecutiveDamageUnit = 0;
                            }
                        }
                    }
                }

                model.BattleResult.TotalTurn++; // battle result
            }

            // start time for turn
            if (model.curTurn != null && model.curTurn.StartTurnDate != 0)
            {
                // A turn measured at more than 300000 is counted as 20000 in the battle duration.
                var dur = TimeHelper.CurrentTimeStamp() - model.curTurn.StartTurnDate;
                if (dur > 300000)
                {
                    dur = 20000;
                }
                model.BattleResult.Duration += dur;
                Logger.LogMe($"Log Duration: {model.BattleResult.Duration}, Start Turn: {model.curTurn.StartTurnDate}");
            }
            // The new turn becomes current only after the duration of the old one has been added.
            model.curTurn = turn;
            
            RandomService.RandomDict.Clear(); // clear cache random seed after each turn

            // save CheckPoint data
            BattleService.ExportBattle(model, BattleConstant.CHECK_POINT_FILE);
        }
    }
}
