/*
 * Binds a battle team's model characters to the scene's CharacterControl slots. SetupModel resets
 * every slot. On the local player's team, it fills slots in list order and removes the slots left
 * empty; on the other team, each character goes to slot Priority() - 1. Each slot's UI refresh is
 * deferred by its loop index plus one frame, and characters then get their Player by player id.
 * The other methods refresh the coop gauge and show the hit or miss effect for a turn.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Battle
{
    [Serializable]
    public class TeamControl
    {
        public string name;
        public Team team;
        public List<CharacterControl> characters;

        public Roulette prefabRoulette;
        public Transform rouleteRoot;

        public CoopPowerCircle coopPower;

        public AttachPrefab goBang;
        public AttachPrefab goMiss;

        public Critical critical;

        public void SetupModel(Battle _model, Team _team, BattleControl _battleCtr)
        {
            team = _team;

            List<Character> _chars = _model.Characters(team.team, true);

            foreach (CharacterControl cc in characters)
            {
                cc.ResetModel();
            }

            if (team.team == _battleCtr.Mine.team)
            {
                for (int i = 0; i < characters.Count; i++)
                {
                    // Slots beyond the model list get null and are removed below. Example: 3 slots
                    // and 2 characters, so the third slot is dropped.
                    Character _char = i < _chars.Count ? _chars[i] : null;
                    CharacterControl cc = characters[i];
                    cc.SetCharacter(_char);
                    cc.UpdateStatus();
                    Utils.AfterFrame(i + 1, () => cc.UpdateUI());
                }

                characters.RemoveAll((CharacterControl c) => { return c.character == null; });
            }
            else
            {
                for (int i = 0; i < _chars.Count; i++)
                {
                    Character _char = _chars[i];
                    // Priority 1 maps to slot 0, so priorities must fall within 1 to
                    // characters.Count.
                    CharacterControl cc = characters[_char.Priority() - 1];
                    cc.SetCharacter(_char);
                    cc.UpdateStatus();
                    Utils.AfterFrame(i + 1, () => cc.UpdateUI());
                    if (_battleCtr.IsMode(true, true, false))
                    {
                        // In this mode, each opponent roulette's speed and preSpeed are set to
                        // 0.2.
                        cc.roulette.preSpeed = cc.roulette.speed = 0.2f;
                    }
                }
            }

            foreach (CharacterControl chara in this.Characters(TeamEnum.None))
            {
                Logger.LogWarningFormat(null, "Setup Player -- {0}", chara.name);
                if (chara.character != null)
                {
                    chara.Player = _battleCtr.Player(chara.character.playerId);
                    Logger.LogWarningFormat(null, " PlayerID -- {0}", chara.character.playerId);
                }
            }
        }

        public void UpdateCoopPowerUi()
        {
            coopPower.OnUpdate(team.coopFilled);
        }

        public void ActiveCoop(Turn turn)
        {
            coopPower.goCoopActive.enabled = true;
            coopPower.OnUpdate(team.coopFilled);
        }

        public void AnimationBangMiss(Turn turn)
        {
            // IsMiss picks exactly one effect, and it plays only if assigned.
            if (!turn.useSkill.masterSkill.IsMiss && goBang != null)
                goBang.Enabled();

            if (turn.useSkill.masterSkill.IsMiss && goMiss != null)
                goMiss.Enabled();
        }
    }
}
