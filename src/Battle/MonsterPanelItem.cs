/*
 * Drives one monster's slot in the battle UI: its attribute background, the dead overlay, floating
 * heal and damage numbers, buff and debuff animations, status-effect bursts, held-item icons and a
 * rotating strip of status icons. SetUp stores the Character that CheckItemVisible and NextTurn
 * later read to show or hide the two held-item icons and their effects. UpdateIconStatus rebuilds
 * the list of icons to show and arms a timer, and Update pages that list through four image slots
 * every three seconds. While isTurnOn is set, several effect methods also raise their matching
 * Action so another view can mirror the effect.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;
using UnityEngine.UI;
using System.Linq;
using Foundation.Databinding;
using AppData;
using MiniJSON;
using TMPro;

namespace Battle
{

    /// <summary>
    /// Each public field is an inspector reference. The methods only toggle, move or tween these
    /// objects, and nothing here creates them except the damage pool and the cloned miss popups.
    /// </summary>
    public class MonsterPanelItem : MonoBehaviour
    {
        public CylefenNumText turn;
        public GameObject turnOK;
        public GameObject black;
        public GameObject bgFire;
        public GameObject bgWater;
        public GameObject bgTree;
        public GameObject bgLight;
        public GameObject bgDark;
        /// <summary>
        /// Set by TurnOn. When true, HpUpEffect, Buff, DeBuff, RemoveBadStatusTextEffect and
        /// EffectRemoveBadStatus also invoke their callbacks, in addition to the local effect.
        /// </summary>
        private bool isTurnOn;
        public GameObject shootObject;
        public GameObject imageObject;
        int curTurn = 0;
        public RectTransform goDamageEffect;
        public GameObject hpUpEffect;
        public GameObject hpUpNum;
        public HpControl hpControl;
        public AddChild buffEffect;
        public AddChild deBuffEffect;
        public UnityEngine.UI.Text lbPlayerName;
        public GameObject lbThink;
        public GameObject syncIcon;
        public GameObject lbWarning;
        public Action<BuffType> onBuffEffect;
        public Action<BuffType> onDebuffEffect;
        public GameObject itemObject;
        public Image itemIcon;
        public GameObject itemEffect;
        public GameObject itemObject2;
        public Image itemIcon2;
        public GameObject itemEffect2;
        Run itemEffectRun;
        public Sprite iconPoison;
        public Sprite iconParalys;
        public Sprite iconFreeze;
        public Sprite iconSleep;
        public Sprite iconBurn;
        public Sprite iconDarkness;
        public Sprite iconChaotic;
        public Sprite iconSlip;
        public Sprite iconMero;
        public Sprite iconHaste;
        public Sprite iconSeal;
        public Sprite iconAtkUp;
        public Sprite iconAtkDown;
        public Sprite iconDefUp;
        public Sprite iconDefDown;
        public Sprite iconCritUp;
        public Sprite iconCritDown;
        public Sprite iconSpeedUp;
        public Sprite iconSpeedDown;
        public AttachPrefab effectPoison;
        public AttachPrefab effectBurn;
        public AttachPrefab effectDarkness;
        public AttachPrefab effectFreeze;
        public AttachPrefab effectParalyse;
        public AttachPrefab effectSleep;
        public AttachPrefab effectSlip;
        public AttachPrefab effectMero;
        public AttachPrefab effectHaste;
        public AttachPrefab effectChaotic;
        public AttachPrefab effectSeal;
		public AttachSound soundPoison;
		public AttachSound soundBurn;
		public AttachSound soundDarkness;
		public AttachSound soundFreeze;
		public AttachSound soundParalyse;
		public AttachSound soundSleep;
		public AttachSound soundSlip;
		public AttachSound soundMero;
		public AttachSound soundHaste;
		public AttachSound soundChaotic;
        /// <summary>
        /// Update and DeadOrAlive index slots 0 to 3 directly, so this array needs at least four
        /// entries.
        /// </summary>
        public Image[] listImgStatus;
        /// <summary>
        /// Start index in currentSprite of the page of four icons that Update shows next. It is
        /// always 0 or a multiple of 4.
        /// </summary>
        int indexStatus = 0;
        public MonsterItemSprite[] monsterItemSprites;
        public AttachSound monsterItemSound;
        public GameObject starEffect;
        public bool IsTurnOn { get { return isTurnOn; } }
        public GameObject removeBadStatusEffect;
        private Character character;
        /// <summary>
        /// Which item type's effect is showing in the first slot, with None meaning the effect is
        /// parked off screen. ShowItemEffect sets it, HideItemEffect clears it, and NextTurn reads
        /// it to decide whether to hide.
        /// </summary>
        MonsterItemType itemEffectType;
        MonsterItemType itemEffectType2;
        public Action onEffectRemoveBadStatus;
        public AttachPrefab removeBadStatusTextEffect;
        public Action onRemoveBadStatusTextEffect;
        public Action<int> onUpdateTurnNumber;
        public GameObject effectTurnNum;
        public GameObject missText;
        public Canvas canvasMonsterItem;
        /// <summary>
        /// Filled asynchronously in Start with five pooled DamageEffect instances parented under
        /// goDamageEffect.
        /// </summary>
        MonoListPool<DamageEffect> damagePool = null;
        public Animator animUserContinue;
        /// <summary>
        /// check the time to call update of list status
        /// </summary>
        float timeStatus = 0.1f;
        public ObjectLoader passiveSkillA;
        public GameObject passiveSkillB;
        public GameObject BlockGuildChat;
        public List<AttachPrefab> listEffectBadStatusType2;
        /// <summary>
        /// The icons currently cycling in the status slots, kept in first-seen order. Surviving
        /// icons keep their place when the set changes, and new ones are appended.
        /// </summary>
        List<Sprite> currentSprite = new List<Sprite>();
        /// <summary>
        /// Remembers whether the star effect was visible when a special skill began, so
        /// SpecialSkillOnOff(false) can restore it.
        /// </summary>
        bool starEffectStatus;

        /// <summary>
        /// The item effects are parked at x = -1000 instead of being deactivated. ShowItemEffect
        /// shows them by moving them back to the local origin, and HideItemEffect parks them again.
        /// The second item slot is optional here.
        /// </summary>
        void Awake()
        {
            itemEffect.transform.localPosition = new Vector3(-1000, 0, 0);
            Utils.ActiveObject(itemObject, false);
            if (itemEffect2 != null)
            {
                itemEffect2.transform.localPosition = new Vector3(-1000, 0, 0);
                Utils.ActiveObject(itemObject2, false);
            }
            if (!IsEnableTurnNumEffect())
            {
                Utils.ActiveObject(effectTurnNum, false);
            }
            Utils.ActiveObject(hpControl.gameObject, false);
        }

        /// <summary>
        /// LoadAsync finishes after Start, so the pool exists only from that point on.
        /// </summary>
        void Start()
        {
            // damagePool stays null until the prefab finishes loading; DamageEffect does nothing
            // before then.
            Utils.LoadAsync("Battle/DamageEffect2", delegate (GameObject prefab)
            {
                damagePool = new MonoListPool<DamageEffect>(prefab.GetComponent<DamageEffect>(), goDamageEffect, 5);
            });
        }
        /// <summary>
        /// update list of monster status of monster
        /// </summary>
        /// <param name="_char"></param>
        public void UpdateIconStatus(Character _char)
        {
            List<Sprite> list = new List<Sprite>();
            //danh sách các state sau khi đánh nhau
            foreach (State state in _char.StatusList)
            {
                Sprite icon = null;
                // A state type with no branch here, such as FREEZED or PARALYSED, leaves icon null
                // and adds nothing. Those two come only from the skill scan below.
                if (state.masterStateEffect.StatusType == StatusTypeEnum.BURNED)
                {
                    icon = iconBurn;
                }
                else if (state.masterStateEffect.StatusType == StatusTypeEnum.CHAOTIC)
                {
                    icon = iconChaotic;
                }
                else if (state.masterStateEffect.StatusType == StatusTypeEnum.DARKNESS)
                {
                    icon = iconDarkness;
                }
                else if (state.masterStateEffect.StatusType == StatusTypeEnum.SEALED)
                {
                    icon = iconSeal;
                }
                else if (state.masterStateEffect.StatusType == StatusTypeEnum.HASTE)
                {
                    icon = iconHaste;
                }
                else if (state.masterStateEffect.StatusType == StatusTypeEnum.MERO_MERO)
                {
                    icon = iconMero;
                }
                else if (state.masterStateEffect.StatusType == StatusTypeEnum.POISONED)
                {
                    icon = iconPoison;
                }
                else if (state.masterStateEffect.StatusType == StatusTypeEnum.SLEEP)
                {
                    icon = iconSleep;
                }
                else if (state.masterStateEffect.StatusType == StatusTypeEnum.SLIP)
                {
                    icon = iconSlip;
                }
                if (icon != null)
                {
                    list.Add(icon);
                }
            }
            // Several skills may carry FREEZED or PARALYSED, but the flags make each icon appear
            // at most once.
            bool paralys = false;
            bool freeze = false;
            foreach (Skill skill in _char.activeSkills)
            {
                foreach (StatusTypeEnum status in skill.skillStatus)
                {
                    if (status == StatusTypeEnum.FREEZED)
                    {
                        freeze = true;
                    }
                    else if (status == StatusTypeEnum.PARALYSED)
                    {
                        paralys = true;
                    }
                }
            }
            if (freeze)
            {
                list.Add(iconFreeze);
            }
            if (paralys)
            {
                list.Add(iconParalys);
            }
            //BUFF DEBUFF
            if (_char.RankAtk != 0)
            {
                Sprite icon = _char.RankAtk > 0 ? iconAtkUp : iconAtkDown;
                list.Add(icon);
            }
            if (_char.RankDef != 0)
            {
                Sprite icon = _char.RankDef > 0 ? iconDefUp : iconDefDown;
                list.Add(icon);
            }
            if (_char.RankSpeed != 0)
            {
                Sprite icon = _char.RankSpeed > 0 ? iconSpeedUp : iconSpeedDown;
                list.Add(icon);
            }
            if (_char.RankCrit != 0)
            {
                Sprite icon = _char.RankCrit > 0 ? iconCritUp : iconCritDown;
                list.Add(icon);
            }
            for (int i = 0; i < list.Count; i++)
            {
                var stat = list[i];
                if (!currentSprite.Contains(stat))
                {
                    currentSprite.Add(stat);
                }
            }
            // The index advances only when nothing was removed, because Remove shifts the next
            // element into slot i.
            for (int i = 0; i < currentSprite.Count; )
            {
                var sprite = currentSprite[i];
                if (!list.Contains(sprite))
                {
                    currentSprite.Remove(sprite);
                }
                else
                {
                    i++;
                }
            }
            // Triggers a redraw 0.1 s from now. indexStatus is not reset here, so the next page
            // shown may not start at 0.
            timeStatus = 0.1f;
        }
        /// <summary>
        /// Shows four icons per page starting at indexStatus, then advances by four or wraps to
        /// zero. Example with 6 icons: the first page shows 0 to 3 and, since 0 + 4 &lt; 6, sets
        /// indexStatus to 4. The next page shows 4 and 5 and hides slots 2 and 3. Then 4 + 4 is not
        /// less than 6, so it wraps to 0. If the list shrank below indexStatus, that tick hides all
        /// four slots and then wraps.
        /// </summary>
        void Update()
        {
            if (timeStatus > 0)
            {
                timeStatus -= Time.deltaTime;
                //hien thi status
                if (timeStatus <= 0)
                {
                    timeStatus = 3f;
                    for (int i = 0; i < 4; i++)
                    {
                        int k = i + indexStatus;
                        if (currentSprite.Count <= k || currentSprite[k] == null)
                        {
                            listImgStatus[i].gameObject.SetActive(false);
                        }
                        else
                        {
                            listImgStatus[i].gameObject.SetActive(true);
                            listImgStatus[i].sprite = currentSprite[k];
                        }

                    }
                    if (indexStatus + 4 < currentSprite.Count)
                    {
                        indexStatus += 4;
                    }
                    else
                    {
                        indexStatus = 0;
                    }
                }
            }
        }
        #region Effect
        /// <summary>
        /// Puts the given sprite on the portrait image and destroys shootObject.
        /// </summary>
        public void UpdateIcon(Sprite spr)
        {
            imageObject.GetComponent<Image>().sprite = spr;
            UnityEngine.Object.Destroy(shootObject);
        }

        /// <summary>
        /// A non-positive hp shows the black overlay, dims the status icons to 50 percent grey and
        /// hides the turn-number effect. A positive hp undoes this, but the turn-number effect
        /// comes back only when IsEnableTurnNumEffect allows it.
        /// </summary>
        public void DeadOrAlive(long hp)
        {
            if (hp <= 0)
            {
                Utils.ActiveObject(black, true);
                for (int i = 0; i < 4; i++)
                {
                    listImgStatus[i].color = new Color(0.5f, 0.5f, 0.5f);
                }
                Utils.ActiveObject(effectTurnNum, false);
            }
            else
            {
                Utils.ActiveObject(black, false);
                for (int i = 0; i < 4; i++)
                {
                    listImgStatus[i].color = new Color(1, 1, 1);
                }
                if (IsEnableTurnNumEffect())
                {
                    Utils.ActiveObject(effectTurnNum, true);
                }
            }
        }


        /// <summary>
        /// The turn-number effect stays hidden during the tutorial and in battles where special
        /// skills are disabled.
        /// </summary>
        private bool IsEnableTurnNumEffect()
        {
            return !TutorialService.IsTutorial() && !Ref.Battle().DisableSpecialSkill;
        }

        /// <summary>
        /// Must run before CheckItemVisible or NextTurn can show item icons, because both do
        /// nothing while character is null.
        /// </summary>
        public void SetUp(Character _char)
        {
            black.SetActive(false);
            SetAttribute(_char.attribute);
            character = _char;
        }
		
        public void TurnOn(bool isOn)
        {
            this.isTurnOn = isOn;
        }

        /// <summary>
        /// Tweens only the local y, to 15 when up or 0 when down, over 0.5 s, and keeps x and z.
        /// </summary>
        public void MoveUpDown(bool isUp)
        {
            float y = 0;
            if (isUp)
            {
                y = 15;
            }
            Vector3 pos = transform.localPosition;
            pos.y = y;
            Utils.TweenPosition(this.gameObject, pos, 0.5f);
        }

        /// <summary>
        /// Turns every background off before turning one on. An attribute not listed in the switch
        /// leaves all five hidden.
        /// </summary>
        void SetAttribute(AttributeTypeEnum attribute)
        {
            bgFire.SetActive(false);
            bgWater.SetActive(false);
            bgTree.SetActive(false);
            bgLight.SetActive(false);
            bgDark.SetActive(false);
            switch (attribute)
            {
                case AttributeTypeEnum.FIRE:
                    bgFire.SetActive(true);
                    break;
                case AttributeTypeEnum.WATER:
                    bgWater.SetActive(true);
                    break;
                case AttributeTypeEnum.TREE:
                    bgTree.SetActive(true);
                    break;
                case AttributeTypeEnum.LIGHT:
                    bgLight.SetActive(true);
                    break;
                case AttributeTypeEnum.DARK:
                    bgDark.SetActive(true);
                    break;
            }
        }

        /// <summary>
        /// Editor-only context-menu hook that plays the heal popup with a fixed text.
        /// </summary>
        [ContextMenu("test hp up")]
        void TestHpUp() {
            HpUpEffect("11", true);
        }
        public Action<string> onHpUp;
        /// <summary>
        /// Resets the number to the local origin at 0.75 scale, then tweens it up to y = 50 and to
        /// full scale, and hides it after twice the tween time. The last parameter multiplies every
        /// duration. Example: 0.5 gives 0.5 s tweens and hides after 1 s, while 2 gives 2 s tweens
        /// and hides after 4 s. The green burst shows and hides only when showEffect is true.
        /// </summary>
        public void HpUpEffect(string hpText, bool showEffect, float _increaseSpeedShowMonsterItem = 1)
        {
            if (showEffect)
            {
                Utils.ActiveObject(hpUpEffect, true);
            }

            Utils.ActiveObject(hpUpNum, true);

            var text = hpUpNum.GetComponent<TextMeshProUGUI>();
            if (text != null)
            {
                text.text = hpText;
            }
            hpUpNum.transform.localPosition = Vector3.zero;
            Utils.TweenPosition(hpUpNum.gameObject, new Vector3(0, 50, 0), 1 * _increaseSpeedShowMonsterItem, LeanTweenType.easeOutCubic);
            hpUpNum.transform.localScale = Vector3.one * 0.75f;
            Utils.TweenScale(hpUpNum.gameObject, Vector3.one, 1 * _increaseSpeedShowMonsterItem, LeanTweenType.easeInOutCubic);

            RunUtils.AddTo(
                Run.After(2 * _increaseSpeedShowMonsterItem, () =>
                {
                    Utils.ActiveObject(hpUpNum, false);
                    if (showEffect)
                    {
                        Utils.ActiveObject(hpUpEffect, false);
                    }
                })
            );

            if (isTurnOn)
            {
                if (onHpUp != null)
                {
                    onHpUp(hpText);
                }
            }
        }

        /// <summary>
        /// Returns silently until the pool has loaded, and also when FindOne returns no instance.
        /// Each number spawns at local (0, 95, 0) under goDamageEffect.
        /// </summary>
        public void DamageEffect(long damage, DamageScale damageScale, bool isCritical)
        {
            if (damagePool == null)
                return;
            var damageEffect = damagePool.FindOne();
            if (damageEffect != null)
            {
                Vector3 pos = new Vector3(0, 95, 0);
                damageEffect.Active(pos,
                                    damage,
                                    damageScale,
                                    false,
                                    isCritical,
                                    false,
                                    true);
            }
        }

        /// <summary>
        /// The callback fires only on this monster's turn, but the local buff animation always
        /// plays.
        /// </summary>
        public void Buff(BuffType buffType)
        {
            if (isTurnOn)
            {
                if (onBuffEffect != null)
                {
                    onBuffEffect(buffType);
                }
            }
            Utils.Buff(buffEffect, buffType);
        }

        public void RemoveBadStatusTextEffect()
        {
            if (isTurnOn)
            {
                if (onRemoveBadStatusTextEffect != null)
                {
                    onRemoveBadStatusTextEffect();
                }
            }
            removeBadStatusTextEffect.Enabled(0);
        }

        /// <summary>
        /// Mirrors Buff for debuffs: the callback fires only while isTurnOn, and the local debuff
        /// animation always plays.
        /// </summary>
        public void DeBuff(BuffType buffType)
        {
            if (isTurnOn)
            {
                if (onDebuffEffect != null)
                {
                    onDebuffEffect(buffType);
                }
            }
            Utils.Debuff(deBuffEffect, buffType);
        }

        /// <summary>
        /// Returns the sprite of the first entry whose type matches, or null if none does.
        /// CheckItemVisible turns a null result into a fully transparent icon.
        /// </summary>
        private Sprite GetMonsterItemSprite(MonsterItemType type)
        {
            Sprite spr = null;
            foreach (MonsterItemSprite item in monsterItemSprites)
            {
                if (item.type == type)
                {
                    spr = item.sprite;
                    break;
                }
            }
            return spr;
        }

        public void StarEffect(bool show)
        {
            Utils.ActiveObject(starEffect, show);
        }

        /// <summary>
        /// First refreshes both item icons, which can re-show effects for GoldUp, ExpUp and
        /// ParameterChange. Then it parks any effect whose type is in the listed one-turn group.
        /// Types outside the group, such as GoldUp, ExpUp and ParameterChange, keep their effect
        /// visible across turns.
        /// </summary>
        public void NextTurn()
        {
            CheckItemVisible();

            switch (itemEffectType)
            {
                case MonsterItemType.HpRecovery:
                case MonsterItemType.RemoveBadStatus:
                case MonsterItemType.SkillDamageUpClass:
                case MonsterItemType.SkillDamageUpAttr:
                case MonsterItemType.MonsterItemTypeNoIcon:
                case MonsterItemType.ClassRelief:
                case MonsterItemType.AttributeRelief:
                case MonsterItemType.ChangeSkillDame:
                case MonsterItemType.ParameterChangeAtk:
                case MonsterItemType.ParameterChangeDef:
                    HideItemEffect(true);
                    break;
            }

            switch (itemEffectType2)
            {
                case MonsterItemType.HpRecovery:
                case MonsterItemType.RemoveBadStatus:
                case MonsterItemType.SkillDamageUpClass:
                case MonsterItemType.SkillDamageUpAttr:
                case MonsterItemType.MonsterItemTypeNoIcon:
                case MonsterItemType.ClassRelief:
                case MonsterItemType.AttributeRelief:
                case MonsterItemType.ChangeSkillDame:
                case MonsterItemType.ParameterChangeAtk:
                case MonsterItemType.ParameterChangeDef:
                    HideItemEffect(false);
                    break;
            }
        }

        public void CheckItemVisible()
        {
            if (character != null)
            {
                CheckItemVisible(character.getFirstMonsterItem(), itemObject, itemIcon, true);
                CheckItemVisible(character.getSecondMonsterItem(), itemObject2, itemIcon2, false);
            }
        }

        /// <summary>
        /// A null item or a missing character hides the slot. NoIcon and ParameterChange items load
        /// their icon asynchronously by IconId, and the slot is activated only when the sprite
        /// arrives. Other types use the local sprite table. None, ParameterUpClass and
        /// ParameterUpAttr fall through without changing the slot's active state.
        /// </summary>
        public void CheckItemVisible(MasterMonsterItem monsterItem, GameObject _itemObject, Image _itemIcon, bool isFirstIcon)
        {
            if (character != null && monsterItem != null)
            {
                var type = Utils.GetMonsterItemType(monsterItem);
                switch (type)
                {
                    case MonsterItemType.MonsterItemTypeNoIcon:
                    case MonsterItemType.ParameterChange:
                        {
                            TextureManager.Instance.LoadResourceToSprite(monsterItem.IconId, delegate (Sprite iconTem)
                            {
                                Utils.ActiveObject(_itemObject, true);
                                _itemIcon.sprite = iconTem;

                                if (type == MonsterItemType.ParameterChange)
                                {
                                    ShowItemEffect(type, isFirstIcon);
                                }
                            }, false);
                        }
                        break;
                    default:
                        {
                            if (type != MonsterItemType.None
                            && type != MonsterItemType.ParameterUpClass
                            && type != MonsterItemType.ParameterUpAttr
                            && type != MonsterItemType.MonsterItemTypeNoIcon
                            && type != MonsterItemType.ParameterChange
                            )
                            {
                                Utils.ActiveObject(_itemObject, true);
                                Sprite itemSprite = GetMonsterItemSprite(type);
                                _itemIcon.sprite = itemSprite;
                                _itemIcon.SetNativeSize();
                                if (itemSprite != null)
                                {
                                    _itemIcon.color = Color.white;
                                }
                                else
                                {
                                    _itemIcon.color = new Color(1, 1, 1, 0);
                                }

                                if (type == MonsterItemType.GoldUp || type == MonsterItemType.ExpUp)
                                {
                                    ShowItemEffect(type, isFirstIcon);
                                }
                            }
                        }
                        break;
                }
            }
            else
            {
                Utils.ActiveObject(_itemObject, false);
            }
        }

        /// <summary>
        /// The pickup sound plays only when neither slot has an active effect, so showing both
        /// effects in one turn plays it once. A slot hidden by HideItemEffect resets to None, which
        /// allows the sound again.
        /// </summary>
        public void ShowItemEffect(MonsterItemType itemEffectType, bool isFirstIcon = true)
        {
            if (this.itemEffectType == MonsterItemType.None && itemEffectType2 == MonsterItemType.None)
            {
                monsterItemSound.Play(false);
            }

            if (isFirstIcon)
            {
                this.itemEffectType = itemEffectType;
                itemEffect.transform.localPosition = Vector3.zero;
            }
            else
            {
                this.itemEffectType2 = itemEffectType;
                itemEffect2.transform.localPosition = Vector3.zero;
            }
        }

        /// <summary>
        /// Resets the slot's type to None and moves its effect back to x = -1000, the same parked
        /// position that Awake uses.
        /// </summary>
        void HideItemEffect(bool isFirstIcon)
        {
            if (isFirstIcon)
            {
                this.itemEffectType = MonsterItemType.None;
                itemEffect.transform.localPosition = new Vector3(-1000, 0, 0);
            }
            else
            {
                this.itemEffectType2 = MonsterItemType.None;
                itemEffect2.transform.localPosition = new Vector3(-1000, 0, 0);
            }
        }

        /// <summary>
        /// Has no local visual and only forwards to the callback while it is this monster's turn.
        /// </summary>
        public void EffectRemoveBadStatus()
        {
            if (isTurnOn)
            {
                if (onEffectRemoveBadStatus != null)
                {
                    onEffectRemoveBadStatus();
                }
            }
        }

        /// <summary>
        /// Each status plays its burst and, except SEALED which has no sound field, its sound. Any
        /// status not listed does nothing.
        /// </summary>
        public void ShowEffectBadStatus(StatusTypeEnum badStatus)
        {
            switch (badStatus)
            {
                case StatusTypeEnum.BURNED:
                    effectBurn.EnableImmediately();
					soundBurn.Play(false);
                    break;
                case StatusTypeEnum.CHAOTIC:
                    effectChaotic.EnableImmediately();
					soundChaotic.Play(false);
                    break;
                case StatusTypeEnum.DARKNESS:
                    effectDarkness.EnableImmediately();
					soundDarkness.Play(false);
                    break;
                case StatusTypeEnum.SEALED:
                    effectSeal.EnableImmediately();
                    break;
                case StatusTypeEnum.FREEZED:
                    effectFreeze.EnableImmediately();
					soundFreeze.Play(false);
                    break;
                case StatusTypeEnum.HASTE:
                    effectHaste.EnableImmediately();
					soundHaste.Play(false);
                    break;
                case StatusTypeEnum.MERO_MERO:
                    effectMero.EnableImmediately();
					soundMero.Play(false);
                    break;
                case StatusTypeEnum.PARALYSED:
                    effectParalyse.EnableImmediately();
					soundParalyse.Play(false);
                    break;
                case StatusTypeEnum.POISONED:
                    effectPoison.EnableImmediately();
					soundPoison.Play(false);
                    break;
                case StatusTypeEnum.SLEEP:
                    effectSleep.EnableImmediately();
					soundSleep.Play(false);
                    break;
                case StatusTypeEnum.SLIP:
                    effectSlip.EnableImmediately();
					soundSlip.Play(false);
                    break;
            }
        }

        /// <summary>
        /// After delayTime, clones missText under the same parent with the same local position and
        /// scale, floats it to local y = 80 over 0.5 s and destroys it 1.5 s after it appears. The
        /// returned 1.5 is that lifetime and does not include delayTime.
        /// </summary>
        public float ShowMissText(float delayTime = 0, bool isResistText = false)
        {
            RunUtils.AddTo(
                      Run.After(delayTime, () =>
          {
              var effectShowMiss = UnityEngine.Object.Instantiate(missText);
              var effectShowMissT = effectShowMiss.transform as RectTransform;
              effectShowMissT.SetParent(missText.transform.parent);
              effectShowMissT.localPosition = missText.transform.localPosition;
              effectShowMissT.localScale = missText.transform.localScale;
              if (isResistText)
              {
                  var textShowMiss = effectShowMiss.GetComponent<TextMeshProUGUI>();
                  // isResistText reuses the miss popup for a resistance message at a larger font size.
                  textShowMiss.text = "耐性効果！";
                  textShowMiss.fontSize = 70;
              }
              effectShowMiss.SetActive(true);
              LeanTween.moveLocalY(effectShowMiss, 80, 0.5f);
              UnityEngine.Object.Destroy(effectShowMiss, 1.5f);
          }));
            return 1.5f;
        }

        /// <summary>
        /// After delayTime, maps the status to a fixed index into listEffectBadStatusType2
        /// (POISONED 0, BURNED 1, SLEEP 2, HASTE 3, SLIP 4) and plays that entry. Other statuses,
        /// or a list shorter than the index, play nothing. The returned 1.5 is constant and does
        /// not include delayTime.
        /// </summary>
        public float ShowBadStatusType2(float delayTime = 0, StatusTypeEnum badState = StatusTypeEnum.NONE)
        {
            RunUtils.AddTo(
                Run.After(delayTime, () =>
                {
                    var indexEffect = -1;
                    switch (badState)
                    {
                        case StatusTypeEnum.POISONED:
                            indexEffect = 0;
                            break;
                        case StatusTypeEnum.BURNED:
                            indexEffect = 1;
                            break;
                        case StatusTypeEnum.SLEEP:
                            indexEffect = 2;
                            break;
                        case StatusTypeEnum.HASTE:
                            indexEffect = 3;
                            break;
                        case StatusTypeEnum.SLIP:
                            indexEffect = 4;
                            break;
                        default:
                            break;
                    }
                    if (indexEffect != -1 && indexEffect < listEffectBadStatusType2.Count)
                    {
                        listEffectBadStatusType2[indexEffect].EnableImmediately();
                    }
                }));
            return 1.5f;
        }
        /// <summary>
        /// hien thi hu hp tren man hinh nhin
        /// </summary>
        /// <param name="show"></param>
        public void ShowHpBar(bool show)
        {
            Utils.ActiveObject(hpControl.gameObject, show);
        }

        /// <summary>
        /// Meant to be called in on/off pairs. On records whether the star was visible and hides
        /// it, and off re-shows it only if it was visible, then clears the flag.
        /// </summary>
        public void SpecialSkillOnOff(bool isOn)
        {
            if (isOn)
            {
                starEffectStatus = starEffect.activeSelf;
                if (starEffectStatus)
                {
                    Utils.ActiveObject(starEffect, false);
                }
            }
            else
            {
                if (starEffectStatus)
                {
                    Utils.ActiveObject(starEffect, true);
                    starEffectStatus = false;
                }
            }
        }

        /// <summary>
        /// Co-op mode drops the turn-number meshes to sorting order 0, and otherwise they use 15.
        /// </summary>
        public void CoopOnOff(bool isOn)
        {
            if (isOn)
            {
                SetEffectTurnSortingOrder(0);
            }
            else
            {
                SetEffectTurnSortingOrder(15);
            }
        }

        /// <summary>
        /// Passing true also reaches inactive children, so renderers that are enabled later keep
        /// the new order.
        /// </summary>
        void SetEffectTurnSortingOrder(int sortingOrder)
        {
            var btRenderers = effectTurnNum.GetComponentsInChildren<MeshRenderer>(true);
            if (btRenderers != null)
            {
                for (int i = 0; i < btRenderers.Length; i++)
                {
                    btRenderers[i].sortingOrder = sortingOrder;
                }
            }
        }

        /// <summary>
        /// Fires the animator trigger named Continue on animUserContinue.
        /// </summary>
        public void UserContinue()
        {
            animUserContinue.SetTrigger("Continue");
        }

        #endregion Effect
        /// <summary>
        /// Clears every sprite reference held by this component and by the MonsterItemSprite
        /// entries.
        /// </summary>
        void OnDestroy()
        {
            iconPoison = null;
            iconParalys = null;
            iconFreeze = null;
            iconSleep = null;
            iconBurn = null;
            iconDarkness = null;
            iconChaotic = null;
            iconSlip = null;
            iconMero = null;
            iconHaste = null;
            iconAtkUp = null;
            iconAtkDown = null;
            iconDefUp = null;
            iconDefDown = null;
            iconCritUp = null;
            iconCritDown = null;
            iconSpeedUp = null;
            iconSpeedDown = null;
            iconSeal = null;

            foreach (MonsterItemSprite item in monsterItemSprites)
            {
                item.sprite = null;
            }
        }

        public void ShowBlockGuildChat(bool isBlock)
        {
            BlockGuildChat.SetActive(isBlock);
        }

        /// <summary>
        /// Stops any pending hide before restarting, so repeated calls extend the two-second window
        /// instead of stacking. The coroutine is started only while this object is active, because
        /// Unity cannot start coroutines on inactive objects.
        /// </summary>
        public void ShowBlockGuildChatAfterReceive()
        {
            StopCoroutine("DelayShowBlockGuild");
            if (gameObject.activeSelf)
            {
                StartCoroutine("DelayShowBlockGuild");
            }
        }

        /// <summary>
        /// Shows the block indicator for two seconds, then hides it.
        /// </summary>
        IEnumerator DelayShowBlockGuild()
        {
            BlockGuildChat.SetActive(true);
            yield return new WaitForSeconds(2);
            BlockGuildChat.SetActive(false);
        }

        /// <summary>
        /// Editor-only hook that plays all four buff types three seconds apart, to preview the buff
        /// animations.
        /// </summary>
        [ContextMenu("TestBuff")]
        void TestBuff()
        {
            Buff(BuffType.ATK);
            Run.After(3, () =>
            {
                Buff(BuffType.DEF);
                Run.After(3, () =>
                {
                    Buff(BuffType.SPD);
                    Run.After(3, () =>
                    {
                        Buff(BuffType.CRIT);
                    });
                });
            });
        }

        /// <summary>
        /// Editor-only hook that plays all four debuff types three seconds apart, like TestBuff.
        /// </summary>
        [ContextMenu("TestDebuff")]
        void TestDebuff()
        {
            DeBuff(BuffType.ATK);
            Run.After(3, () =>
            {
                DeBuff(BuffType.DEF);
                Run.After(3, () =>
                {
                    DeBuff(BuffType.SPD);
                    Run.After(3, () =>
                    {
                        DeBuff(BuffType.CRIT);
                    });
                });
            });
        }
    }

}
