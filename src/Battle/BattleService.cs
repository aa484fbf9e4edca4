using System.Collections.Generic;
using AppData;
using System.Linq;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using BattleProto;

namespace Battle {
    public class BattleService {

        private const string UNLOCK_LEFT_RIGHT = "UNLOCK_LEFT_RIGHT";
        public const string CHECK_POINT = "CheckPoint";
        private const string ACTION = "Action";

        static object exportLock = new object();
        static List<MasterMonster> resultAllMonster = new List<MasterMonster>();
        static List<MasterSkill> resultAllMonsterSkill = new List<MasterSkill>();
        static List<EffectGroup> resultGroupEffect = new List<EffectGroup>();
        static Dictionary<MasterSkillEffect, EffectGroup> groupDic = new Dictionary<MasterSkillEffect, EffectGroup>();
        static List<EffectResult> atkEffects = new List<EffectResult>();
        static List<string> lstTextResult = new List<string>();
        static Dictionary<string, object> currentFinishedResourceSkillEffectDict = new Dictionary<string, object>();
        static List<string> finishedResourceIds = new List<string>();
        static Dictionary<string, object> currentRemainSkeletonDict = new Dictionary<string, object>();
        static List<string> finishedRemainSkeletons = new List<string>();
        static Dictionary<string, object> currentFinishedSkeletonDict = new Dictionary<string, object>();
        static List<string> finishedSkeletons = new List<string>();
        static List<MasterSkillEffect> listMasterSkillEffect = new List<MasterSkillEffect>();
        static List<string> listResourceFevers = new List<string>();
        static List<string> listResourcePowers = new List<string>();

        static CRUD<MasterEnemy> EnemyCrud => CRUDFactory.GetCRUDByModel<MasterEnemy>();
        static CRUD<MasterSummonComment> CommentCrud => CRUDFactory.GetCRUDByModel<MasterSummonComment>();
        static CRUD<MasterSummonPool> PoolCrud => CRUDFactory.GetCRUDByModel<MasterSummonPool>();
        private static MasterAppSettingService AppSettingService => SF.Get<MasterAppSettingService>();

        public static bool IsApplyArenaRule(Battle model) {
            return model != null
                   && model.PvpConfig != null
                   && model.IsPvP
                   && (model.IsGachi || model.isPvpArenaRule);
        }

        #region Battle Common Function

        public static string GetSkillPowEffectAnimationId(MasterSkill skill) {
            AnimationTypeEnum animationType = AnimationTypeEnum.SMALL;
            int rarity = (int)skill.RarityType;
            if (rarity > 4) {
                animationType = AnimationTypeEnum.LARGE;
            } else if (rarity > 2) {
                animationType = AnimationTypeEnum.MEDIUM;
            }
            return AppSettingService.GetAnimation(animationType, skill.AttributeType, MasterAppSettingService.AnimationType.POW);
        }

        public static string GetSkillPowEffectAnimationId() {
            return AppSettingService.GetAnimation(AnimationTypeEnum.MEDIUM, AttributeTypeEnum.FIRE, MasterAppSettingService.AnimationType.POW);
        }

        public static string GetCommonUISkillAnimationId(MasterSkillEffect skillEffect) {
            AnimationTypeEnum animationType = EffectGroup.IsAOE(skillEffect) ? AnimationTypeEnum.AOE : AnimationTypeEnum.UNIT;
            return AppSettingService.GetAnimation(animationType, skillEffect.AttributeType,
                                                  MasterAppSettingService.AnimationType.COMMON_UI);
        }

        public static string GetFeverEffectAnimationId(MasterSkillEffect skillEffect) {
            AnimationTypeEnum animationType = EffectGroup.IsAOE(skillEffect) ? AnimationTypeEnum.AOE : AnimationTypeEnum.UNIT;
            return AppSettingService.GetAnimation(animationType, skillEffect.AttributeType,
                                                  MasterAppSettingService.AnimationType.FEVER);
        }

        /// <summary>
        /// スキルを使用した際の演出に必要なモデル等の情報を事前にロードする / Load data required for skill presentation in advance
        /// </summary>
        /// <param name="model">Model.</param>
        /// <param name="callBack">Call back.</param>
        public static void PreloadBattle(Battle model, System.Action callBack = null, System.Action loadSkillDone = null) {
            // スキル演出をロード
            // Load skill presentation
            List<string> assetSkills = new List<string>();
            List<string> prefabResourceIds = new List<string>();
            if (!DeviceHelper.memoryWarning) {
                foreach (var skill in allMonsterSkill(model, model.Mine.team)) {
                    foreach (var skillEffect in skill.ListMasterSkillEffect) {
                        var assetId = EffectGroup.GetAnimationId(skillEffect, false);
                        if (!string.IsNullOrEmpty(assetId)) {
                            assetSkills.Add(assetId);
                        }
                        if (!model.IsTutorial) {
                            // fever
                            string feverAssetId = EffectGroup.GetFeverAnimationId(skillEffect);
                            if (!string.IsNullOrEmpty(feverAssetId)) {
                                assetSkills.Add(feverAssetId);
                            }
                        }
                    }
                }
            } else {
                foreach (var skillEffect in CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne().DefaultSkillEffectList) {
                    if (!assetSkills.Contains(skillEffect.AnimationId)) {
                        assetSkills.Add(skillEffect.AnimationId);
                    }
                }
                foreach (var skill in allMonsterSkill(model, model.Mine.team)) {
                    foreach (var skillEffect in skill.ListMasterSkillEffect) {
                        var assetId = EffectGroup.GetAnimationId(skillEffect, false);
                        if (IsIgnoreSafeMode(skillEffect) && !string.IsNullOrEmpty(assetId)) {
                            assetSkills.Add(assetId);
                        }
                        if (!model.IsTutorial) {
                            // fever
                            string feverAssetId = EffectGroup.GetFeverAnimationId(skillEffect);
                            if (!string.IsNullOrEmpty(feverAssetId)) {
                                assetSkills.Add(feverAssetId);
                            }
                        }
                    }
                }
            }
            foreach (var skill in allMonsterSkill(model, model.Mine.team.EnemyTeam())) {
                foreach (var skillEffect in skill.ListMasterSkillEffect) {
                    var assetId = EffectGroup.GetAnimationId(skillEffect, true);
                    if (!string.IsNullOrEmpty(assetId)) {
                        assetSkills.Add(assetId);
                    }
                }
            }
            AssetBundleManager.Instance.LoadResources(assetSkills.Distinct().ToList(), new List<string>(), () => {
                assetSkills.Clear();
                loadSkillDone.Exec();
            });

            // スキル演出以外の背景やボス、キャラクター画像をプリロード
            // Preload background, boss, character images other than skill presentation
            if (!string.IsNullOrEmpty(model.stage.BackgroundId)) {
                prefabResourceIds.Add(model.stage.BackgroundId);
            }
            if (HasBoss(model)) {
                prefabResourceIds.Add(GameDefine.ASSETBUNDLE_BOSS_ANIM);
            }
            List<string> imgCutins = new List<string>();
            if (TutorialManager.IsFinishTutorial == false) {
                imgCutins = model.Characters(model.Mine.team, true, true).Select(c => c.masterMonster.LargeImageId).ToList();
            }

            System.Action onDone = () => {
                if (prefabResourceIds.Count == 0 && imgCutins.Count == 0) {
                    callBack.Exec();
                }
            };

            if (prefabResourceIds.Count > 0) {
                AssetBundleManager.Instance.LoadResources(prefabResourceIds.Distinct().ToList(), new List<string>(), () => {
                    prefabResourceIds.Clear();
                    onDone.Exec();
                });
            }
            if (imgCutins.Count > 0) {
                CharacterImageManager.Instance.PreloadResourceToTexture(imgCutins, MonsterImageEnum.CUT_IN, () => {
                    imgCutins.Clear();
                    onDone.Exec();
                });
            }
            // プリロードすべきリソースがない場合は即完了
            // Immediate completion if there is no resource that should be preloaded
            onDone.Exec();
        }

        public static bool HasBoss(Battle model) {
            foreach (var wave in model.waves) {
                var teamEnemy = wave.MasterTeamEnemy;
                if (teamEnemy.IsEnemyFirstBoss || teamEnemy.IsEnemySecondBoss || teamEnemy.IsEnemyThirdBoss) {
                    return true;
                }
            }
            return false;
        }

        public static List<MasterMonster> allMonster(Battle model, TeamEnum team = TeamEnum.None) {
            resultAllMonster.Clear();
            resultAllMonster.AddRange(model.Characters(team, true, true).Select(m => m.masterMonster).ToList());
            if (team == TeamEnum.TeamB) {
                foreach (var wavei in model.waves) {
                    MasterEnemy enemyFirst = EnemyCrud.FindById(wavei.MasterTeamEnemy.EnemyFirstId);
                    if (enemyFirst != null) {
                        resultAllMonster.Add(enemyFirst.MasterMonster);
                    }
                    MasterEnemy enemySecond = EnemyCrud.FindById(wavei.MasterTeamEnemy.EnemySecondId);
                    if (enemySecond != null) {
                        resultAllMonster.Add(enemySecond.MasterMonster);
                    }
                    MasterEnemy enemyThird = EnemyCrud.FindById(wavei.MasterTeamEnemy.EnemyThirdId);
                    if (enemyThird != null) {
                        resultAllMonster.Add(enemyThird.MasterMonster);
                    }
                }
            }
            return resultAllMonster.ToList().Distinct().ToList();
        }

        public static List<MasterSkill> allMonsterSkill(Battle model, TeamEnum team = TeamEnum.None) {
            resultAllMonsterSkill.Clear();
            List<List<Skill>> lsskill = model.Characters(team, true, true).Select(m => m.activeSkills).ToList();
            foreach (var skillist in lsskill) {
                resultAllMonsterSkill.AddRange(skillist.Select(s => s.masterSkill).ToList());
            }

            if (team == TeamEnum.TeamB) {
                foreach (var wavei in model.waves) {
                    MasterEnemy enemyFirst = EnemyCrud.FindById(wavei.MasterTeamEnemy.EnemyFirstId);
                    if (enemyFirst != null) {
                        resultAllMonsterSkill.AddRange(enemyFirst.ListMasterSkill.ToList());
                    }
                    MasterEnemy enemySecond = EnemyCrud.FindById(wavei.MasterTeamEnemy.EnemySecondId);
                    if (enemySecond != null) {
                        resultAllMonsterSkill.AddRange(enemySecond.ListMasterSkill.ToList());
                    }
                    MasterEnemy enemyThird = EnemyCrud.FindById(wavei.MasterTeamEnemy.EnemyThirdId);
                    if (enemyThird != null) {
                        resultAllMonsterSkill.AddRange(enemyThird.ListMasterSkill.ToList());
                    }
                }
            }

            return resultAllMonsterSkill.ToList().Distinct().ToList();
        }

        /// <summary>
        /// 같은 skill effect 끼리 effectresult를 묶은 그룹 목록
        /// </summary>
        /// <param name="turn"></param>
        /// <param name="checkPackageDamage">mulit damage is package</param>
        /// <returns></returns>
        public static List<EffectGroup> getGroupEffect(Turn turn, bool checkPackageDamage = false) {
            resultGroupEffect.Clear();
            groupDic.Clear();
            if (checkPackageDamage) {
                UpdateSkillDamagePackage(turn.effects);
            }

            foreach (var effectResult in turn.effects) {
                MasterSkillEffect masterSkillEffect = effectResult.skillEffect;
                if (masterSkillEffect == null) {
                    continue;
                }
                EffectGroup group = null;
                groupDic.TryGetValue(masterSkillEffect, out group);
                if (group == null) {
                    group = new EffectGroup(masterSkillEffect, new List<EffectResult>());
                    groupDic[masterSkillEffect] = group;
                    group.IsSkip = true;
                }
                group.listEffectResult.Add(effectResult);
                if (!effectResult.IsSkipShowEffect && !effectResult.skipShowDamage) {
                    group.IsSkip = false;
                }
            }
            foreach (var group in groupDic.Values) {
                resultGroupEffect.Add(group);
            }
            return resultGroupEffect;
        }

        public static bool SkillAvailable(Battle model, Character character, Skill skill) {
            var bRainBowFilled = CheckFullCoop(model, character, skill);
            var exist = skill.skillStatus.Any();

            int pointTo = skill.startPoint;
            int point = skill.startPoint + skill.numPoint;
            int sumCount = 0;

            State currentStatus = character.StatusList.FirstOrDefault(s => s.masterStateEffect.StatusType == StatusTypeEnum.MERO_MERO);
            if (currentStatus != null) {
                for (int i = pointTo; i < point; i++) {
                    if (currentStatus.effectedPoint.Contains(i)) {
                        sumCount++;
                    }
                }
            }

            //特殊効果やられている
            bool bTargetPoint = sumCount >= 3;
            return !(bRainBowFilled || exist || bTargetPoint);
        }
        #endregion

        #region Battle Logic
        public static bool CheckEndBattle(Battle model, Turn turn) {
            if (model.BattleInfo == BattleType.PVP && model.IsGachi) {
                var cloneTurn = turn.Clone();
                cloneTurn.info = turn.info.Clone();
                BattleLogic.DefineTeamWin(model, cloneTurn);
                return cloneTurn.info.type == TurnEnum.EndGame;
            }
            return false;
        }

        /// <summary>
        /// バトル終了チェック　非同期マルチ
        /// </summary>
        public static bool CheckEndBattleAndWinMulty(Battle model, Turn turn) {
            if (model != null && turn != null && turn.info != null && model.BattleInfo == BattleType.MULTI && AppData.GameSetting.IsEndBattleMultiAsyn()) {
                var cloneTurn = turn.Clone();
                cloneTurn.info = turn.info.Clone();
                BattleLogic.DefineTeamWin(model, cloneTurn);
                return cloneTurn.info.type == TurnEnum.EndGame && cloneTurn.info.team == TeamEnum.TeamA;
            }
            return false;
        }

        public static bool CheckFullCoop(Battle model, Character character, Skill skill) {
            Team team = model.TeamOf(character.team);
            int cntCoop = team.coopFilled.Count(s => s);

            var nStartPoint = skill.startPoint;
            var nEndPoint = skill.startPoint + skill.numPoint;
            int numRainbow = 24 - cntCoop;
            return !team.CoopCheckFill(nStartPoint, nEndPoint) && numRainbow <= skill.numPoint;
        }

        private static void UpdateSkillDamagePackage(List<EffectResult> listEffectResult) {
            var groupByCharacters = listEffectResult.GroupBy(s => s.target);
            foreach (var group in groupByCharacters) {
                List<EffectResult> effects = group.ToList();
                ProcessEffectList(effects);
            }
        }

        private static void ProcessEffectList(List<EffectResult> listEffectResult) {
            atkEffects.Clear();
            listEffectResult.ForEach(effectResult => {
                if (effectResult.skill != null && effectResult.skill.IsPackageDamage && effectResult.skillEffect != null &&
                    effectResult.skillEffect.IsAtkEffect) {
                    atkEffects.Add(effectResult);
                }
            });
            var nCount = atkEffects.Count;
            if (nCount > 1) {
                var isCrit = false;
                var posSide = 0;
                var damageValue = (long)0;
                EffectResult last = atkEffects[0];
                for (var i = 0; i < nCount; i++) {
                    var e = atkEffects[i];
                    e.skipShowDamage = true;
                    if (e.isCritical) {
                        e.isCritical = false;
                        isCrit = true;
                    }
                    if (e.resistanceAttribute > 1f) {
                        posSide++;
                    } else if (e.resistanceAttribute < 1f) {
                        posSide--;
                    }
                    damageValue += e.value;

                    if (!e.IsSkipShowEffect) {
                        last = e;
                    }
                }
                //大ダメージダサい対策
                last.skipShowDamage = false;
                last.isCritical = isCrit;
                last.value = damageValue;
                if (posSide == 0) {
                    last.resistanceAttribute = 1f;
                } else if (posSide > 0) {
                    last.resistanceAttribute = 2f;
                } else {
                    last.resistanceAttribute = 0.5f;
                }
            }
        }


        public static List<PassiveEffectGroup> GetGroupPassiveEffectRelief(Turn turn,
            List<PassiveEffectGroup> existingGroups) {
            var effectsRelief = new List<PassiveEffectGroup>(existingGroups);
            for (int i = 0; i < turn.passiveEffects.Count; i++) {
                PassiveEffectResult peResult = turn.passiveEffects[i];
                if (peResult == null) {
                    continue;
                }
                Character character = peResult.character;
                MasterPassiveEffect pEffect = peResult.passiveEffect;
                bool isMonsterItem = peResult.MonsterItem != null;
                List<PassiveEffectTypeEnum> listPEffectType = new List<PassiveEffectTypeEnum> {
                    PassiveEffectTypeEnum.ATTRIBUTE_RELIEF, PassiveEffectTypeEnum.CLASS_RELIEF,
                    PassiveEffectTypeEnum.MONSTER_RELIEF
                };
                if (pEffect == null || peResult.target.hp <= 0 ||
                    !listPEffectType.Contains(peResult.passiveEffect.EffectType)) {
                    continue;
                }

                PassiveEffectGroup foundGroup = null;
                foreach (PassiveEffectGroup g in effectsRelief) {
                    if (g.character == character && g.effect == pEffect && g.IsMonsterItem == isMonsterItem) {
                        foundGroup = g;
                    }
                }
                if (foundGroup == null) {
                    foundGroup = new PassiveEffectGroup(character, pEffect, peResult.MonsterItem,
                                                        new List<PassiveEffectResult>());
                    effectsRelief.Add(foundGroup);
                }

                if (!foundGroup.listEffectResult.Contains(peResult)) {
                    foundGroup.listEffectResult.Add(peResult);
                }
            }

            for (int cur = 0, min = 0; cur < effectsRelief.Count;) {
                Character target = effectsRelief[cur].character;
                cur++;
                min = cur;
                while (min < effectsRelief.Count) {
                    if (effectsRelief[min].character == target) {
                        min++;
                        continue;
                    }
                    cur = min;
                    min++;
                    while (min < effectsRelief.Count) {
                        PassiveEffectGroup eg = effectsRelief[min];
                        if (eg.character == target) {
                            effectsRelief.RemoveAt(min);
                            effectsRelief.Insert(cur, eg);
                            cur++;
                        } else {
                            min++;
                        }
                    }
                }
            }
            return effectsRelief;
        }

        public static List<PassiveEffectGroup> GetGroupPassiveEffect(Turn turn, bool filterResultType = false,
            PassiveResultTypeEnum resultType = PassiveResultTypeEnum.PRE,
            bool skipIsNew = false) {
            var effects = new List<PassiveEffectGroup>();
            effects.Clear();

            for (int i = 0; i < turn.passiveEffects.Count; i++) {
                PassiveEffectResult peResult = turn.passiveEffects[i];
                if (peResult == null) {
                    continue;
                }
                Character character = peResult.character;
                MasterPassiveEffect pEffect = peResult.passiveEffect;
                bool isMonsterItem = peResult.MonsterItem != null;
                if (pEffect == null || peResult.target.hp <= 0 ||
                    (filterResultType && peResult.ResultType != resultType) || (!skipIsNew && peResult.IsNew == false)) {
                    continue;
                }

                PassiveEffectGroup foundGroup = null;
                foreach (PassiveEffectGroup g in effects) {
                    if (g.character == character && g.effect == pEffect && g.IsMonsterItem == isMonsterItem) {
                        foundGroup = g;
                    }
                }
                if (foundGroup == null) {
                    foundGroup = new PassiveEffectGroup(character, pEffect, peResult.MonsterItem,
                                                        new List<PassiveEffectResult>());
                    effects.Add(foundGroup);
                }

                foundGroup.listEffectResult.Add(peResult);
            }

            for (int cur = 0, min = 0; cur < effects.Count;) {
                Character target = effects[cur].character;
                cur++;
                min = cur;
                while (min < effects.Count) {
                    if (effects[min].character == target) {
                        min++;
                        continue;
                    }

                    cur = min;
                    min++;
                    while (min < effects.Count) {
                        PassiveEffectGroup eg = effects[min];
                        if (eg.character == target) {
                            effects.RemoveAt(min);
                            effects.Insert(cur, eg);
                            cur++;
                        } else {
                            min++;
                        }
                    }
                }
            }
            return effects;
        }

        public static List<string> GetText(Battle model, CommentType commentType, int preValue = 0, int curValue = 0) {
            PoolConditionType conditionType = PoolConditionType.NONE;
            if (preValue < curValue) {
                conditionType = PoolConditionType.BOTTOM_TO_TOP;
            } else {
                conditionType = PoolConditionType.TOP_TO_BOTTOM;
                preValue += curValue;
                curValue = preValue - curValue;
                preValue -= curValue;
            }

            lstTextResult.Clear();
            var listPool = PoolCrud.GetListAll().Where(
                                   p => p.GaugeValue >= preValue && p.GaugeValue <= curValue &&
                                        p.ConditionType == conditionType).ToList();

            System.Random rand = new System.Random(BattleLogic.GetRandomSeed(model, BattleSeed.DEFAULT));
            foreach (var pool in listPool) {
                MasterSummonComment text = CommentCrud.GetListAll().Where(c => c.CommentType == commentType && c.PoolId == pool.Id)
                                                      .OrderBy(r => rand.Next()).FirstOrDefault();
                if (text != null) {
                    lstTextResult.Add(text.Comment);
                }
            }
            if (commentType != CommentType.GAUGE) {
                string text = CommentCrud.GetListAll().Where(c => c.CommentType == commentType).Select(c => c.Comment)
                                         .OrderBy(r => rand.Next()).FirstOrDefault();
                if (text != null) {
                    lstTextResult.Add(text);
                }
            }
            return lstTextResult;
        }

        public static float GetRoomBonus(Player player, Gameprotobuf.RoomDto roomDto) {
            var roomBonus = 1.0f;
            var selfMaxPlayer = player.team == TeamEnum.TeamA ? roomDto.MaxPlayerA : roomDto.MaxPlayerB;
            var enemyMaxPlayer = player.team == TeamEnum.TeamA ? roomDto.MaxPlayerB : roomDto.MaxPlayerA;
            if (selfMaxPlayer == enemyMaxPlayer) {
                if (selfMaxPlayer == 3) {
                    roomBonus = 1.2f;
                }
            } else if (selfMaxPlayer == 1 && enemyMaxPlayer == 3) {
                roomBonus = 3f;
            }
            return roomBonus;
        }

        public static void UpdateFeverHit(Battle model, Turn turn, int numHit) {
            foreach (var character in model.Characters(turn.info.team, true, false)) {
                if (numHit > character.HighestFeverHit) {
                    character.HighestFeverHit = numHit;
                }
            }
            model.BattleResult.TotalFever++;
        }

        public static List<MasterSkillEffect> GetAtkEffect(Turn turn) {
            if (turn.useSkill == null) {
                return null;
            }
            return turn.useSkill.masterSkill.ListMasterSkillEffect.Where(e => e.IsAtkEffect).ToList();
        }

        public static bool IsAtkEffect(MasterSkill masterSkill) {
            if (masterSkill != null) {
                return masterSkill.ListMasterSkillEffect.Where(e => e.IsAtkEffect).ToList().Count > 0;
            }
            return false;
        }

        public static int SkillGauge(MasterSkill skill) {
            var nRet = 0;
            if (!skill.IsMiss) {
                switch (skill.RarityType) {
                    case RarityTypeEnum.ONE: {
                            nRet += BattleConstant.CHAIN_DEFAULT_1;
                            break;
                        }
                    case RarityTypeEnum.TWO: {
                            nRet += BattleConstant.CHAIN_DEFAULT_2;
                            break;
                        }
                    case RarityTypeEnum.THREE: {
                            nRet += BattleConstant.CHAIN_DEFAULT_3;
                            break;
                        }
                    case RarityTypeEnum.FOUR: {
                            nRet += BattleConstant.CHAIN_DEFAULT_4;
                            break;
                        }
                    case RarityTypeEnum.FIVE: {
                            nRet += BattleConstant.CHAIN_DEFAULT_5;
                            break;
                        }
                    case RarityTypeEnum.SIX: {
                            nRet += BattleConstant.CHAIN_DEFAULT_6;
                            break;
                        }
                }
            }
            return nRet;
        }

        public static float GetBossHpPercent(Battle model) {
            var listBoss = model.characters.Where(c => c.IsBoss).ToList();
            long totalHp = listBoss.Sum(s => s.hp);
            long maxTotalHp = listBoss.Sum(s => s.maxHp);
            return (float)totalHp / (float)maxTotalHp;
        }

        public static int TurnAttacked(Battle model, string code) {
            return model.sortTurn.Count(s => s.Remove(s.Length - 2, 2) == code);
        }

        public static bool IsCompleteCycle(Battle model, Character character) {
            return TurnAttacked(model, character.code) == character.TurnPerCycle;
        }

        public static bool IsShowAnime(Battle model, Turn turn) {
            return !(turn.iSkip || turn.info.skillType != SkillTypeEnum.Normal || (IsFullCoop(model, turn) && model.BattleInfo != BattleType.PVP)
                     || turn.isChaotic || turn.isDarkness || turn.isSealed || turn.isParalysed || turn.useSkill.masterSkill == null);
        }

        public static bool IsFullCoop(Battle model, Turn turn) {
            if (turn.rouletteResult != null && turn.rouletteResult.skill != null) {
                Team team = model.TeamOf(turn.character.team);
                var nStartPoint = turn.rouletteResult.skill.startPoint;
                var nEndPoint = nStartPoint + turn.rouletteResult.skill.numPoint;
                int nRainbowStart = -1;
                int nRainbowEnd = -1;
                var result = turn.effects.FirstOrDefault(s => s.RainbowSkill != null);
                if (result != null) {
                    nRainbowStart = result.RainbowSkill.startPoint;
                    nRainbowEnd = nRainbowStart + result.RainbowSkill.numPoint;
                }
                return team.CoopCheckFull(nStartPoint, nEndPoint, nRainbowStart, nRainbowEnd);
            }
            return false;
        }

        public static bool IsSkillFilled(Battle model, Turn turn) {
            Team team = model.TeamOf(turn.character.team);
            int start = turn.rouletteResult.skill.startPoint;

            for (int endPoint = start + turn.rouletteResult.skill.numPoint; start < endPoint; ++start) {
                if (!team.coopFilled[start]) {
                    return false;
                }
            }
            return true;
        }

        public static bool IsRouletteItem2(ItemTypeEnum item) {
            List<ItemTypeEnum> listItem = new List<ItemTypeEnum>() {
                ItemTypeEnum.HEART_2,
                ItemTypeEnum.CLOCK_2,
                ItemTypeEnum.CAPSULE_2,
                ItemTypeEnum.SWORD_2,
                ItemTypeEnum.SHIELD_2,
                ItemTypeEnum.FEATHER_2
            };
            return listItem.Contains(item);
        }

        public static RouletteItemResult GetRouletteItem(Battle model, Turn turn, int idx = -1) {
            RouletteItemResult ret = null;
            if (turn.info.type == TurnEnum.Skill && !turn.iSkip && turn.character != null &&
                !turn.character.HasSleepStatus()) {
                int rouleteStop = idx;
                if (rouleteStop == -1) {
                    if (turn.rouletteResult == null) {
                        return null;
                    }
                    rouleteStop = turn.rouletteResult.idxStop;
                }

                var list = model.TeamOf(turn.info.team).RouletteItems.Where(s =>
                   string.IsNullOrEmpty(s.EffectMember) || s.EffectMember == model.curCode);

                if (!model.IsPvP) {
                    foreach (var result in list) {
                        for (int i = 0; i < result.ItemWidth; i++) {
                            if ((result.RoulettePointIdx + i) % 24 == rouleteStop) {
                                return result;
                            }
                        }
                    }
                } else {
                    ret = list.FirstOrDefault(s => s.RoulettePointIdx == rouleteStop);
                }
            }
            return ret;
        }

        public static MasterSummonMonster GetLithograpMonster(int seed) {
            List<MasterSummonMonster> lstMonster = CRUDFactory.GetCRUDByModel<MasterSummonMonster>().GetListAll().Where(s => s.RankType == RankTypeEnum.RANK_1 || s.RankType == RankTypeEnum.RANK_2).OrderBy(s => s.Id).ToList();

            if (lstMonster.Count == 0) {
                return null;
            }
            int nRandom = RandomService.RandomRange(0, lstMonster.Count() - 1, seed);
            return lstMonster[nRandom];
        }

        public static MasterStateEffect GetSuprisedStatus(int seed) {
            var listAllStatus = CRUDFactory.GetCRUDByModel<MasterStateEffect>().GetListAll().OrderBy(s => s.Id).ToList();
            if (listAllStatus.Count == 0) {
                return null;
            }
            int randomValue = RandomService.RandomRange(0, listAllStatus.Count() - 1, seed);
            return listAllStatus[randomValue];
        }

        public static List<PassiveEffectResult> CharactersActiveItem(Turn turn) {
            return turn.passiveEffects.Where(p => p.MonsterItem != null).ToList();
        }

        public static PointTypeEnum GetSleepStatus(Turn turn) {
            State preStatus = turn.character.StatusList
                                  .FirstOrDefault(s => s.masterStateEffect != null && s.masterStateEffect.StatusType == StatusTypeEnum.SLEEP);
            if (preStatus != null && turn.rouletteResult != null) {
                var index = turn.rouletteResult.idxStop;
                int total = 0;
                foreach (var pointObj in preStatus.masterStateEffect.SleepPointList) {
                    total += pointObj.PointNumber;
                    if (index < total) {
                        return pointObj.PointType;
                    }
                }
            }
            return PointTypeEnum.NONE;
        }

        public static bool IsMulti(Battle model) {
            //自分ではない(同じ団ではない)キャラクターが居れば
            return model.characters.Count(s => s.OwnerId != model.HostPlayer.Id) > 1;
        }
        #endregion

        #region Battle Save function
        public static bool IsSaveCp(Battle model) {
            return !(model.BattleInfo == BattleType.PVP
                   || (model.BattleInfo == BattleType.MULTI && !model.HostPlayer.IsMine)
                   || model.IsTutorial);
        }

        public static void ExportBattle(Battle model, string folderName) {
            Turn turn = model.curTurn;
            if (turn.info.type == TurnEnum.EndGame && turn.info.team == TeamEnum.TeamA) {
                // バトル終了時に保存する前に書き込み処理を挟むためのイベント
                // #events #EventNotifier
                EventNotifier<TutorialEvent>.Inst.Notify("BEFORE_EXPORT_BATTLE");
            }
            ThreadUtil.Run(() => {
                lock (exportLock) {
                    bool storageBegun = false;
                    try {
                        if (model.IsTutorial || model.IsSimualtion) {
                            return;
                        }

                        if (!model.IsPvP && model.HostPlayer.IsMine) {
                            var convertBattle = LanbetoProtoBufUltis.ConvertBattle(model);
                            if (model.BattleInfoResume != BattleType.CHECK_POINT) {
                                convertBattle.BattleInfo = (int)model.BattleInfoResume;
                            }
                            var data = BattleProto.Battle.SerializeToBytes(convertBattle);
                            var checkpointFolderPath = Path.Combine(PathHelper.PersistentDataPath, CHECK_POINT);
                            // folder名をきめれるよう引数追加
                            string path = Path.Combine(checkpointFolderPath, folderName);
                            if (!Directory.Exists(path)) {
                                Directory.CreateDirectory(path);
                            } else {
                                if (TutorialService.OnlyFirstCheckPoint(model)) {
                                    return;
                                }
                            }
                            path = Path.Combine(path, "Battle");
                            File.WriteAllBytes(path, data);
                        }
                        var user = CRUDFactory.GetCRUDByModel<UserInfo>().FindOne();
                        if (model.IsUpdateStamina) {
                            StorageHelper.Begin(true);
                            storageBegun = true;
                            StageService stageService = SF.Get<StageService>();
                            if (model.HostPlayer.IsMine && !model.IsPvP) {
                                var monsterOwnerId = string.Empty;
                                var sumonMonster = model.characters.FirstOrDefault(s => s.userMonster != null && s.userMonster.Id == "-1");
                                if (sumonMonster != null) {
                                    monsterOwnerId = sumonMonster.OwnerId;
                                }
                                // 引換券を消費したのではなく、受け取っただけの場合は引換券の効果を適用させない
                                if (model.Area.AreaType == AreaTypeEnum.TICKET
                                    || ((model.Area.AreaType == AreaTypeEnum.EVENT || model.Area.AreaType == AreaTypeEnum.MATERIAL) && model.Area.MasterQuestTicket != null)) {
                                    if (model.IsProcessQuestTicket) {
                                        var userArea = CRUDFactory.GetCRUDByModel<UserArea>().FindById(model.Area.Id);
                                        if (userArea != null && userArea.IsActiveTicketArea == false) {
                                            // バトル開始時にクエスト开放券日時をチェックして場合によっては所持期間 - 1にする
                                            SF.Get<AreaService>().ProcessQuestTicket(model.Area.Id, model.stage.Id);
                                        }
                                        model.IsProcessQuestTicket = false;
                                    }
                                }
                                // スタミナ消費、クエスト制覇報酬、フレンド獲得
                                int staminaCost = model.BattleResult.StaminaCost;
                                stageService.PlayStage(model.Area.Id, model.stage.Id, monsterOwnerId, staminaCost);
                            }
                            model.IsUpdateStamina = false;
                            var lstMonsterId = model.characters.Where(s => s.OwnerId == user.Id)
                                                    .Select(s => s.masterMonster.Id).ToList();
                            if (!model.IsPvP) {
                                ExportBattle(model, BattleConstant.CHECK_POINT_FILE);
                                stageService.UpdatePlayStageAchivement(lstMonsterId, model.HostPlayer.IsMine, model.stage.Id, model.Area.Id);
                            } else {
                                stageService.UpdatePlayStageAchivement(lstMonsterId, model.HostPlayer.IsMine, string.Empty, string.Empty);
                            }

                            // クエスト終了時に引換券の期限切れチェック
                            SF.Get<StampService>().CheckExpiredStamp();

                            StorageHelper.Commit(true);
                            storageBegun = false;
                            UserDataSyncService.InvokeIfNeeded();
                        }
                    } catch (System.Exception e) {
                        Logger.LogMe("Export battle error: " + e.Message);
                        if (storageBegun) {
                            StorageHelper.Commit(true);
                        }
                        //ignore
                    }
                }
            });
        }

        public static Battle ImportBattle(string folder) {
            try {
                var path = Path.Combine(PathHelper.PersistentDataPath, CHECK_POINT);
                path = Path.Combine(path, folder);
                path = Path.Combine(path, "Battle");
                if (!File.Exists(path)) {
                    return null;
                }

                var data = File.ReadAllBytes(path);
                var model = LanbetoProtoBufUltis.ConvertBattle(BattleProto.Battle.Deserialize(data));
                model.BattleInfoResume = model.BattleInfo;
                model.BattleInfo = BattleType.SINGLE;
                var user = CRUDFactory.GetCRUDByModel<UserInfo>().FindOne();
                if (user.LastEndGame >= model.StartDate) {
                    RemoveResume();
                    return null;
                }

                if (model.curTurn.StartTurnDate > model.StartAutoDate && model.StartAutoDate > 0) {
                    long time = TimeHelper.CurrentTimeStamp() - model.StartAutoDate;
                    // 5分以上中断している場合は一定時間のみ加算する
                    if (time > 300000L) {
                        time = 20000L;
                    }

                    model.BattleResult.AutoDuration += time;
                }
                model.StartAutoDate = 0;
                model.curTurn.StartTurnDate = TimeHelper.CurrentTimeStamp();
                return model;
            } catch (System.Exception) {
                return null;
            }
        }

        public static ActionCheckPoint GetBattleAction() {
            try {
                var pathCheckPoint = Path.Combine(PathHelper.PersistentDataPath, CHECK_POINT);
                var path = Path.Combine(pathCheckPoint, BattleConstant.CHECK_POINT_FILE);
                path = Path.Combine(path, ACTION);
                if (!File.Exists(path)) {
                    return null;
                }

                var data = File.ReadAllBytes(path);
                return ActionCheckPoint.Deserialize(data);
            } catch (System.Exception) {
                return null;
            }
        }

        public static void ExportBattleAction(ActionCheckPoint actionCheckPoint) {
            // バトル開始時にチュートリアルCP保存しない設定
            bool onlyFirstCheckPoint = TutorialService.OnlyFirstCheckPoint(Ref.Battle().model);
            ThreadUtil.Run(() => {
                lock (exportLock) {
                    try {
                        var data = ActionCheckPoint.SerializeToBytes(actionCheckPoint);
                        var pathCheckPoint = Path.Combine(PathHelper.PersistentDataPath, CHECK_POINT);
                        var path = Path.Combine(pathCheckPoint, BattleConstant.CHECK_POINT_FILE);
                        // CP更新していない => セーブしない
                        if (!Directory.Exists(path) || onlyFirstCheckPoint) {
                            return;
                        }
                        path = Path.Combine(path, ACTION);
                        File.WriteAllBytes(path, data);
                    } catch (System.Exception e) {
                        Logger.LogMe(e.Message);
                        //ignore
                    }
                }
            });
        }

        public static void RemoveResume() {
            try {
                var path = Path.Combine(PathHelper.PersistentDataPath, CHECK_POINT);
                path = Path.Combine(path, BattleConstant.CHECK_POINT_FILE);
                if (Directory.Exists(path)) {
                    Directory.Delete(path, true);
                }
            } catch (System.Exception ex) {
                Logger.LogMe(ex.Message);
                //ignore
            }
        }

        /// <summary>
        /// fileName으로 파일을 만들고 folder안에 넣는다
        /// </summary>
        /// <param name="serializableObject"></param>
        /// <param name="fileName"></param>
        /// <param name="folderName"></param>
        /// <param name="subFolder"></param>
        /// <typeparam name="T"></typeparam>
        public static void SerializeObject<T>(T serializableObject, string fileName, string folderName, string subFolder = null) {
            if (serializableObject == null || string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(folderName)) {
                return;
            }

            // CPエリア取得
            var checkPointPath = Path.Combine(PathHelper.PersistentDataPath, CHECK_POINT);
            // folder名をきめれるよう引数追加
            checkPointPath = Path.Combine(checkPointPath, folderName);
            if (string.IsNullOrEmpty(subFolder) == false) {
                // subフォルダ名をきめれるように引数追加
                checkPointPath = Path.Combine(checkPointPath, subFolder);
            }
            if (!Directory.Exists(checkPointPath)) {
                Directory.CreateDirectory(checkPointPath);
            }
            fileName = Path.Combine(checkPointPath, fileName);

            FileStream fileStream = new FileStream(fileName, FileMode.Create);
            BinaryFormatter bFormatter = new BinaryFormatter();

            try {
                bFormatter.Serialize(fileStream, serializableObject);
            } catch (SerializationException e) {
                #if LOGGER
                Logger.LogMe("Failed to serialize. Reason: " + e.Message);
                #endif
                throw;
            } finally {
                fileStream.Close();
            }
        }

        /// <summary>
        /// 複数のオブジェクトのシリアライズ
        /// </summary>
        /// <param name="serializableObject">複数のオブジェクト</param>
        /// <param name="folder"></param>
        /// <param name="subFolder"></param>
        /// <typeparam name="T"></typeparam>
        public static void SerializeListObject<T>(List<T> serializableObject, string folder, string subFolder) {
            foreach (var obj in serializableObject) {
                var id = obj.GetType().GetProperty("Id").GetValue(obj, null);
                if (id != null) {
                    // IDの取得できたオブジェクトだけシリアライズ
                    SerializeObject(obj, id.ToString(), folder, subFolder);
                }
            }
        }

        /// <summary>
        /// folder안에 있는 obj 1개를 맵핑
        /// </summary>
        /// <param name="folder"></param>
        /// <typeparam name="T"></typeparam>
        public static T DeSerializeObject<T>(string folder) {
            if (string.IsNullOrEmpty(folder)) {
                return default(T);
            }

            var path = Path.Combine(PathHelper.PersistentDataPath, CHECK_POINT);
            folder = Path.Combine(path, folder);
            T serializableObject = default(T);
            FileStream fileStream = new FileStream(folder, FileMode.Open);
            try {
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                serializableObject = (T)binaryFormatter.Deserialize(fileStream);
            } catch (SerializationException e) {
                #if LOGGER
                Logger.LogMe("Failed to deserialize. Reason: " + e.Message);
                #endif
                throw;
            } finally {
                fileStream.Close();
            }
            return serializableObject;
        }

        /// <summary>
        /// folder안에 있는 obj를 리스트로 묶어서 리턴
        /// </summary>
        /// <param name="folder"></param>
        public static List<T> DeSerializeListObject<T>(string folder) {
            var loadData = new List<T>();

            var path = Path.Combine(PathHelper.PersistentDataPath, CHECK_POINT);
            string dataPath = Path.Combine(path, folder);
            DirectoryInfo rootDir = new DirectoryInfo(dataPath);

            if (!Directory.Exists(dataPath)) {
                return loadData;
            }

            foreach (FileInfo dir in rootDir.GetFiles()) {
                T savedData = DeSerializeObject<T>(Path.Combine(folder, dir.Name));
                if (savedData != null) {
                    loadData.Add(savedData);
                }
            }
            return loadData;
        }

        #region Battle Resource Manager
        private static void AddSkeletons(Dictionary<string, object> dict, MasterTeamEnemy team) {
            AddSkeletons(dict, team.EnemyFirstId);
            AddSkeletons(dict, team.EnemySecondId);
            AddSkeletons(dict, team.EnemyThirdId);
        }

        private static void AddResourceSkillEffects(Dictionary<string, object> dict, MasterTeamEnemy team) {
            AddResourceSkillEffects(dict, team.EnemyFirstId);
            AddResourceSkillEffects(dict, team.EnemySecondId);
            AddResourceSkillEffects(dict, team.EnemyThirdId);
        }

        private static void AddResourceSkillEffects(Dictionary<string, object> dict, string enemyId) {
            if (!string.IsNullOrEmpty(enemyId) && enemyId != "0") {
                MasterEnemy enemy = CRUDFactory.GetCRUDByModel<MasterEnemy>().FindById(enemyId);
                var masterMonster = enemy.MasterMonster;
                var listMasterSkillEffect = GetListMasterSkillEffect(masterMonster, true);
                foreach (var masterSkillEffect in listMasterSkillEffect) {
                    AddResourceId(dict, masterSkillEffect.AnimationId);
                }
            }
        }

        private static List<string> GetFinishedResourceSkillEffects(MasterStage.Wave wave, List<MasterStage.Wave> remainWaves) {
            currentFinishedResourceSkillEffectDict.Clear();
            AddResourceSkillEffects(currentFinishedResourceSkillEffectDict, wave.MasterTeamEnemy);
            Dictionary<string, object> dict = new Dictionary<string, object>();
            foreach (var finishedWave in remainWaves) {
                AddResourceSkillEffects(dict, finishedWave.MasterTeamEnemy);
            }

            finishedResourceIds.Clear();
            foreach (var pair in currentFinishedResourceSkillEffectDict) {
                var resById = pair.Key;
                if (!dict.ContainsKey(resById)) {
                    finishedResourceIds.Add(resById);
                }
            }
            return finishedResourceIds;
        }

        public static List<string> GetRemainSkeleton(MasterStage.Wave wave, List<MasterStage.Wave> remainWaves) {
            currentRemainSkeletonDict.Clear();
            AddSkeletons(currentRemainSkeletonDict, wave.MasterTeamEnemy);
            Dictionary<string, object> dict = new Dictionary<string, object>();
            foreach (var finishedWave in remainWaves) {
                AddSkeletons(dict, finishedWave.MasterTeamEnemy);
            }

            finishedRemainSkeletons.Clear();
            foreach (var pair in currentRemainSkeletonDict) {
                finishedRemainSkeletons.Add(pair.Key);
            }
            foreach (var pair in dict) {
                finishedRemainSkeletons.Add(pair.Key);
            }
            return finishedRemainSkeletons;
        }

        public static List<string> GetFinishedSkeletons(MasterStage.Wave wave, List<MasterStage.Wave> remainWaves) {
            currentFinishedSkeletonDict.Clear();
            AddSkeletons(currentFinishedSkeletonDict, wave.MasterTeamEnemy);
            Dictionary<string, object> dict = new Dictionary<string, object>();
            foreach (var finishedWave in remainWaves) {
                AddSkeletons(dict, finishedWave.MasterTeamEnemy);
            }

            finishedSkeletons.Clear();
            foreach (var pair in currentFinishedSkeletonDict) {
                var resById = pair.Key;
                if (!dict.ContainsKey(resById)) {
                    finishedSkeletons.Add(resById);
                }
            }
            return finishedSkeletons;
        }

        private static void AddSkeletons(Dictionary<string, object> dict, string enemyId) {
            if (!string.IsNullOrEmpty(enemyId) && enemyId != "0") {
                MasterEnemy enemy = CRUDFactory.GetCRUDByModel<MasterEnemy>().FindById(enemyId);
                var resId = enemy.MasterMonster.AnimationId;
                AddResourceId(dict, resId);
            }
        }

        private static void AddResourceId(Dictionary<string, object> dict, string resourceId) {
            if (!string.IsNullOrEmpty(resourceId) && resourceId != "0" && !dict.ContainsKey(resourceId)) {
                dict.Add(resourceId, null);
            }
        }

        public static void FinishWave(FinishedWaveData data) {
            AssetBundleManager.Instance.DestroyUnusedSkeleton(data.skeletons);

            if (!DeviceHelper.IsDeviceMemoryOK()) {
                AssetBundleManager.Instance.ClearMaterial();
                StreamingTextureManager.Instance.DestroyCache();
            }
        }
        #endregion
        #region Battle GetResource Function
        /// <summary>
        /// Skill Effect があればmonsterのSkillEffectリストを取得する
        /// 하나의 몬스터가 가지고 있는 effect정보를 리턴함.
        /// </summary>
        /// <param name="masterMonster"></param>
        /// <param name="includeSpecialSkill"></param>
        /// <returns></returns>
        public static List<MasterSkillEffect> GetListMasterSkillEffect(MasterMonster masterMonster,
            bool includeSpecialSkill) {
            listMasterSkillEffect.Clear();
            foreach (var skill in masterMonster.ListMasterSkill) {
                listMasterSkillEffect.AddRange(skill.ListMasterSkillEffect);
            }
            if (includeSpecialSkill) {
                listMasterSkillEffect.AddRange(masterMonster.GetSpecialSkill(0).ListMasterSkillEffect);
            }
            return listMasterSkillEffect;
        }

        /// <summary>
        /// Skillの演出リソース取得
        /// 몬스터가 가진 effect의 fever asset id를 리턴한다.
        /// </summary>
        /// <returns>リソースリスト</returns>
        public static List<string> GetResourceFevers(string masterMonsterId) {
            listResourceFevers.Clear();
            MasterMonster mm = CRUDFactory.GetCRUDByModel<MasterMonster>().FindById(masterMonsterId);
            foreach (MasterSkillEffect skillEffect in GetListMasterSkillEffect(mm, false)) {
                listResourceFevers.Add(GetFeverEffectAnimationId(skillEffect));
            }
            return listResourceFevers;
        }

        public static List<string> GetResourcePowers(string masterMonsterId) {
            listResourcePowers.Clear();
            MasterMonster mm = CRUDFactory.GetCRUDByModel<MasterMonster>().FindById(masterMonsterId);
            foreach (MasterSkill skill in mm.ListMasterSkill) {
                listResourcePowers.Add(GetSkillPowEffectAnimationId(skill));
            }
            return listResourcePowers;
        }
        #endregion

        /// <summary>
        /// ・master areaからmaster stage取得
        /// ・指定したareaのstage数が現在取得するstageの順番前にしかない場合はnull返却
        /// </summary>
        /// <param name="areaId">area id</param>
        /// <param name="stageOrder">stage号数</param>
        /// <returns>引数のareaIdと一致した場合</returns>
        public static MasterStage GetStage(long areaId, int stageOrder) {
            var area = CRUDFactory.GetCRUDByModel<MasterArea>().FindById(areaId.ToString());
            if (area != null) {
                List<CommonObj.Item> items = area.StageList;
                if (items.Count >= stageOrder) {
                    CommonObj.Item item = items[stageOrder - 1];
                    return CRUDFactory.GetCRUDByModel<MasterStage>().FindById(item.Id);
                }
            }
            return null;
        }

        public static bool IsClearStage(long areaId, int stageOrder) {
            var stage = GetStage(areaId, stageOrder);
            if (stage != null) {
                var userStage = CRUDFactory.GetUserCRUDByModel<UserStage>().FindById(stage.Id);
                return userStage != null && userStage.StatusType == QuestStatusTypeEnum.COMPLETED;
            }
            return false;
        }

        /// <summary>
        /// カメラの移動場所を設定しておくGameObject。
        /// CamPath
        /// </summary>
        /// <value>The cam path.</value>
        public static CamPath CamPath() {
            return ReferSingleton<GameController>.Instance.camPath;
        }

        public static bool IsIgnoreSafeMode(MasterSkillEffect skillEffect) {
            var analyze = System.Convert.ToInt32(skillEffect.AttributeType);
            return analyze < 1 || analyze > 5 || skillEffect.EffectType == EffectTypeEnum.RESET_PARAMETER ||
                   skillEffect.EffectType == EffectTypeEnum.REMOVE_STATE_EFFECT;
        }

        public static void Reset() {
            resultAllMonster.Clear();
            resultAllMonsterSkill.Clear();
            resultGroupEffect.Clear();
            atkEffects.Clear();
            lstTextResult.Clear();

            currentFinishedResourceSkillEffectDict.Clear();
            finishedResourceIds.Clear();
            currentRemainSkeletonDict.Clear();
            finishedRemainSkeletons.Clear();
            currentFinishedSkeletonDict.Clear();
            finishedSkeletons.Clear();
            listMasterSkillEffect.Clear();
            listResourceFevers.Clear();
            listResourcePowers.Clear();
        }
    }
}
#endregion
