/*
 * Binds one battle participant's Character data to whichever view sits on the same GameObject: a
 * GameMonster for enemies or a MonsterPanelItem for the player's side. Start picks the view by
 * isEnemy and caches the battle controller. Nearly every public call is routed to that view and,
 * when it takes a delay, handed to Run.After. HP is kept here as CurrentHP/MaxHP, copied from the
 * Character by UpdateCharacterHP or adjusted by ChangeHP, and then pushed to the view's hpControl
 * through UpdateHP. SetRoulette must run before UpdateUI, TurnOn or the effect methods touch the
 * roulette.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine;
using Spine.Unity;

namespace Battle
{
    /// <summary>
    /// A model and a view of the character
    /// </summary>
    public class CharacterControl : MonoBehaviour
    {
        /// <summary>
        /// Current data source; ResetModel nulls it, and a null character makes HP read as 0/0 and
        /// hides the roulette in UpdateUICo.
        /// </summary>
        public Character character;
        /// <summary>
        /// Assigned through SetRoulette, which also hooks its onActive callback.
        /// </summary>
        [HideInInspector] public Roulette roulette;
        /// <summary>
        /// Chooses which view Start looks up and which branch every routing method takes.
        /// </summary>
        public bool isEnemy = false;
        public Sprite sprAvatar;
        public Image imgAvatar;
        /// <summary>
        /// Player-side view, looked up in Start when isEnemy is false.
        /// </summary>
        [HideInInspector] public MonsterPanelItem monsterPanelItem;
        /// <summary>
        /// Enemy-side view, looked up in Start when isEnemy is true.
        /// </summary>
        [HideInInspector] public GameMonster gameMonster;
        /// <summary>
        /// Cached in Start; methods that play sounds through battleUI dereference it, so they need
        /// Start to have run first.
        /// </summary>
        private BattleControl battleControl;

        #region Event Define
        /// <summary>
        /// Fired from UpdateHP's deferred callback after the HP bar has been updated.
        /// </summary>
        public Action<CharacterControl> onChangeHp;
        public Action onEffectClockItem;
        #endregion Event Define
        /// <summary>
        /// False from the start of SetupUIGame until the avatar sprite callback assigns the image.
        /// </summary>
        public bool IsDoneLoadAvatar;
        /// <summary>
        /// Kept in the 0..MaxHP range by ChangeHP; UpdateCharacterHP overwrites it from
        /// character.hp.
        /// </summary>
        public long CurrentHP { get; set; }
        public long MaxHP { get; private set; }
        public bool IsDied { get; set; }
        /// <summary>
        /// Asks GuildService whether Player.Id is in the local guild; false when no Player is set.
        /// </summary>
        public bool IsMyGuild
        {
            get
            {
                if (Player != null)
                {
                    return SF.Get<GuildService>().CheckIsInMyGuild(Player.Id);
                }

                return false;
            }
        }

        public Player Player { get; set; }
        /// <summary>
        /// Set by OnActiveRoulette on every listed control, so exactly one of them reads true after
        /// a roulette activates.
        /// </summary>
        public bool IsTurnOn { get;set; }
        private void Awake()
        {
            // A control counts as dead until SetCharacter gives it a character with hp of at least
            // 1.
            IsDied = true;
        }

        private void Start()
        {
            if (isEnemy) {
                // Only one of the two views is looked up, so the other stays null and the null
                // checks below decide the routing.
                gameMonster = GetComponent<GameMonster>();
            } else {
                monsterPanelItem = GetComponent<MonsterPanelItem>();
            }
            battleControl = Ref.Battle();
        }

        /// <summary>
        /// Bật/tắt control
        /// </summary>
        /// <param name="isTurnOn"></param>
        /// <param name="iFever"></param>
        public void TurnOn(bool isTurnOn, bool iFever = false)
        {
            //update ngộ nhận
            if (monsterPanelItem != null)
            {
                // Only the player-side panel tracks its own on/off state; the enemy side just
                // moves.
                monsterPanelItem.TurnOn(isTurnOn);
            }
            MoveUpDown(isTurnOn);
            
            // Turning off clears the roulette unless this is a fever turn, then refreshes HP
            // straight from the character with no delay.
            if (!isTurnOn && roulette != null)
            {
                if (!iFever)
                {
                    roulette.ResetRoulette();
                }
                
                UpdateCharacterHP(0);
            }
        }

        /// <summary>
        /// di chuyển lên xuống
        /// </summary>
        /// <param name="isUp"></param>
        public void MoveUpDown(bool isUp)
        {
            // Enemies move their monster; otherwise the panel moves, if one exists.
            if (isEnemy && gameMonster != null)
            {
                gameMonster.MoveUpDown(isUp);
            }
            else if (monsterPanelItem != null)
            {
                monsterPanelItem.MoveUpDown(isUp);
            }
        }

        public void UpdateTurnNum()
        {
            // CurrentTurnNum is cast to int before it reaches the turn display.
            if (character != null) SetTurn((int)character.CurrentTurnNum);
        }

        /// <summary>
        /// hiện hiệu ứng invisible
        /// </summary>
        /// <param name="delayShow"></param>
        public void UpdateInvisibleStatus(float delayShow = 0)
        {
            // The HP is captured now, so the deferred check uses the value at call time, not
            // whatever CurrentHP is when the delay ends.
            long hp = CurrentHP;
            Run.After(delayShow, () =>
            {
                //hiện hiệu ứng invisible
                StarEffect(character != null && hp > 0 && character.IsInvicible);
            }).AddTo();
        }

        /// <summary>
        /// Gán turn num
        /// </summary>
        /// <param name="num"></param>
        public void SetTurn(int num)
        {
            // Both views are updated when both exist; the panel also reports the new number while
            // it is turned on.
            if (gameMonster != null)
            {
                SetTurn(gameMonster.turn, gameMonster.turnOK, num);
            }
            if (monsterPanelItem != null)
            {
                SetTurn(monsterPanelItem.turn, monsterPanelItem.turnOK, num);
                if(monsterPanelItem.IsTurnOn)
                {
                    monsterPanelItem.onUpdateTurnNumber?.Invoke(num);
                }
            }
        }

        /// <summary>
        /// Three display states: a negative MaxTurnNum hides both the number and the ready marker;
        /// a positive turn shows the number, e.g. 3 gives "3"; zero or below shows only the ready
        /// marker.
        /// </summary>
        private void SetTurn(CylefenNumText text, GameObject turnOK, int turn)
        {
            if (character != null && character.MaxTurnNum < 0)
            {
                turnOK.SetActive(false);
                text.Text = "";
            }
            else if (turn > 0)
            {
                text.Text = turn.ToString();
                turnOK.SetActive(false);
            }
            else
            {
                text.Text = "";
                turnOK.SetActive(true);
            }
        }

        /// <summary>
        /// Reset dữ liệu đang xài
        /// </summary>
        public void ResetModel()
        {
            // With the character cleared, UpdateCharacterHP sets both HP values to 0 and pushes
            // that to the view.
            character = null;
            UpdateCharacterHP();
        }

        public void SetCharacter(Character character)
        {
            this.character = character;
            // hp below 1 marks the control dead, e.g. hp 0.4 becomes 0 after the long cast and
            // counts as dead; a null character leaves IsDied false.
            IsDied = (character != null && ((long)character.hp < 1));
            if (gameMonster != null)
            {
                // Resets the monster view with the new character's boss flag.
                gameMonster.Reset(character.IsBoss);
            }
        }

        /// <summary>
        /// Call khi cần update UI sau khi gán character mới
        /// </summary>
        public void UpdateUI()
        {
            // Runs as a coroutine so the setup steps can be spread over frames.
            StartCoroutine(UpdateUICo());
        }

        private IEnumerator UpdateUICo()
        {
            if (character != null)
            {
                // The roulette is set up first, and SetupUIGame waits one frame after it.
                roulette.SetupCharacter(this);

                yield return null;
                SetupUIGame();
            }
            else
            {
                // With no character, the roulette is hidden and the panel's parent object is
                // deactivated.
                roulette.Show(false);
                if (monsterPanelItem != null)
                {
                    monsterPanelItem.transform.parent.gameObject.SetActive(false);
                }
            }
            // A further frame passes before the roulette avatar is refreshed, in both branches.
            yield return null;
            UpdateRouletteAvatar();
        }

        public void UpdateRouletteAvatar()
        {
            if (character != null)
            {
                // Skipped when no character is bound, since the roulette builds the avatar from
                // this control.
                roulette.UpdateAvatar(this);
            }
        }

        /// <summary>
        /// Disable control
        /// </summary>
        public void Disable()
        {
            if (monsterPanelItem != null)
            {
                // Only the player-side panel is deactivated; an enemy control is left as it is.
                monsterPanelItem.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Setup UI của game
        /// </summary>
        public void SetupUIGame()
        {
            // Reset here so callers can poll for the asynchronous sprite load below to finish.
            IsDoneLoadAvatar = false;
            if (monsterPanelItem != null)
            {
                monsterPanelItem.SetUp(character);

                // The team-menu icon is loaded by resource key, and the callback places the sprite
                // at a fixed local offset of 12 units up.
                CharacterImageManager.Instance.LoadResourceToSprite(character.masterMonster.TeamMenuIcon, MonsterImageEnum.TEAM_MENU, (spr) =>
                {
                    if (gameObject != null)
                    {
                        imgAvatar.sprite = spr;
                        imgAvatar.rectTransform.localPosition = new Vector3(0, 12, 0);
                        IsDoneLoadAvatar = true;
                    }
                });
            }

            if (gameMonster != null)
            {
                // The attribute is applied before the skeleton load, so the monster shows it while
                // the asset arrives.
                gameMonster.UpdateAttribute(character.attribute);
                try
                {
                    // The skeleton is requested by the character's asset bundle id, and the
                    // callback hands it, with the battle controller and the monster's title and
                    // user data, to GameMonster.Setup; a null asset is logged and still passed on.
                    AssetBundleManager.Instance.LoadSkeleton(character.AssetBundleId, (dataAsset) =>
                    {
                        if(dataAsset == null) Debug.LogError("SetupUIGame dataAsset = null " + character.AssetBundleId);
                        gameMonster.Setup(dataAsset, Ref.Battle(), character.AssetBundleId, character.masterMonster.Title,character.userMonster);
                    }, true, this, true);
                }
                catch (Exception ex)
                {
                    // Exceptions thrown while LoadSkeleton is being called are reported through
                    // Run.ShowMsgError instead of propagating.
                    Run.ShowMsgError(nameof(Battle), ex);
                }
            }

        }

        /// <summary>
        /// Hồi sinh
        /// </summary>
        public void Revive(float delay = 0)
        {
            // The dead flag clears at once, while the HP-up effect and the roulette reset wait for
            // the delay.
            IsDied = false;
            if (isEnemy)
            {
                // Only the enemy monster has its own revive step before the delayed effect.
                gameMonster.Revive();
                Run.After(delay, () =>
                {
                    gameMonster.HpUpEffect("", true);
                    roulette.ResetRoulette();
                });
            }
            else
            {
                Run.After(delay, () =>
                {
                    monsterPanelItem.HpUpEffect("", true);
                    roulette.ResetRoulette();
                });
            }
        }

        /// <summary>
        /// Xuất hiện
        /// </summary>
        public void Appear(float delayTime = 0f, bool isEffect = true, bool playSound = true)
        {
            if (isEnemy)
            {
                // Only enemies play an appear animation; both sides refresh HP 1.5 seconds after
                // delayTime, e.g. a delay of 0.5 shows HP at 2.0.
                gameMonster.Appear(delayTime, isEffect, playSound);
            }
            UpdateCharacterHP(delayTime + 1.5f);
        }

        /// <summary>
        /// Sắp chết
        /// </summary>
        public void Die(float delayShow = 0)
        {
            // The flag is set immediately, but the enemy death animation starts only after
            // delayShow.
            IsDied = true;
            if(isEnemy)
            {
                Run.After(delayShow, gameMonster.Die).AddTo();
            }
        }

        /// <summary>
        /// Chết hẳn, kiểm tra nếu trường hợp không bị chết ở state die
        /// </summary>
        public void AfterDie()
        {
            // Marks death again and lets the enemy monster finish its death state, for cases where
            // Die did not complete it.
            IsDied = true;
            if (isEnemy)
            {
                gameMonster.AfterDie();
            }
        }

        /// <summary>
        /// Hiện hiệu ứng hồi máu
        /// </summary>
        /// <param name="value"></param>
        /// <param name="showEffect"></param>
        public void HpUpEffect(RecoveryTypeEnum recoveryType, long value, bool showEffect, float delayTime = 1f, bool isItem = false)
        {
            Run.After(delayTime, () =>
            {
                // Conversion happens inside the delayed callback, so a percentage uses MaxHP as it
                // stands when the effect plays.
                long _value = ConvertHp(value, recoveryType);
                string hp = _value.ToString();
                if (isEnemy)
                {
                    gameMonster.HpUpEffect(hp, showEffect);
                }
                else
                {
                    if (isItem)
                    {
                        // Item recoveries on the player side pass the item-specific show speed to
                        // the panel.
                        monsterPanelItem.HpUpEffect(hp, showEffect, GameDefine.INCREASE_SPEED_SHOW_MONSTER_ITEM);
                    }
                    else
                    {
                        monsterPanelItem.HpUpEffect(hp, showEffect);
                    }
                }

                // The recovery sound plays only with the visual effect.
                if (showEffect)
                {
                    battleControl.battleUI.soundRecoveryHp.Play();
                }
            }).AddTo();
        }

        /// <summary>
        /// Chuyển đổi hp thật từ value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public long ConvertHp(long value, RecoveryTypeEnum type)
        {
            long _value = value;
            // PERCENT values are read as percentages of MaxHP, e.g. 25 with MaxHP 4000 gives 0.25
            // * 4000 = 1000; any other type returns value unchanged.
            if (type == RecoveryTypeEnum.PERCENT)
            {
                float percent = value / 100f;
                // The float result is truncated toward zero by the cast to long.
                _value = (long)(percent * MaxHP);
            }
            return _value;
        }

        /// <summary>
        /// Trả về vị trí spine hoặc vị trí gốc control
        /// </summary>
        /// <returns></returns>
        public Transform GetAttackEffectTransform()
        {
            if (isEnemy)
            {
                // Enemies supply a point from their monster; player controls use their own
                // transform.
                return gameMonster.GetAttackEffectTransform();
            }

            return transform;
        }

        /// <summary>
        /// Hiện hiệu ứng mất máu
        /// </summary>
        /// <param name="damage"></param>
        /// <param name="resistanceAttribute"></param>
        /// <param name="isCritical"></param>
        public void DamageEffect(long damage, float resistanceAttribute, bool isCritical, bool isFever, float delayTime = 0)
        {
            Run.After(delayTime, () =>
            {
                // Resistance picks the number size: below 1 gives Small, e.g. 0.5, above 1 gives
                // Big, e.g. 1.5, and exactly 1 stays Normal.
                DamageScale scale = DamageScale.Normal;
                if (resistanceAttribute < 1) scale = DamageScale.Small;
                else if (resistanceAttribute > 1) scale = DamageScale.Big;

                if (isEnemy)
                {
                    // The enemy plays its hit reaction before showing the damage number, and fever
                    // is passed on only to the enemy view.
                    gameMonster.BeAttack();
                    gameMonster.DamageEffect(damage, scale, isCritical, isFever);
                }
                else
                {
                    monsterPanelItem.DamageEffect(damage, scale, isCritical);

                    // Player-side hits that are not critical shake the UI camera.
                    if (!isCritical)
                    {
                        Utils.ShakeObject(BaseRealScene.Instance.CameraUI.transform, 10, delayTime: 0.3f);
                    }
                }

                // The normal damage sound plays for every hit on both sides, critical or not.
                battleControl.battleUI.soundDamageNormal.Play();
            }).AddTo();
        }

        /// <summary>
        /// tăng, giảm thuộc tính
        /// </summary>
        public void BuffOrDebuff(BuffType buffType, int value)
        {
            // A positive value shows a buff and a negative one a debuff; zero shows neither, but
            // the status icons still refresh.
            if(value > 0)
            {
                BuffEffect(buffType);
            }
            else if(value < 0)
            {
                DebuffEffect(buffType);
            }
            UpdateStatus();
        }
        

        public void RemoveBadStatusTextEffect()
        {
            if (isEnemy)
            {
                // The enemy enables its text effect object directly, while the panel runs its own
                // method.
                gameMonster.removeBadStatusTextEffect.Enabled();
            }
            else
            {
                monsterPanelItem.RemoveBadStatusTextEffect();
            }
        }

        /// <summary>
        /// Hiện hiệu ứng buff
        /// </summary>
        /// <param name="buffType"></param>
        private void BuffEffect(BuffType buffType)
        {
            if (isEnemy)
            {
                // The view plays the buff and then redraws its status icons from the current
                // character.
                gameMonster.Buff(buffType);
                gameMonster.UpdateIconStatus(character);
            }
            else
            {
                monsterPanelItem.Buff(buffType);
                monsterPanelItem.UpdateIconStatus(character);
            }
            // The buff sound plays on both sides.
            battleControl.battleUI.soundBuff.Play();
        }

        /// <summary>
        /// Hiện hiệu ứng debuff
        /// </summary>
        /// <param name="buffType"></param>
        private void DebuffEffect(BuffType buffType)
        {
            if (isEnemy)
            {
                gameMonster.DeBuff(buffType);
                gameMonster.UpdateIconStatus(character);
            }
            else
            {
                monsterPanelItem.DeBuff(buffType);
                monsterPanelItem.UpdateIconStatus(character);
            }
            // The debuff sound plays on both sides.
            battleControl.battleUI.soundDebuff.Play();
        }

        /// <summary>
        /// Update lúc đầu game
        /// </summary>
        public void UpdateCharacterHP(float delayShow = 0, bool forceUpdate = false)
        {
            // No character means HP is shown as 0 of 0.
            if (character == null)
            {
                CurrentHP = MaxHP = 0;
            }
            else
            {
                CurrentHP = (long)character.hp;
                MaxHP = (long)character.maxHp;
            }
            // Passes forceUpdate through to the HP bar.
            UpdateHP(delayShow, forceUpdate);
        }

        /// <summary>
        /// Hiện trạng thái trên đầu
        /// </summary>
        public void UpdateStatus()
        {
            // The enemy path always redraws; the player path skips the redraw when no character is
            // bound.
            if (isEnemy)
            {
                gameMonster.UpdateIconStatus(character);
            }
            else
            {
                if (character != null)
                {
                    monsterPanelItem.UpdateIconStatus(character);
                }
            }
        }

        public void ChangeHP(long hpChanged, float delayShow = 0, bool isFever = false)
        {
            // Fever changes are shown without delay.
            if (isFever) delayShow = 0;
            
            // The result is clamped to 0..MaxHP, e.g. CurrentHP 300 with hpChanged -500 gives
            // -200, stored as 0.
            long newHp = CurrentHP + hpChanged;
            if (newHp < 0) newHp = 0;
            else if (newHp > MaxHP) newHp = MaxHP;
            
            CurrentHP = newHp;
            
            UpdateHP(delayShow);
        }

        private void UpdateHP(float delayShow = 0, bool forceUpdate = false)
        {
            // Values are captured now, so a later ChangeHP before the delay ends does not change
            // what this call displays.
            long curHP = CurrentHP;
            long maxHP = MaxHP;
        
            Run.After(delayShow, () =>
            {
                if (isEnemy)
                {
                    gameMonster.hpControl.UpdateHp(curHP, maxHP, forceUpdate);
                }
                else
                {
                    monsterPanelItem.hpControl.UpdateHp(curHP, maxHP, forceUpdate);
                    // The player panel also switches its dead or alive look from the captured HP.
                    monsterPanelItem.DeadOrAlive(curHP);
                }
                
                onChangeHp.Exec(this);
            }).AddTo();

            // The invincibility effect and the low-HP warning use the same delay as the bar.
            UpdateInvisibleStatus(delayShow);

            // battleControl can still be null when this runs before Start, for example from
            // ResetModel.
            if (battleControl != null)
            {
                battleControl.battleUI.CheckHpWarning(delayShow);
            }
        }

        /// <summary>
        /// Show "..." think
        /// </summary>
        /// <param name="iShow"></param>
        public void ShowThink(bool iShow)
        {
            if (monsterPanelItem != null)
            {
                // SetActiveIfNot is given the requested state; enemy controls have no panel and do
                // nothing.
                monsterPanelItem.lbThink.SetActiveIfNot(iShow);
            }
        }

        /// <summary>
        /// Show sync icon
        /// </summary>
        public void ShowSyncIcon(bool iShow)
        {
            if (monsterPanelItem != null)
            {
                // Same pattern as ShowThink, applied to the panel's sync icon.
                monsterPanelItem.syncIcon.SetActiveIfNot(iShow);
            }
        }

        /// <summary>
        /// Update waring ở cả 2 đội, dùng tooltip hâm
        /// </summary>
        public void UpdateWarning()
        {
            // Shown only when a character is bound, the player is not force-interrupted and has at
            // least one warning.
            bool isShow = character != null && !Player.IsForceInterrupt && (Player.nWarning > 0);
            if (monsterPanelItem != null && monsterPanelItem.lbWarning != null)
            {
                monsterPanelItem.lbWarning.SetActiveIfNot(isShow);
            }
        }

        /// <summary>
        /// Diệu ứng nhấp nháy khi vô địch
        /// </summary>
        /// <param name="show"></param>
        public void StarEffect(bool show)
        {
            if (isEnemy)
            {
                // Routed to whichever view this control uses.
                gameMonster.StarEffect(show);
            }
            else
            {
                monsterPanelItem.StarEffect(show);
            }
        }

        /// <summary>
        /// Hiệu ứng loai bỏ trạng thái xấu
        /// </summary>
        [ContextMenu("Remove bad status")]
        public void RemoveBadStatusEffect()
        {
            // The sound plays before the visual effect is chosen.
            battleControl.battleUI.soundRemoveBadStatus.Play();

            //hiệu ứng
            GameObject effect = null;
            if (isEnemy)
            {
                effect = gameMonster.removeBadStatusEffect;
            }
            else
            {
                effect = monsterPanelItem.removeBadStatusEffect;
                monsterPanelItem.EffectRemoveBadStatus();
            }

            // The chosen effect object is passed to Utils.ActiveEffect with the value 2.
            Utils.ActiveEffect(effect, 2);

            UpdateStatus();

            //remove hiệu ứng
            foreach (var item in roulette.skillsIns)
            {
                // For each skill in the roulette, a playing freeze effect at the skill's numPoint
                // slot is destroyed and the removal effect at the same slot is enabled.
                foreach (var efk in item.badStates)
                {
                    if (efk.stateEnum == StatusTypeEnum.FREEZED && efk.prefabs[item.skill.numPoint].IsPlaying)
                    {
                        efk.prefabs[item.skill.numPoint].DestroyObjIns();
                        efk.prefabRemoves[item.skill.numPoint].EnableImmediately();
                    }
                }
            }
            // The roulette then redraws its bad-state display.
            roulette.UpdateBadState(true);
        }

        [ContextMenu("Recovery")]
        void Recovery()
        {
            // Debug helper: gives the character 1000000 HP, pushes it to the view, then clears the
            // character's statuses and every active skill's statuses.
            int result = 1000000;
            character.maxHp = result;
            character.hp = result;
            UpdateCharacterHP();
            character.StatusList.Clear();
            character.activeSkills.ForEach(s => s.skillStatus.Clear());
            UpdateStatus();
        }

        [ContextMenu("Hp = 1")]
        void HpOne()
        {
            // Debug helper: leaves the character at 1 HP and refreshes the display.
            character.hp = 1;
            UpdateCharacterHP();
        }

        [ContextMenu("Low hp (30%)")]
        void LowHp()
        {
            // Sets hp to 30% of maxHp, truncated, e.g. maxHp 2000 gives 600.
            character.hp = (long)(0.3f * (long) character.maxHp);
            UpdateCharacterHP();
        }

        [ContextMenu("Max Hp")]
        void MaxHp()
        {
            // Same HP change as Recovery but leaves statuses untouched.
            int result = 1000000;
            character.maxHp = result;
            character.hp = result;
            UpdateCharacterHP();
        }

        [ContextMenu("Die")]
        void DieHp()
        {
            // Only HP is zeroed; IsDied and the death animation are not touched.
            character.hp = 0;
            UpdateCharacterHP();
        }

        public void SetRoulette(Roulette roulette)
        {
            this.roulette = roulette;
            // Assignment replaces any handler the roulette had before, so it calls back only the
            // last control bound to it.
            roulette.onActive = OnActiveRoulette;
        }

        void OnActiveRoulette()
        {
            // Each control in the list gets IsTurnOn set: true for this control, false for the
            // others.
            foreach (CharacterControl character in battleControl.teams.Characters(TeamEnum.None, true, false))
            {
                if (character == this)
                {
                    character.IsTurnOn = true;
                }
                else
                {
                    character.IsTurnOn = false;
                }
            }
        }

        public void EffectClockItem()
        {
            // The turn number is refreshed on both sides; the callback fires only while the player
            // panel is turned on.
            this.UpdateTurnNum();

            // set call effect for icon in battle
            if (monsterPanelItem != null && monsterPanelItem.IsTurnOn)
            {
                onEffectClockItem?.Invoke();
            }
        }

        [ContextMenu("Show Miss")]
        void TestShowMiss()
        {
            ShowMissText();
        }

        /// <summary>
        /// Show text miss
        /// </summary>
        public float ShowMissText(float delayTime = 0, bool isResistText = false)
        {
            // The miss sound is deferred by the same delay as the text.
            Run.After(delayTime, () =>
            {
                if (battleControl != null)
                {
                    battleControl.battleUI.soundMissBadStatus.Play();
                }
            }).AddTo();

            // Returns whatever the view reports; only the player panel receives isResistText.
            return isEnemy ? gameMonster.ShowMissText(delayTime) : monsterPanelItem.ShowMissText(delayTime, isResistText);
        }

        public float ShowBadStatusType2(float delayTime = 0, bool isResistText = false, StatusTypeEnum badState = StatusTypeEnum.NONE)
        {
            // Both views receive the delay and the state; the result is the view's return value.
            return isEnemy ? gameMonster.ShowBadStatusType2(delayTime, badState) : monsterPanelItem.ShowBadStatusType2(delayTime, badState);
        }

        public void ShowBadStateEffect(StatusTypeEnum badState)
        {
            // Only the player panel shows this effect.
            if (!isEnemy)
            {
                monsterPanelItem.ShowEffectBadStatus(badState);
            }
        }


        [ContextMenu("TestDie")]
        public void TestDie()
        {
            // Debug helper: marks the control dead, zeroes HP and starts the battle UI's death
            // sequence for it.
            IsDied = true;
            character.hp = 0;
            UpdateCharacterHP();

            StartCoroutine(Ref.Battle().battleUI.ShowCharDie(this));

        }

        /// <summary>
        /// Set by EffectPassiveSkillA so its effect plays once until something resets the flag.
        /// </summary>
        public bool IsShowedEffectA { get; set; }

        /// <summary>
        /// Hiệu ứng A (Absolute Devotion)
        /// </summary>
        /// <param name="delay"></param>
        public void EffectPassiveSkillA(float delay = 0)
        {
            if (isEnemy)
            {
                // pass
            }
            else
            {
                // Enemies skip this; on the player side the effect is created after delay and
                // destroyed duration * 2 = 3 seconds later.
                if (!IsShowedEffectA)
                {
                    IsShowedEffectA = true;
                    RunUtil.RunAfter(this, delay, () =>
                    {
                        float duration = 1.5f;
                        var skillEffect = monsterPanelItem.passiveSkillA.Create();
                        RunUtil.RunAfter(this, duration * 2, () =>
                        {
                            UnityEngine.GameObject.Destroy(skillEffect);
                        });
                    });
                }
            }
        }

        /// <summary>
        /// Hiệu ứng B (Relief Attack)
        /// </summary>
        /// <param name="enable"></param>
        /// <param name="playSound"></param>
        public void EffectPassiveSkillB(bool enable, bool playSound = true)
        {
            if(isEnemy)
            {
                // pass
            }
            else
            {
                var effectObj = monsterPanelItem.passiveSkillB;
                // The effect object follows enable directly; the sound starts only when enabling
                // with playSound and when it is not already playing.
                effectObj.SetActive(enable);
                if(enable && playSound)
                {
                    var soundObj = Ref.Battle().battleUI.reliefAttack;
                    if (!soundObj.IsPlaying()) soundObj.Play();
                }
            }
        }

        [ContextMenu("Test1")]
        private void Test1()
        {
            // Debug helper that runs the Absolute Devotion effect once.
            EffectPassiveSkillA();
        }

        [ContextMenu("Test2")]
        private void Test2()
        {
            // Debug helper: turns the Relief Attack effect on, then off 5 seconds later.
            EffectPassiveSkillB(true);
            RunUtil.RunAfter(this, 5, () =>
            {
                EffectPassiveSkillB(false);
            });
        }
    }
}
