/*
 * Schedules the on-screen display of status effects added during battle: roulette overlays,
 * skill-slot markers, sounds, camera and character moves, and tutorial prompts. ItemBadEffect,
 * ShowBadStatePassive and ActiveSkillBadEffect gather the states each target received and pass
 * them through ShowAddStateFocus, which frames the target and calls ShowAddState to queue one
 * timed callback per state. Most work is not done at call time but queued with Run.After at
 * offsets from the caller's delay, and each method returns the seconds its queued work spans so
 * callers can chain the next step. UnFreezenEffects and PlaySound act immediately instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Battle
{
    /// <summary>
    /// Serializable so Unity's serializer can fill the fields below from inspector data.
    /// </summary>
    [Serializable]
    public class BadStateUI
    {
        /// <summary>
        /// States whose tutorial prompt ShowAddState has already triggered; a state in this list is
        /// not offered to the tutorial again for the life of this object.
        /// </summary>
        public List<StatusTypeEnum> listTutorial = new List<StatusTypeEnum>();

        /// <summary>
        /// Gives access to the battle model, the team controllers, the per-state display time
        /// param.badStateTime and the monster item effect.
        /// </summary>
        public BattleUIControl battleUi;
        public List<BadStatePrefab> bads;

        /// <summary>
        /// One entry per side; ShowAddState takes the first whose isEnemy matches the target and
        /// reparents the roulette under its root while a state is shown.
        /// </summary>
        public List<AnimTeam> animTeams;

        /// <summary>
        /// Maps status types to sounds; PlaySound uses only the first entry found for a type.
        /// </summary>
        public StatusSound[] statusSounds;

        /// <summary>
        /// Played by UnFreezenEffects when a freeze is removed from a skill slot.
        /// </summary>
        public AttachSound soundUnFreeze;

        public BadStateUI()
        {
        }

        /// <summary>
        /// Shows the states an item added to one target. Returns 0 without queuing anything when no
        /// state was added or the acting character has no controller. States are passed on
        /// unfiltered by type, success roll or tolerance, moveOn is false and no item characters
        /// are passed, so the result is the number of states times param.badStateTime.
        /// </summary>
        public float ItemBadEffect(EffectResult effect, float delay = 0, bool battleItem = false)
        {
            if (effect.addState == null || effect.addState.Count == 0)
                return 0;

            var CharAtkCtr = battleUi.battle.teams.CharacterByCode(effect.curCharacter.code);
            if (CharAtkCtr == null)
                return 0;

            var CharCtr = battleUi.battle.teams.CharacterByCode(effect.target.code);

            return ShowAddStateFocus(false, CharAtkCtr, CharCtr, effect.addState, false, delay);
        }

        /// <summary>
        /// Shows states added by passive skills in a group and returns the seconds scheduled after
        /// delay. isCameraChanged is set when the camera was moved to an enemy target, and in that
        /// case the camera is sent back to an enemy attacker at the end.
        /// </summary>
        public float ShowBadStatePassive(EffectGroup _group, out bool isCameraChanged, float delay = 0f)
        {
            float DelayTotal = 0f;
            isCameraChanged = false;
            // Keyed by target code so each target's results are shown together; SortedList
            // iterates targets in key order, which fixes the display order in both passes below.
            var effectsByTarget = new SortedList<string, List<EffectResult>>();
            foreach (var effect in _group.listEffectResult)
            {
                if (effect.skillEffect == null)
                    continue;
                // Only results carrying an ADD_STATE passive effect are grouped; other results in
                // the group are ignored.
                if (!effect.passiveEffect.Any(s => s.passiveEffect.EffectType == PassiveEffectTypeEnum.ADD_STATE))
                    continue;

                if (effectsByTarget.ContainsKey(effect.target.code))
                {
                    effectsByTarget[effect.target.code].Add(effect);
                }
                else
                {
                    effectsByTarget.Add(effect.target.code, new List<EffectResult> { effect });
                }
            }

            // The attacker is taken from the first result in the group, whether or not that result
            // was grouped above.
            var CharAtkCtr = battleUi.battle.teams.CharacterByCode(_group.listEffectResult[0].curCharacter.code);


            // CharLast holds the previously shown target so framing happens only when the target
            // changes; its value carries over from the first pass into the second.
            CharacterControl CharLast = CharAtkCtr;
            float TurnDamageDelay = 0;
            foreach (var item in effectsByTarget)
            {
                var CharCtr = battleUi.battle.teams.CharacterByCode(item.Key);

                // Only results whose success roll passed contribute states; one target may collect
                // states from several results.
                IEnumerable<State> states = item.Value.Where(e => e.addState.Count > 0 && e.isSuccessRate).SelectMany(e => e.addState);

                List<State> statesList = new List<State>();

                // The first pass keeps only POISONED, BURNED, SLEEP, SLIP and HASTE, the group
                // ShowAddState shows through ShowBadStatusType2 rather than the roulette.
                for (int i = 0; i < states.Count(); i++)
                {
                    var state = states.ElementAt(i);
                    StatusTypeEnum type = state.masterStateEffect.StatusType;
                    if (type == StatusTypeEnum.POISONED || type == StatusTypeEnum.BURNED || type == StatusTypeEnum.SLEEP ||
                        type == StatusTypeEnum.SLIP || type == StatusTypeEnum.HASTE)
                    {
                        statesList.Add(state);
                    }
                }

                // options is true when any tolerance result has no monster item; itemCharacters
                // lists the characters whose monster item produced a tolerance, which makes
                // ShowAddStateFocus queue the monster item effect.
                var items = item.Value.Select(EffectGroup.PassiveSkillStateTolerance).Where(s => s != null);
                var options = items.Any(s => s.MonsterItem == null);
                var moveOn = CharCtr != CharLast;
                // moveOn ends up false here, so no camera or character move happens in the first
                // pass and isCameraChanged is not set by it.
                moveOn = false;
                CharLast = CharCtr;
                var itemCharacters = items.Where(s => s.MonsterItem != null).Select(s => s.character);
                // Every target in this pass starts at delay + DelayTotal with DelayTotal still 0,
                // so they play together and only the longest duration is kept. Example: durations
                // 0.6 and 0.3 leave TurnDamageDelay at 0.6.
                TurnDamageDelay = Math.Max(TurnDamageDelay,
                    ShowAddStateFocus(false, CharAtkCtr, CharCtr, statesList.AsEnumerable(), moveOn, delay + DelayTotal,
                        options, itemCharacters));
                if (CharCtr.isEnemy)
                {
                    if (moveOn)
                        isCameraChanged = true;
                }
            }

            // The second pass starts once the longest first-pass display has finished.
            DelayTotal += TurnDamageDelay;


            // The second pass shows every other state type, one target after another: each call
            // starts where the previous one ended and adds its duration. Example: a first pass of
            // 0.6 followed by targets taking 0.8 and 0.5 gives DelayTotal 1.9.
            foreach (var item in effectsByTarget)
            {
                var CharCtr = battleUi.battle.teams.CharacterByCode(item.Key);

                IEnumerable<State> states = item.Value.Where(e => e.addState.Count > 0 && e.isSuccessRate).SelectMany(e => e.addState);

                List<State> statesList = new List<State>();

                for (int i = 0; i < states.Count(); i++)
                {
                    var state = states.ElementAt(i);
                    StatusTypeEnum type = state.masterStateEffect.StatusType;
                    if (!(type == StatusTypeEnum.POISONED || type == StatusTypeEnum.BURNED || type == StatusTypeEnum.SLEEP ||
                          type == StatusTypeEnum.SLIP || type == StatusTypeEnum.HASTE))
                    {
                        statesList.Add(state);
                    }
                }
                var items = item.Value.Select(EffectGroup.PassiveSkillStateTolerance).Where(s => s != null);
                var options = items.Any(s => s.MonsterItem == null);
                // After the first pass CharLast is that pass's last target, so the first target
                // here is framed only if it differs from that one.
                var moveOn = CharCtr != CharLast;
                CharLast = CharCtr;
                var itemCharacters = items.Where(s => s.MonsterItem != null).Select(s => s.character);
                DelayTotal += ShowAddStateFocus(false, CharAtkCtr, CharCtr, statesList.AsEnumerable(), moveOn,
                    delay + DelayTotal, options, itemCharacters);
                // Only a move to an enemy counts as a camera change; allies are raised and lowered
                // instead.
                if (CharCtr.isEnemy)
                {
                    if (moveOn)
                        isCameraChanged = true;
                }
            }

            // When the camera went to an enemy target and the attacker is an enemy, the camera
            // returns to the attacker after everything else, adding its 0.15 second move to the
            // total.
            if(isCameraChanged && CharAtkCtr != null && CharAtkCtr.isEnemy)
            {
                RunUtils.AddTo(
                    Run.After(delay + DelayTotal, delegate ()
                    {
                        GameController.Instance.camPath.MoveToLookTarget(CharAtkCtr.gameMonster.GetTargetPositionToFocus(), 0.15f);
                    })
                );
                DelayTotal += 0.15f;
            }

            return DelayTotal;
        }

        /// <summary>
        /// Same two-pass display as ShowBadStatePassive, for states added during an active skill or
        /// next-wave turn, with fromActiveSkill true so ShowAddState may raise tutorial prompts.
        /// </summary>
        public float ActiveSkillBadEffect(Turn turn, out bool isCameraChanged, float delay = 0f)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("State Delay {0} \n", delay);

            float DelayTotal = 0f;
            isCameraChanged = false;
            CharacterControl CharAtkCtr = null;
            // For a skill turn the acting character is the attacker and for a next-wave turn the
            // first TeamA character is used; any other turn type leaves it null, which skips
            // roulette reparenting, the enemy-on-enemy prefabs, tutorial prompts and the final
            // camera return.
            if (turn.info.type == TurnEnum.Skill)
            {
                CharAtkCtr = battleUi.battle.teams.CharacterByCode(turn.character.code);
            }

            if (turn.info.type == TurnEnum.NextWave)
            {
                Character character = Ref.Battle().model.Characters(TeamEnum.TeamA).FirstOrDefault();

                CharAtkCtr = battleUi.battle.teams.CharacterByCode(character.code);
            }

            var effectsByTarget = new SortedList<string, List<EffectResult>>();
            foreach (var effect in turn.effects)
            {
                // Only results whose skill effect passes IsAddStateActive are grouped, keyed by
                // target code as in ShowBadStatePassive.
                if (effect.skillEffect != null && EffectGroup.IsAddStateActive(effect.skillEffect))
                {
                    if (effectsByTarget.ContainsKey(effect.target.code))
                    {
                        effectsByTarget[effect.target.code].Add(effect);
                    }
                    else
                    {
                        effectsByTarget.Add(effect.target.code, new List<EffectResult> { effect });
                    }
                }
            }


            CharacterControl CharLast = CharAtkCtr;
            float TurnDamageDelay = 0;
            foreach (var item in effectsByTarget)
            {
                var CharCtr = battleUi.battle.teams.CharacterByCode(item.Key);

                // Unlike the passive path, a result is dropped when PassiveSkillStateTolerance
                // returns a tolerance for it, so resisted states are not shown; those tolerance
                // results still drive options and itemCharacters below.
                IEnumerable<State> states = item.Value
                    .Where(e => e.addState.Count > 0 && e.isSuccessRate && EffectGroup.PassiveSkillStateTolerance(e) == null)
                    .SelectMany(e => e.addState);
                
                List<State> statesList = new List<State>();

                for (int i = 0; i < states.Count(); i++)
                {
                    var state = states.ElementAt(i);
                    StatusTypeEnum type = state.masterStateEffect.StatusType;
                    if (type == StatusTypeEnum.POISONED || type == StatusTypeEnum.BURNED || type == StatusTypeEnum.SLEEP ||
                        type == StatusTypeEnum.SLIP || type == StatusTypeEnum.HASTE)
                    {
                        statesList.Add(state);
                    }
                }

                var items = item.Value.Select(EffectGroup.PassiveSkillStateTolerance).Where(s => s != null);
                var options = items.Any(s => s.MonsterItem == null);
                var moveOn = CharCtr != CharLast;
                moveOn = false;
                CharLast = CharCtr;
                var itemCharacters = items.Where(s => s.MonsterItem != null).Select(s => s.character);
                // All targets start together in this pass and only the longest duration is kept.
                TurnDamageDelay = Math.Max(TurnDamageDelay,
                    ShowAddStateFocus(true, CharAtkCtr, CharCtr, statesList.AsEnumerable(), moveOn,
                        delay + DelayTotal,
                        options, itemCharacters));
                if (CharCtr.isEnemy)
                {
                    if (moveOn)
                        isCameraChanged = true;
                }
            }

            DelayTotal += TurnDamageDelay;


            // Sequential second pass for the remaining types, each target starting where the
            // previous one ended.
            foreach (var item in effectsByTarget)
            {
                var CharCtr = battleUi.battle.teams.CharacterByCode(item.Key);

                IEnumerable<State> states = item.Value
                    .Where(e => e.addState.Count > 0 && e.isSuccessRate && EffectGroup.PassiveSkillStateTolerance(e) == null)
                    .SelectMany(e => e.addState);

                List<State> statesList = new List<State>();

                for (int i = 0; i < states.Count(); i++)
                {
                    var state = states.ElementAt(i);
                    StatusTypeEnum type = state.masterStateEffect.StatusType;
                    if (!(type == StatusTypeEnum.POISONED || type == StatusTypeEnum.BURNED || type == StatusTypeEnum.SLEEP ||
                          type == StatusTypeEnum.SLIP || type == StatusTypeEnum.HASTE))
                    {
                        statesList.Add(state);
                    }
                }

                var items = item.Value.Select(EffectGroup.PassiveSkillStateTolerance).Where(s => s != null);
                var options = items.Any(s => s.MonsterItem == null);
                var moveOn = CharCtr != CharLast;
                CharLast = CharCtr;
                var itemCharacters = items.Where(s => s.MonsterItem != null).Select(s => s.character);
                DelayTotal += ShowAddStateFocus(true, CharAtkCtr, CharCtr, statesList.AsEnumerable(), moveOn,
                    delay + DelayTotal,
                    options, itemCharacters);
                if (CharCtr.isEnemy)
                {
                    if (moveOn)
                        isCameraChanged = true;
                }
            }

            // Sends the camera back to an enemy attacker after a move to an enemy target, adding
            // 0.15 seconds.
            if(isCameraChanged && CharAtkCtr != null && CharAtkCtr.isEnemy)
            {
                RunUtils.AddTo(
                    Run.After(delay + DelayTotal, delegate ()
                    {
                        GameController.Instance.camPath.MoveToLookTarget(CharAtkCtr.gameMonster.GetTargetPositionToFocus(), 0.15f);
                    })
                    );
                DelayTotal += 0.15f;
            }

            sb.AppendFormat("End State Delay {0} \n", delay + DelayTotal);

            return DelayTotal;
        }

        /// <summary>
        /// Frames one target, shows its states, then unframes it, returning the seconds used. With
        /// no states it returns 0 and moves nothing. Enemies are framed by a 0.15 second camera
        /// move and allies by MoveUpDown, with InDelay added before and after the states. Example:
        /// an ally target other than the attacker, with moveOn, two states and badStateTime 0.5,
        /// gives 0.2 + 1.0 + 0.2 = 1.4.
        /// </summary>
        public float ShowAddStateFocus(bool fromActiveSkill, CharacterControl CharAtkCtr, CharacterControl CharCtr, IEnumerable<State> states, bool moveOn, float delay = 0,
            bool hasPassiveEffectAnti = false,
            IEnumerable<Character> itemCharacters = null)
        {
            // A null or empty itemCharacters skips the monster item effect.
            bool haveItemCharacter = itemCharacters != null && itemCharacters.Count() > 0;
            
            float DelayTotal = 0;

            if (states.Count() == 0)
                return DelayTotal;
            var InDelay = CharCtr.isEnemy ? 0.15f : 0.2f;
            if (moveOn)
            {
                if (CharCtr.isEnemy)
                    RunUtils.AddTo(
                        Run.After(delay + DelayTotal, delegate ()
                        {
                            GameController.Instance.camPath.MoveToLookTarget(CharCtr.gameMonster.GetTargetPositionToFocus(), 0.15f);
                        })
                    );
                else
                    RunUtils.AddTo(
                        Run.After(delay + DelayTotal, delegate ()
                        {
                            CharCtr.MoveUpDown(true);
                        })
                    );
                DelayTotal += InDelay;
            }
            // States start after the framing move; ShowAddState returns their combined duration.
            DelayTotal += ShowAddState(fromActiveSkill, CharAtkCtr, CharCtr, states, delay + DelayTotal);

            if (haveItemCharacter)
            {
                // The monster item effect is queued after the states and its duration added.
                DelayTotal += battleUi.EffectMonsterItemBegin(delay + DelayTotal);
            }

            // Unframing is skipped when the target is the attacker; for enemies nothing is queued
            // but InDelay is still added, leaving a pause with the camera on the target.
            if (moveOn && CharCtr != CharAtkCtr)
            {
                if (!CharCtr.isEnemy)
                {
                    RunUtils.AddTo(
                        Run.After(delay + DelayTotal, delegate ()
                        {
                            CharCtr.MoveUpDown(false);
                        })
                    );
                }

                DelayTotal += InDelay;
            }

            return DelayTotal;
        }

        /// <summary>
        /// Queues one callback per state, param.badStateTime apart, and a final callback that
        /// returns the roulette to its team root. Example: three states with badStateTime 0.4 run
        /// at delay, delay + 0.4 and delay + 0.8, the restore runs at delay + 1.2, and 1.2 is
        /// returned.
        /// </summary>
        public float ShowAddState(bool fromActiveSkill, CharacterControl CharAtkCtr, CharacterControl CharCtr, IEnumerable<State> states, float delay = 0)
        {
            float totaltime = 0f;

            // Animation root of the target's side; the roulette is moved under it while a state
            // plays.
            var animTeam = animTeams.FirstOrDefault(at => at.isEnemy == CharCtr.isEnemy);

            Roulette rou = CharCtr.roulette;

            for (int i = 0; i < states.Count(); i++)
            {
                // state_strong and state are declared inside the loop, so each queued callback
                // keeps its own state.
                State state_strong = states.ElementAt(i);
                
                StatusTypeEnum state = state_strong.masterStateEffect.StatusType;
                RunUtils.AddTo(
                    Run.After(delay+totaltime, delegate ()
                    {
                        // Types other than POISONED, BURNED, SLEEP, SLIP and HASTE are drawn on
                        // the roulette and its skill slots; those five take the simpler branch
                        // below.
                        if (!(state == StatusTypeEnum.POISONED || state == StatusTypeEnum.BURNED || state == StatusTypeEnum.SLEEP ||
                              state == StatusTypeEnum.SLIP || state == StatusTypeEnum.HASTE))
                        {
                            rou.SetupAwake();
                            // The roulette is moved under the side's animation root and its
                            // meroMero part shifted by -1 in local z when another character
                            // applied the state, or when the target applied it to itself during a
                            // Special skill or a next-wave turn.
                            if (CharAtkCtr != null)
                            {
                                if (CharAtkCtr != CharCtr)
                                {
                                    rou.transform.SetParent(animTeam.root, false);
                                    rou.meroMero.transform.localPosition = new Vector3(0f, 0f, rou.meroMero.transform.localPosition.z - 1f);
                                }
                                else if (battleUi.battle.model.curTurn.info.skillType == SkillTypeEnum.Special || battleUi.battle.model.curTurn.info.type == TurnEnum.NextWave)
                                {
                                    rou.transform.SetParent(animTeam.root, false);
                                    rou.meroMero.transform.localPosition = new Vector3(0f, 0f, rou.meroMero.transform.localPosition.z - 1f);
                                }
                            }

                            rou.gameObject.SetActive(true);

                            // For PARALYSED, DARKNESS and SEALED the slot markers for that state
                            // are destroyed first, so the loop below rebuilds them from the
                            // character's current skill statuses.
                            if (state == StatusTypeEnum.PARALYSED || state == StatusTypeEnum.DARKNESS || state == StatusTypeEnum.SEALED)
                            {
                                foreach (var skillIn in rou.skillsIns)
                                {
                                    var skillBadState = skillIn.badStates.FirstOrDefault(b => b.stateEnum.Equals(state));
                                    if (skillBadState != null)
                                    {
                                        skillBadState.prefabs[skillIn.skill.numPoint].DestroyObjIns();
                                    }

                                    if (state == StatusTypeEnum.DARKNESS)
                                    {
                                        skillIn.XDarkness.DestroyObjIns();
                                    }

                                    if (state == StatusTypeEnum.SEALED)
                                    {
                                        skillIn.XSeal.DestroyObjIns();
                                    }
                                }

                                if (state == StatusTypeEnum.DARKNESS)
                                {
                                    rou.ClearDarkness();
                                }
                            }

                            // Re-enables markers for every status each slot currently carries,
                            // skipping those whose effect object is already active so running
                            // effects are not restarted; CHAOTIC and SEALED also deactivate the
                            // slot.
                            foreach (var skillIn in rou.skillsIns)
                            {
                                if (skillIn.skill.skillStatus.Count > 0)
                                {
                                    foreach (var type in skillIn.skill.skillStatus)
                                    {
                                        foreach (var badState in skillIn.badStates)
                                        {
                                            if (badState.stateEnum == type)
                                            {
                                                if (badState.prefabs[skillIn.skill.numPoint].playFx == null || !badState.prefabs[skillIn.skill.numPoint].playFx.gameObject.activeSelf)
                                                    badState.prefabs[skillIn.skill.numPoint].EnableImmediately();
                                            }
                                        }

                                        if (type == StatusTypeEnum.DARKNESS)
                                        {
                                            if (skillIn.XDarkness.playFx == null || !skillIn.XDarkness.playFx.gameObject.activeSelf)
                                                skillIn.XDarkness.EnableImmediately();
                                        }

                                        if (type == StatusTypeEnum.CHAOTIC)
                                        {
                                            skillIn.Active(false);
                                        }

                                        if (type == StatusTypeEnum.SEALED)
                                        {
                                            if (skillIn.XSeal.playFx == null || !skillIn.XSeal.playFx.gameObject.activeSelf)
                                                skillIn.XSeal.EnableImmediately();
                                            skillIn.Active(false);
                                        }
                                    }
                                }
                            }
                            // Darkness also gets a roulette-wide overlay, enabled only if not
                            // already active.
                            if (state == StatusTypeEnum.DARKNESS)
                            {
                                if (rou.badStateDarkness.playFx == null || !rou.badStateDarkness.playFx.gameObject.activeSelf)
                                    rou.badStateDarkness.EnableImmediately();
                            }
                            // Roulette-level effect for this state; nothing is shown when the
                            // roulette has no entry for it or its first prefab is missing.
                            var rouleteState = rou.badStates.FirstOrDefault(b => b.stateEnum.Equals(state));
                            if (rouleteState != null)
                            {
                                if (rouleteState.prefabs.Count > 0 && rouleteState.prefabs[0] != null)
                                {
                                    // Shown only for FREEZED or when the character's StatusList
                                    // contains this State, so a state the character does not hold
                                    // gets no roulette effect and no sound.
                                    if (state_strong.masterStateEffect.StatusType == StatusTypeEnum.FREEZED || CharCtr.character.StatusList.Contains(state_strong))
                                    {
                                        // Before darkness is shown, one darkness prefab is
                                        // emptied: index 3 when an enemy applied it to an enemy,
                                        // otherwise index 0, 1 or 2 for LEVEL_1, LEVEL_2 or any
                                        // other level.
                                        if (state == StatusTypeEnum.DARKNESS)
                                        {
                                            GameObject darknessPrefab;
                                            if (CharCtr.isEnemy && CharAtkCtr != null && CharAtkCtr.isEnemy)
                                            {
                                                darknessPrefab = rouleteState.prefabs[3].gameObject; // bad effect of the Characters2 (level_2)
                                            }
                                            else
                                            {
                                                if (state_strong.masterStateEffect.DarknessLevelType == DarknessLevel.LEVEL_1)
                                                {
                                                    darknessPrefab = rouleteState.prefabs[0].gameObject; // bad effect of the Roullete (level_1)
                                                }
                                                else
                                                {
                                                    if (state_strong.masterStateEffect.DarknessLevelType == DarknessLevel.LEVEL_2)
                                                    {
                                                        darknessPrefab = rouleteState.prefabs[1].gameObject; // bad effect of the Roullete (level_2)
                                                    }
                                                    else
                                                    {
                                                        darknessPrefab = rouleteState.prefabs[2].gameObject; // bad effect of the Roullete (level_3)
                                                    }
                                                }
                                            }

                                            // Iterates backwards because DestroyImmediate removes
                                            // each child from the transform at once, which would
                                            // shift the indices of later children.
                                            for (var x = darknessPrefab.transform.childCount - 1; x >= 0; x--)
                                            {
                                                var child = darknessPrefab.transform.GetChild(x).gameObject;
                                                UnityEngine.Object.DestroyImmediate(child);
                                            }
                                        }

                                        // When an enemy applied the state to an enemy,
                                        // non-darkness states enable prefabs[1] and darkness
                                        // enables prefabs[3] plus the prefab for its level;
                                        // otherwise non-darkness enables prefabs[0] and darkness
                                        // only the level prefab. Darkness prefabs already active
                                        // are left alone.
                                        if (CharCtr.isEnemy && CharAtkCtr != null && CharAtkCtr.isEnemy)
                                        {
                                            if (state != StatusTypeEnum.DARKNESS)
                                            {
                                                rouleteState.prefabs[1].EnableImmediately(); // addstate
                                            }
                                            else
                                            {
                                                if (rouleteState.prefabs[3].playFx == null || !rouleteState.prefabs[3].playFx.gameObject.activeSelf)
                                                    rouleteState.prefabs[3].EnableImmediately();

                                                if (state_strong.masterStateEffect.DarknessLevelType == DarknessLevel.LEVEL_1)
                                                {
                                                    if (rouleteState.prefabs[0].playFx == null || !rouleteState.prefabs[0].playFx.gameObject.activeSelf)
                                                        rouleteState.prefabs[0].EnableImmediately();
                                                }

                                                if (state_strong.masterStateEffect.DarknessLevelType == DarknessLevel.LEVEL_2)
                                                {
                                                    if (rouleteState.prefabs[1].playFx == null || !rouleteState.prefabs[1].playFx.gameObject.activeSelf)
                                                        rouleteState.prefabs[1].EnableImmediately();
                                                }

                                                if (state_strong.masterStateEffect.DarknessLevelType == DarknessLevel.LEVEL_3)
                                                {
                                                    if (rouleteState.prefabs[2].playFx == null || !rouleteState.prefabs[2].playFx.gameObject.activeSelf)
                                                        rouleteState.prefabs[2].EnableImmediately();
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (state != StatusTypeEnum.DARKNESS)
                                            {
                                                rouleteState.prefabs[0].EnableImmediately();
                                            }
                                            else
                                            {
                                                if (state_strong.masterStateEffect.DarknessLevelType == DarknessLevel.LEVEL_1)
                                                {
                                                    if (rouleteState.prefabs[0].playFx == null || !rouleteState.prefabs[0].playFx.gameObject.activeSelf)
                                                        rouleteState.prefabs[0].EnableImmediately();
                                                }
                                                if (state_strong.masterStateEffect.DarknessLevelType == DarknessLevel.LEVEL_2)
                                                {
                                                    if (rouleteState.prefabs[1].playFx == null || !rouleteState.prefabs[1].playFx.gameObject.activeSelf)
                                                        rouleteState.prefabs[1].EnableImmediately();
                                                }
                                                if (state_strong.masterStateEffect.DarknessLevelType == DarknessLevel.LEVEL_3)
                                                {
                                                    if (rouleteState.prefabs[2].playFx == null || !rouleteState.prefabs[2].playFx.gameObject.activeSelf)
                                                        rouleteState.prefabs[2].EnableImmediately();
                                                }
                                            }
                                        }

                                        // The sound plays only when the roulette effect was shown.
                                        PlaySound(state);
                                    }
                                }
                            }
                            // The status display is refreshed whether or not a roulette effect was
                            // shown.
                            CharCtr.UpdateStatus();
                        }
                        else
                        {
                            // The five types in this branch skip roulette effects: they play their
                            // sound, refresh status and show through ShowBadStatusType2 with no
                            // delay.
                            rou.SetupAwake();
                            PlaySound(state);
                            CharCtr.UpdateStatus();
                            CharCtr.ShowBadStatusType2(0f, true, state);
                        }

                        // StatusCheck is false when this type's tutorial prompt was already
                        // triggered.
                        var StatusCheck = true;
                        for (var j = 0; j < listTutorial.Count; j++)
                        {
                            if (state == listTutorial[j])
                            {
                                StatusCheck = false;
                            }
                        }

                        // Tutorial prompts are considered only when an enemy's active skill added
                        // the state to an ally in a NORMAL battle.
                        if (CharAtkCtr != null && fromActiveSkill && CharAtkCtr.isEnemy && !CharCtr.isEnemy && Ref.Battle().model
                                .BattleInfo == BattleType.NORMAL && StatusCheck)
                        {
                            // If the tutorial wants this state, scene events are disabled at once
                            // and the state recorded, so later states of this type skip the
                            // prompt.
                            var isShowBadStatus = StageTutorial.Instance.IsShowStatus(state);
                            if (isShowBadStatus)
                            {
                                SceneManager.Instance.MyPageRealScene.EventControl.enabled = false;
                                listTutorial.Add(state);
                            }

                            // Queued 0.5 seconds out from inside this callback: re-enables scene
                            // events and opens the prompt when one was wanted; the SHOW_BAD_STATUS
                            // notification is sent either way.
                            RunUtils.AddTo(
                                Run.After(0.5f,
                                    delegate()
                                    {
                                        if (isShowBadStatus)
                                        {
                                            SceneManager.Instance.MyPageRealScene.EventControl.enabled = true;
                                            StageTutorial.Instance.ShowBadStatus(state);
                                        }
                                        EventNotifier<TutorialEvent>.Inst.Notify("SHOW_BAD_STATUS", state);
                                    }
                                )
                            );
                        }
                    })
                );
                // Each state occupies one badStateTime slot in the returned total.
                totaltime += battleUi.param.badStateTime;
            }

            // Runs after the last state slot: puts the roulette back under its own team's
            // rouleteRoot, undoing any reparent above, and refreshes its bad state display.
            RunUtils.AddTo(
                Run.After(delay+totaltime, delegate ()
                {
                    var needParent = TeamExt.TeamOf(battleUi.battle.teams, rou.character.team).rouleteRoot;
                    rou.transform.SetParent(needParent, false);
                    rou.UpdateBadState(true);
                })
            );

            return totaltime;
        }

        /// <summary>
        /// Removes the freeze marker from the skill slot named by UnFrezzeSkill on the acting
        /// character's roulette, done immediately rather than through Run.After, and returns
        /// param.badStateTime for the caller to wait.
        /// </summary>
        public float UnFreezenEffects(EffectResult effect, float delay = 0)
        {
            var CharCtr = battleUi.battle.teams.CharacterByCode(effect.curCharacter.code);


            var rou = CharCtr.roulette;

            rou.SetupAwake();

            if (effect.UnFrezzeSkill != null)
            {
                // The slot instance is found by the skill's startPoint, while markers inside it
                // are indexed by numPoint.
                var ins = rou.SkillOfPoint(effect.UnFrezzeSkill.startPoint);

                var rouleteStates = ins.badStates.Where(b => b.stateEnum.Equals(StatusTypeEnum.FREEZED));
                if (rouleteStates != null)
                {
                    // The unfreeze sound plays whenever the slot is found, even if it has no
                    // FREEZED entry.
                    soundUnFreeze.Play();
                    foreach (var rouleteState in rouleteStates)
                    {
                        if (rouleteState != null)
                        {
                            // Each FREEZED entry has its freeze prefab at numPoint destroyed and
                            // its removal prefab at the same index enabled.
                            rouleteState.prefabs[effect.UnFrezzeSkill.numPoint].DestroyObjIns();
                            rouleteState.prefabRemoves[effect.UnFrezzeSkill.numPoint].EnableImmediately();
                        }
                    }
                }
            }

            // The roulette and status refresh run even without an UnFrezzeSkill.
            rou.UpdateBadState(true);
            CharCtr.UpdateStatus();

            return battleUi.param.badStateTime;
        }

        /// <summary>
        /// Plays the first entry matching statusType; the search stops there even if that entry has
        /// no sound, so later duplicates are never used. A null array or an unmatched type plays
        /// nothing.
        /// </summary>
        public void PlaySound(StatusTypeEnum statusType)
        {
            if (statusSounds != null)
            {
                for (int i = 0; i < statusSounds.Length; i++)
                {
                    var s = statusSounds[i];
                    if (s.statusType == statusType)
                    {
                        if (s.sound != null)
                        {
                            s.sound.Play();
                        }

                        break;
                    }
                }
            }
        }
    }
}
