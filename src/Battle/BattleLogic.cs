/*
 * Runs one turn's skill sequence in a fixed order of phases: roulette item, the skill itself,
 * passives, monster items, then post passives. Most phases add effects to the turn, clear effects
 * with RemoveEffect for that phase's result type, then call the doSkill callback with the same
 * type. After all phases the wave score is updated, and the optional rpc and ctr callbacks run
 * last. Skill is one method that can serve as the skill callback: it checks skip and status
 * conditions before adding SkillLogic's effects to turn.effects. CompleteRouletteCycle builds an
 * HP-loss result from a character's poison state.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using AppData;
using static CommonObj;

namespace Battle
{
    public partial class BattleLogic
    {
        /// <summary>
        /// コマンドと連動させるためのコントロールロジック
        /// </summary>
        public static void SkillUtils(Battle model, Turn turn,
            Action<Battle, Turn> skill,
            Action<Battle, Turn, ResultTypeEnum> doSkill,
            Action tutorial = null,
            Action<Battle, Turn> rpc = null,
            Action<Battle, Turn> ctr = null, Action doMonsterItemEffect =null)
        {
            // ログ
            PrintLogRank(model);
            
            // ターンの種類
            TurnEnum type = turn.info.type;

            // ターン：スキルコマンド
            if (type == TurnEnum.Skill)
            {
                // スキル実行前共通処理
                PreDoSkill(model);
            }
            //　ルーレットアイテム取得
            RouletteItemResult rItem = BattleService.GetRouletteItem(model, turn);
            // アイテム効果は通常スキル実行時のみになります
            if (rItem != null && type == TurnEnum.Skill && turn.info.skillType == SkillTypeEnum.Normal)
            {
                // 倍数設定用にルーレットアイテムをtargetItemに設定する
                turn.ItemType = rItem.Item;

                // A REBIRTH item is still stored in turn.ItemType, but it skips the stop, reset
                // and attack steps here. UpdateBattleItemBonus still runs for it.
                if (rItem.Item != ItemTypeEnum.REBIRTH)
                {
                    // ルーレット停止処理
                    RouletteItem(model, turn);
                    // リセット処理
                    RemoveEffect(model, turn, ResultTypeEnum.ROULETTE_ITEM);
                    // 攻撃する
                    doSkill(model, turn, ResultTypeEnum.ROULETTE_ITEM);
                }
                // ルーレット情報
                UpdateBattleItemBonus(model);
            }

            // アイテム効果『一眼』でのスキル処理をスキップするチェック
            if (rItem == null || rItem.Item != ItemTypeEnum.LITHOGRAPH)
            {
                // スキル関連の処理をセットする
                skill(model, turn);
                ///境界決戦効果『スキル使用時、モンスター側の味方全員が『??????】を取得済み（取得済みモンスター全体で1回発動）で、キャラ側がスキル使用時』
                ///モンスター側のスキル発動後に境界決戦が適用されるため処理を差し込む。
                if (doMonsterItemEffect != null)
                {
                    // Runs after the skill callback, so the monster-side item effect follows the
                    // effects the skill set up.
                    doMonsterItemEffect();
                }

                // Fever turns keep their existing effects, because the SKILL reset is skipped for
                // them.
                if (type != TurnEnum.Fever)
                {
                    // エフェクト削除
                    RemoveEffect(model, turn, ResultTypeEnum.SKILL);
                }

                // チュートリアル
                if (tutorial != null)
                {
                    // The tutorial hook runs after the reset and before the skill attack is
                    // carried out.
                    tutorial();
                }

                // スキル発動
                doSkill(model, turn, ResultTypeEnum.SKILL);
                // Fever and Coop turns skip the whole passive phase, including BurnDamage. The
                // monster-item phase below still runs for every turn type.
                if (type != TurnEnum.Fever && type != TurnEnum.Coop)
                {
                    // パッシブの処理を優先する1
                    PassiveSkill(model, turn, PassiveResultTypeEnum.EFFECT_PASSIVE);
                    // 先制発動
                    ExecutePassiveSkillEffect(model, turn, PassiveResultTypeEnum.EFFECT_PASSIVE);
                    // リセット処理
                    RemoveEffect(model, turn, ResultTypeEnum.PASSIVE_SKILL);
                    // 攻撃する
                    doSkill(model, turn, ResultTypeEnum.PASSIVE_SKILL);
                    // 毒ダメージ
                    BurnDamage(model, turn);
                }
            }
            // モンスターアイテム
            PassiveSkill(model, turn, PassiveResultTypeEnum.MONSTER_ITEM);
            // 先制発動
            ExecutePassiveSkillEffect(model, turn, PassiveResultTypeEnum.MONSTER_ITEM);
            // リセット処理
            RemoveEffect(model, turn, ResultTypeEnum.PASSIVE_SKILL_MONSTER_ITEM);
            // 攻撃する
            doSkill(model, turn, ResultTypeEnum.PASSIVE_SKILL_MONSTER_ITEM);
            // 詫び石は全キャラ集めても1個しかされないように最後にする
            PassiveSkill(model, turn, PassiveResultTypeEnum.POST);
            // ターン終了するたびにWaveScoreを更新する
            UpdateWaveScore(model);
            // ログ
            PrintLogRank(model);
            // RPC
            if (rpc != null)
            {
                // The rpc callback receives the turn only after every phase and the wave score
                // update are done.
                rpc(model, turn);
            }
            // コントローラー
            if (ctr != null)
            {
                // The controller callback runs last, after rpc.
                ctr(model, turn);
            }
        }

        private static void PrintLogRank(Battle model)
        {
        }

        /// <summary>
        /// 毒ダメージ計算
        /// </summary>
        public static EffectResult CompleteRouletteCycle(Character character)
        {
            var state = character.StatusList.FirstOrDefault(s => s.masterStateEffect.StatusType == StatusTypeEnum.POISONED);
            // Only the first POISONED state found is used. With no poison the method returns null,
            // so callers must handle null.
            if (state != null)
            {
                // The damage is a negative percentage of maxHp, truncated toward zero. Example:
                // maxHp 5000 and HpDecreased 10 give -(5000*10/100f) = -500.
                long damage = -(long)((long)character.maxHp * state.masterStateEffect.HpDecreased / 100f);
                return new EffectResult()
                {
                    curCharacter = character,
                    target = character,
                    parameter = ParameterEnum.HP,
                    value = damage,
                };
            }
            return null;
        }




        /// <summary>
        /// スキル発動
        /// </summary>
        public static void Skill(Battle model, Turn turn)
        {
            // The reaction can be null; it is checked for null before its DisableCycle is read.
            var reaction = turn.character.PreparationReaction;
            var skill = turn.useSkill;
            // 演出時短のためにルーレットアイテム【??????】の場合、演出時間で全画面エフェクトを出す。ダメージやバフなし。
            if (turn.iSkip ||
                (reaction != null && reaction.DisableCycle > 0) ||
                turn.character.DisableCycle > 0 ||
                turn.ItemType == ItemTypeEnum.LITHOGRAPH ||
                turn.ItemType == ItemTypeEnum.SUDDEN_DEATH ||
                (skill != null && skill.damageFactor == 0))
            {
                // Any of these conditions ends the skill without adding an effect. A skill with
                // damageFactor 0 counts as no action.
                return;
            }
            else if (turn.info.skillType == SkillTypeEnum.Normal)
            {
                // Sleep is checked only for Normal skills. Other skill types skip the sleep,
                // status and coop checks and go straight to the BIG_FIGHT check.
                var sleep = BattleService.GetSleepStatus(turn);
                switch (sleep)
                {
                    //睡眠状態から起き上がり
                    case PointTypeEnum.AWAKE:
                        // Waking up uses the turn: the only effect added removes SLEEP from the
                        // character itself.
                        EffectResult result = new EffectResult();
                        result.curCharacter = turn.character;
                        result.target = turn.character;
                        // EffectEventMeantmentで参照されている
                        result.removeStateType.Add(StatusTypeEnum.SLEEP);
                        turn.effects.Add(result);
                        return;
                    //睡眠状態で眠りから覚めなかった場合
                    case PointTypeEnum.SLEEP:
                        // A character that is still asleep gets no effect this turn.
                        return;
                }


                // The status checks below need a skill. With a null skill, control goes straight
                // to the coop check.
                if (skill != null)
                {
                    //麻痺状態で行動不能な場合
                    if (skill.skillStatus.Contains(StatusTypeEnum.PARALYSED))
                    {
                        // Paralysis ends the skill before any effect is added.
                        return;
                    }

                    //氷結状態を解除する
                    if (skill.skillStatus.Contains(StatusTypeEnum.FREEZED))
                    {
                        //氷結効果の削除
                        EffectResult result = new EffectResult();
                        result.curCharacter = turn.character;
                        result.target = turn.character;
                        // EffectEventMeantmentで参照されている
                        result.UnFrezzeSkill = skill;
                        turn.effects.Add(result);
                        // Thawing uses the turn: the only effect added carries the frozen skill to
                        // be unfrozen.
                        return;
                    }

                    //混沌によるダメージ
                    if (skill.skillStatus.Contains(StatusTypeEnum.CHAOTIC))
                    {
                        // 値をセット
                        var state = turn.character.StatusList.FirstOrDefault(s => s.masterStateEffect.StatusType == StatusTypeEnum.CHAOTIC);
                        // If the skill is marked CHAOTIC but the character has no CHAOTIC state,
                        // nothing is added, but the method still returns at the end of this block.
                        if (state != null)
                        {
                            EffectResult result = new EffectResult();
                            result.curCharacter = turn.character;
                            result.target = turn.character;
                            result.parameter = ParameterEnum.HP;
                            // The character is both attacker and target, and the state's
                            // SuicideDamage is passed into the normal damage formula.
                            var damage =
                                DamageFormular.CalcDamage(model, turn.character, turn.character, state.masterStateEffect.SuicideDamage);
                            result.value = -damage.Damage;
                            result.isCritical = damage.IsCritical;
                            result.ResultType = ResultTypeEnum.CHAOTIC;

                            // Self-damage is added to the first character on the other team.
                            // Example: value -300 raises that enemy's TotalDamage by 300.
                            if (result.target != null && result.value < 0)
                            {
                                var enemy = model.characters.FirstOrDefault(s => s.team != result.target.team);
                                if (enemy != null)
                                {
                                    enemy.TotalDamage -= result.value;
                                }
                            }
                            // HP is changed here right away and clamped at zero. Example: hp 200
                            // with value -300 gives -100, which becomes 0.
                            result.target.hp = result.target.hp + result.value;
                            result.target.hp = Math.Max(result.target.hp, 0);
                            turn.effects.Add(result);

                            // The overkill bonus is updated after the HP change, so it sees the
                            // clamped HP.
                            UpdateOverKillBonus(model, result);
                        }
                        return;
                    }

                    //闇または封印状態で行動不能な場合
                    if ((skill.skillStatus.Contains(StatusTypeEnum.DARKNESS) ||
                        skill.skillStatus.Contains(StatusTypeEnum.SEALED)))
                    {
                        // Darkness or sealing ends the skill with no effect.
                        return;
                    }
                }
                //コープの最後のスキルだけCPが溜まるか確認する
                if (BattleService.IsFullCoop(model, turn))
                {
                    // #52831 Last対戦プレイヤーのコープステが溜まり切る前にモンスター召喚コマンド連打すると、CP溜まったところで  召喚した後MPが枯渇している現象を修正
                    if (!BattleService.IsSkillFilled(model, turn) )
                    {
                        // PvPは次の画面にわたる画像で処理が分かれるため
                        // 「#52831 Last対戦プレイヤーのコープステが溜まり切る前にモンスター召喚コマンド連打すると」の修正コードをスキップする
                        //　例：Last対戦プレイヤーのHPが大きく残っていない場合、2人目の召喚コマンド連打後にもCPがまだ一杯ならば

                        if (!model.IsPvP)
                        {
                            // Outside PvP, a full coop whose skill is not yet filled ends the turn
                            // here. In PvP, CoopPvp effects are added and the method goes on to
                            // SkillLogic.
                            return;
                        }
                        turn.effects.AddRange(CoopPvp(model));
                    }
                }
            }

            // A BIG_FIGHT item skips SkillLogic entirely. Effects added earlier, such as CoopPvp
            // ones, are kept.
            if (turn.ItemType != ItemTypeEnum.BIG_FIGHT)
            {
                var skillEffect = SkillLogic(model, turn);
                // A null result from SkillLogic means the skill adds nothing further.
                if (skillEffect != null)
                {
                    // 効果の登録
                    turn.effects.AddRange(skillEffect);
                }
            }
        }
    }
}
