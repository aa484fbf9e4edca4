/*
 * Presents a turn-based monster battle on screen: it turns each Turn from the battle model into
 * timed UI effects, sounds, camera moves, damage numbers, deaths, drops and end-of-battle
 * animations. Most show methods do not block. They schedule work with Run.After, RunUtil.RunAfter
 * or coroutines and return the seconds the caller should wait, and callers add these up to chain
 * the next step. A turn typically passes through NextTurn, ShowTurn (banner and roulette),
 * CheckItemEffect, ShowMissBang and ShowSkillEffect, which runs _ShowSkillEffectDelayed,
 * ShowSkillEffectGroup and CheckActiveEffect per target before handling deaths and revival.
 * SetBattleManager must run before most members, because they read battle, battle.model and
 * battle.teams; teams[0] feeds the monster panel and avatars, and teams[1] the enemy focus slots.
 * Drop counters, the auto and alarm toggles and the queued arena end sounds are state shared
 * across these calls.
 */
#define LOGGER

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
	[BasicView]
	public class BattleUIControl : BetterBehaviour
	{
		/// <summary>
		/// Seconds reserved for each ally death cut-in; CheckDieAll and ShowCharacterDie advance
		/// their timelines by the same 2 seconds per ally.
		/// </summary>
		public const float CHAR_DIE_UI_TIME = 2f;

		private UserInfoService userInfoService = SF.Get<UserInfoService>();

		public BattleControl battle;

		public UIParam param;

		public MonsterPanel monsterPanel;

		public PlayerRouletteControl playerRoulette;

		public EnemyRouletteControl enemyRoulette;

		private Camera uiCamera;

		public CutIn cutIn;

		public AttachPrefab charDie;

		public AttachSound charDieSound;

		public AttachPrefab turnPlayer;

		public AttachPrefab turnPlayerNum;

		public AttachPrefab turnEnemy;

		public GameObject blackLayer;

		public Image imgBlackLayer;

		public GameObject hpWarning;

		public FeverGaugeUI feverGauge;

		public GameObject goFeverGauge;

		public GameObject goGetCoin;

		public UnityEngine.UI.Text arenaTimeRemain;

		public UnityEngine.UI.Text arenaEnemyName;

		public TextMeshPro scoreLabel;

		public GameObject FadeLeft;

		public GameObject FadeRight;

		public Canvas canvasArenaEnemyName;

		[HideInInspector]
		public bool enableAuto;

		[HideInInspector]
		public bool isAutoOn;

		/// <summary>
		/// Copy of the last auto choice made through OnChangeAuto; Awake clears it.
		/// </summary>
		public bool preAutoSelect;

		public AttachPrefab passiveBeginEffect;

		public AttachPrefab suddenDeath;

		public AttachPrefab apDisableCycle;

		public AddChild clearStage;

		/// <summary>
		/// Created on the first win by clearStage.AddOnceAsyn; HideAnimationEndGame reads it to end
		/// the stage-clear animation.
		/// </summary>
		private AniStageClear stageClearAnim;

		public AddChild gameOver;

		/// <summary>
		/// Created on a loss by gameOver.AddOnceAsyn; HideAnimationEndGame ends it when it is
		/// active.
		/// </summary>
		private AniGameOver gameOverAnim;

		public AttachPrefab apgameOverAnim;

		public AttachPrefab apstageClearAnim;

		public Animator AniLosePvP;

		public Animator AniWinPvP;

		public AttachPrefab apAniLosePvP;

		public AttachPrefab apAniWinPvP;

		public AttachPrefab apAniWinArena;

		public AttachPrefab apAniLoseArena;

		public AttachPrefab apAniDrawArena;

		public AttachPrefab apAniGiveUpArena;

		public List<TextMeshProUGUI> evrarioPoints;

		/// <summary>
		/// Invoked with the acting character just before its roulette appears; afterRouletteShow
		/// follows at 80% of the roulette tween time (see ShowRoulette).
		/// </summary>
		public Action<CharacterControl> beforeRouletteShow;

		public Action<CharacterControl> afterRouletteShow;

		public BadStateUI badState;

		public List<TeamUI> teamUis;

		public Transform dropAnimParent;

		/// <summary>
		/// Three drop animations created lazily by InitDropAnimIfNot and indexed by drop type: 0
		/// for other rewards, 1 for monsters below rarity 4, and 2 for monsters of rarity 4 or
		/// more.
		/// </summary>
		private AniDropItem[] dropAnims;

		public AudioSource suddenDeathAudio;

		/// <summary>
		/// Running drop totals shown on the monster panel. UpdatePanelNumber overwrites them from
		/// the model's totals, and DropReward adds each reward as it lands.
		/// </summary>
		private int dropGold;

		private int dropOther;

		private int dropMonster3;

		private int dropMonster4;

		public AttachSound loseSound;

		/// <summary>
		/// Called by OnChangeAuto with the new auto state, and with false by UpdateBtnMultyAuto
		/// when the multi auto option is off.
		/// </summary>
		public Action<bool> onActiveAuto;

		/// <summary>
		/// One-shot hook: OnChangeAuto invokes it on the next toggle change and then clears it.
		/// </summary>
		public Action triggerClickAuto;

		/// <summary>
		/// One-shot hook: AlarmOnClick invokes it on the next alarm toggle change and then clears
		/// it.
		/// </summary>
		public Action triggerClickAlarm;

		public AttachSound pvpWinSound;

		public AttachSound pvpLoseSound;

		public AttachSound soundDamageNormal;

		public AttachSound soundBuff;

		public AttachSound soundDebuff;

		public PreInstance startAnimation;

		public AttachSound soundRecoveryHp;

		public AttachSound soundRemoveBadStatus;

		public AttachSound soundRevival;

		public Transform effectRootUi;

		public AttachPrefab effectActiveMonsterItem;

		public AttachPrefab effectActiveMonsterItemHP;

		public TextMeshProUGUI TextSkill;

		public AttachSound soundCoopFull;

		public AttachSound soundMiss;

		public Transform canvas20;

		public Transform canvasRoulette;

		public AttachPrefab turnPlayerTutorial;

		public AttachPrefab turnEnemyTutorial;

		public Transform canvas8;

		public Transform canvasBadStateMonster;

		public AttachSound soundMissBadStatus;

		public GameObject iconAttribute;

		public Transform canvas60;

		[SerializeField]
		public Turn lstTurn;

		public InfoBattle info;

		public GameObject recoveryHpTMP;

		public GameObject effectResetParameter;

		public GameObject effectCountDown;

		public AniSpecialSkillResult bigFightResult;

		public AttachPrefab apbigFightResult;

		public AttachPrefab apEffectCountDown;

		public AttachSound soundRainbow;

		public AttachSound soundResetParameter;

		public AttachSound soundCountDown;

		public AttachSound soundBigfightWin;

		public AttachSound soundBigfightLose;

		public AttachSound soundBigFightDraw;

		/// <summary>
		/// Set by AlarmOnClick while the alarm toggle is on, and null otherwise. ShowTurn runs it
		/// (sound plus vibration) when the local player's turn banner appears.
		/// </summary>
		public Action alarmAction;

		public AttachSound alarmSound;

		public AttachSound alarmWarning;

		public ToggleButton autoToggle;

		public ToggleButton alarmToggle;

		public GameObject iconAutoOn;

		public GameObject iconAutoOff;

		public GameObject iconAutoMultyOn;

		public GameObject iconAutoMultyOff;

		public AttachPrefab apAniGetStarGachi;

		public AttachSound dropGoldSound;

		public AttachPrefab apDialogSync;

		public AttachPrefab apDialogSync2;

		public AttachSound reliefStart;

		public AttachSound reliefAttack;

		public AttachPrefab fullGaugeEnemy;

		/// <summary>
		/// Keys passed to Utils.SetBool and Utils.GetBool so that ShowAlarmButton and EnableAutoBtn
		/// can restore the last alarm and auto choices.
		/// </summary>
		private const string ALARM_MULTI = "ALARM_MULTI";

		private const string ENABLE_AUTO = "ENABLE_AUTO";

		/// <summary>
		/// Animators of the PvP or arena result prefab, gathered in ShowAnimationEndGamePvP;
		/// HideAnimStarPoint switches their trigger from SHOW to HIDE.
		/// </summary>
		public List<UnityEngine.Animator> EndAnimators = new List<UnityEngine.Animator>();

		/// <summary>
		/// Maps a player id to a "RRGGBBAA#&lt;slot&gt;P &lt;name&gt;" string; SetupMulti builds
		/// these and SetupUi splits them on '#'.
		/// </summary>
		public Dictionary<string, string> displayNames = new Dictionary<string, string>();

		private CustomTutorialService cutomTutorialService = SF.Get<CustomTutorialService>();

        /// <summary>
        /// Enemy the camera last focused. SetFocusEnemy compares the current focus enemy against it
        /// to choose between a new focus move and releasing the current focus.
        /// </summary>
        [HideInInspector] public GameMonster cameraTargetGameMonster;

		/// <summary>
		/// Enemies with master enemy data that ShowCharacterDie has processed; entries are only
		/// ever added.
		/// </summary>
		private List<Character> enemyDieList = new List<Character>();

		/// <summary>
		/// Queue of arena end sounds. ShowArenaSound and HideAnimStarPoint each play the first
		/// entry and remove it, and may start the gachi result BGM once it ends.
		/// </summary>
		public List<SoundTypeEnum> SoundEnds = new List<SoundTypeEnum>();

		/// <summary>
		/// Per-frame poll started by SetupUiMonster and aborted once every avatar has loaded.
		/// </summary>
		private Run waitTake;

        /// <summary>
        /// Set by OnCheckShowCustomTutorial for the fourth custom tutorial area. On a win,
        /// ShowAnimationEndGame clears it and raises SceneManager.isShowDefeatBossDialog.
        /// </summary>
        private bool isAreaShowTutorial;

		/// <summary>
		/// The dialog view models live on battle.instance, so these properties work only after
		/// battle has been set.
		/// </summary>
		public DialogTurnBattleViewModel turnBattle
		{
			get
			{
				return battle.instance.DialogTurnBattle;
			}
		}

		public DialogMonsterInfoBattleViewmodel monsterInfo
		{
			get
			{
				return battle.instance.DialogMonsterInfo;
			}
		}

		public int DropOther
		{
			get
			{
				return dropOther;
			}
		}

		public int DropMonster3
		{
			get
			{
				return dropMonster3;
			}
		}

		public int DropMonster4
		{
			get
			{
				return dropMonster4;
			}
		}

		/// <summary>
		/// Collects the transforms of team 0's character controls in list order. With isAlive true,
		/// slots whose character is null are skipped; otherwise every slot is included.
		/// </summary>
		public UnityEngine.Transform[] AllTarget(bool isAlive = false)
		{
			List<Transform> list = new List<Transform>();
			foreach (CharacterControl ctr in battle.teams[0].characters)
			{
				if (!isAlive || ctr.character != null)
				{
					list.Add(ctr.transform);
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// Mirrors the alarm toggle; AlarmOnClick sets it.
		/// </summary>
		public bool IsAlarm { get; set; }

		/// <summary>
		/// While true, ShowHpWarning keeps the warning visible whatever value it is given.
		/// </summary>
		public bool ForceHpWarning { get; set; }

		/// <summary>
		/// EnableAutoBtn(false) only hides the toggle and reads no battle data.
		/// </summary>
		private void Awake()
		{
			enableAuto = false;
			preAutoSelect = false;
			EnableAutoBtn(false);
		}

		private void Start()
		{
			playerRoulette.Init(this);
			ShowHpWarning(false);
			ShowAlarmButton(false);
			Utils.ActiveObject(iconAttribute, false);
			EnableTextSkill(false);
			// Every auto change runs OnChangeAuto. The choice is saved under ENABLE_AUTO only in
			// modes accepted by battle.IsMode(true, false, false).
			autoToggle.onChange = delegate(bool isOn)
			{
				OnChangeAuto();
                if (battle.IsMode(true, false, false))
                {
					Utils.SetBool(ENABLE_AUTO, isOn);
                }
			};
			// Every alarm change rebuilds alarmAction and saves the state under ALARM_MULTI.
			alarmToggle.onChange = delegate(bool isOn)
			{
				AlarmOnClick();
				Utils.SetBool(ALARM_MULTI, isOn);
			};
		}

		private void OnDestroy()
		{
			effectResetParameter = null;
		}

		/// <summary>
		/// The HP percent is read now and the warning is applied after delayShow. It shows at 25%
		/// or less, so 0.25 shows it and 0.26 hides it.
		/// </summary>
		public void CheckHpWarning(float delayShow = 0f)
		{
			float percent = monsterPanel.GetMonsterHPPercent();
			RunUtils.AddTo(Run.After(delayShow, delegate
			{
				ShowHpWarning(percent <= 0.25f);
			}));
		}

		/// <summary>
		/// Must run before the rest of the battle UI is used. It wires the monster panel to the
		/// battle, registers monsterPanel.StampForMulti as the "SendStamp" RPC on the multiplayer
		/// network view, and caches the UI camera that DropReward uses for drop end positions.
		/// </summary>
		public void SetBattleManager(BattleControl battle)
		{
			this.battle = battle;
			monsterPanel.LoadStamp();
			monsterPanel.Battle = battle;
			monsterPanel.Battle.multi.networkView.AddRpc(monsterPanel.StampForMulti, "SendStamp", false, false, false);
			uiCamera = Utils.GetCameraUI();
		}

		/// <summary>
		/// Refreshes the attribute icon and the alarm and auto buttons for the current mode, then
		/// starts the opening animation after delay seconds.
		/// </summary>
		public void StartBattle(float delay)
		{
			UpdateIconAttribute();
			ShowAlarmButton(IsEnableAlarmButton);
			EnableAutoBtn(enableAuto);
			RunUtils.AddTo(Run.After(delay, delegate
			{
				startAnimation.Active();
			}));
		}

		/// <summary>
		/// Picks the fever gauge entry from param.feverGauges for team 0's fever percent. A scale
		/// of 0 hides the gauge; any other scale is tweened in over 0.5 seconds.
		/// </summary>
		private void UpdateFeverEffect()
		{
			FeverGauge feverGauge = FeverGauge.Find(param.feverGauges, battle.model.teams[0].PercentFerver());
			this.feverGauge.goFeverGauge.SetActive(feverGauge.scale > 0f);
			LeanTween.scale(this.feverGauge.goFeverGauge, Vector3.one * feverGauge.scale, 0.5f);
		}

		/// <summary>
		/// Plays the cut-in sound at once and shows the cut-in when the large image has loaded; the
		/// cut-in is hidden again after 0.75 seconds.
		/// </summary>
		public void ShowCutIn(CharacterControl charControl, AppData.MasterSkill masterSkill)
		{
			if (SoundManager._Instance != null)
			{
				SoundManager._Instance.PlaySFX(SoundTypeEnum.SKILL_CUT_IN);
			}
			CharacterImageManager.Instance.LoadResourceToTexture(charControl.character.masterMonster.LargeImageId, MonsterImageEnum.CUT_IN, delegate(TextureData t)
			{
				// The load can finish after this component is destroyed, and the Unity null check
				// skips the UI work then. A missing texture skips only the cut-in image; the hide
				// timer and the skill text still run.
				if (!(gameObject == null))
				{
					if (t != null)
					{
						((Component)cutIn).gameObject.SetActive(true);
						cutIn.ShowCutIn(t);
					}
					RunUtils.AddTo(Run.After(0.75f, delegate
					{
						((Component)cutIn).gameObject.SetActive(false);
					}));
					StartCoroutine(ShowSkillText(masterSkill));
				}
			});
		}

		/// <summary>
		/// Shows the skill title, prefixed with its attribute's colour string, for 0.75 seconds; a
		/// null skill shows nothing. For an attribute outside the six listed, the text keeps
		/// whatever it already held.
		/// </summary>
		private IEnumerator ShowSkillText(AppData.MasterSkill masterSkill)
		{
			if (masterSkill != null)
			{
				string skillName = masterSkill.Title;
				EnableTextSkill(true);
				TextSkill.transform.localPosition = new Vector3(0f, 145f, 0f);
				if (masterSkill.AttributeType == AttributeTypeEnum.FIRE)
				{
					TextSkill.text = GameDefine.FIRE_SKILL_COLOR + skillName;
				}
				else if (masterSkill.AttributeType == AttributeTypeEnum.WATER)
				{
					TextSkill.text = GameDefine.WATER_SKILL_COLOR + skillName;
				}
				else if (masterSkill.AttributeType == AttributeTypeEnum.TREE)
				{
					TextSkill.text = GameDefine.TREE_SKILL_COLOR + skillName;
				}
				else if (masterSkill.AttributeType == AttributeTypeEnum.LIGHT)
				{
					TextSkill.text = GameDefine.LIGHT_SKILL_COLOR + skillName;
				}
				else if (masterSkill.AttributeType == AttributeTypeEnum.DARK)
				{
					TextSkill.text = GameDefine.DARK_SKILL_COLOR + skillName;
				}
				else if (masterSkill.AttributeType == AttributeTypeEnum.ALMIGHTY)
				{
					TextSkill.text = GameDefine.ALMIGHTY_SKILL_COLOR + skillName;
				}
				yield return new WaitForSeconds(0.75f);
				EnableTextSkill(false);
			}
		}

		private void EnableTextSkill(bool enable)
		{
			TextSkill.enabled = enable;
		}

		/// <summary>
		/// Returns how long the camera move takes so callers can wait for it. The result is 0.15
		/// when no enemy is found or the focus is only released, 1.25 on a wave change, and 1 when
		/// the focus enemy changed. The camera call itself waits delayShow.
		/// </summary>
		public float SetFocusEnemy(bool isNextWave, float delayShow = 0f)
		{
			float timeShow = 0.15f;
			CharacterControl focusEnemy = GetFocusEnemy();
			GameMonster enemy = ((focusEnemy != null) ? focusEnemy.gameMonster : null);
			if (!(enemy != null))
			{
				return timeShow;
			}
			// A new wave or a different focus enemy moves the camera and remembers the target; the
			// same enemy only releases any current focus.
			if (isNextWave || enemy != cameraTargetGameMonster)
			{
				timeShow = ((!isNextWave) ? 1f : 1.25f);
				cameraTargetGameMonster = enemy;
				RunUtils.AddTo(Run.After(delayShow, delegate
				{
					ReferSingleton<GameController>.Instance.SetFocusEnemy(enemy, isNextWave, timeShow);
				}));
			}
			else
			{
				RunUtils.AddTo(Run.After(delayShow, delegate
				{
					if (ReferSingleton<GameController>.Instance.camPath.IsFocused())
					{
						ReferSingleton<GameController>.Instance.camPath.UnFocus(0.15f);
					}
				}));
			}
			return timeShow;
		}

		/// <summary>
		/// Chooses the enemy slot to focus and needs at least three enemy controls. Slot 1 wins
		/// while alive. If slot 1 is dead, slot 2 is chosen when slot 0 is also dead and slot 2
		/// alive, slot 0 when only slot 2 is dead, and slot 1 again otherwise. For example,
		/// dead/dead/alive gives slot 2, alive/dead/dead gives slot 0, and all dead gives slot 1.
		/// </summary>
		public CharacterControl GetFocusEnemy()
		{
			List<CharacterControl> characters = battle.teams[1].characters;
			CharacterControl result = characters[1];
			if (characters[1].IsDied)
			{
				if (characters[0].IsDied)
				{
					if (!characters[2].IsDied)
					{
						result = characters[2];
					}
				}
				else if (characters[2].IsDied)
				{
					result = characters[0];
				}
				else
				{
					result = characters[1];
				}
			}
			else
			{
				result = characters[1];
			}
			return result;
		}

		/// <summary>
		/// Starts the death of an enemy whose HP has reached 0 and returns its die time. It returns
		/// 0 and does nothing when HP is above 0 or the enemy is already marked dead.
		/// </summary>
		public float CheckEnemyDie(long enemyHp, CharacterControl enemy, float delayTime = 0f)
		{
			if (enemyHp > 0 || enemy.IsDied)
			{
				return 0f;
			}
			enemy.Die(delayTime);
			// After delayTime the enemy's drop reward is animated. In a battle without waves, the
			// BGM stops once the model's enemy list is empty (except in gachi battles), and the
			// roulette start sound stops if this enemy held the turn.
			RunUtils.AddTo(Run.After(delayTime, delegate
			{
				CommonObj.Reward dropReward = enemy.character.DropReward;
				if (dropReward != null)
				{
					DropReward(dropReward, enemy.gameMonster);
				}
				List<AppData.MasterStage.Wave> waves = battle.model.waves;
				if (waves == null || waves.Count == 0)
				{
					List<Character> list = battle.model.Characters(TeamExt.EnemyTeam(battle.Mine.team), true, false);
					if (!battle.model.IsGachi && (list == null || list.Count == 0))
					{
						SoundManager._Instance.StopBGM();
					}
					if (enemy.IsTurnOn)
					{
						SoundManager._Instance.StopSFX(SoundTypeEnum.ROULETTE_START);
					}
				}
			}));
			return enemy.gameMonster.GetDieTime();
		}

		/// <summary>
		/// Works only for REBIRTH item turns that have revived characters. Each character is
		/// revived at delayTime and appears 0.1 seconds after the previous one, and the revival
		/// sound plays at delayTime. Returns 1 second in that case, else 0.
		/// </summary>
		public float ShowCharacterRevival(Turn turn, float delayTime = 0f)
		{
			float result = 0f;
			if (turn.info.revivalChars.Count > 0 && turn.ItemType == ItemTypeEnum.REBIRTH)
			{
				result = 1f;
				float delayAppear = delayTime;
				turn.info.revivalChars.ForEach(delegate(Character c)
				{
					CharacterControl charControl = battle.teams.Character(c);
					charControl.Revive(delayTime);
					charControl.Appear(delayAppear, true, true);
					delayAppear += 0.1f;
				});
				Run.After(delayTime, delegate
				{
					soundRevival.Play();
				});
			}
			return result;
		}

		/// <summary>
		/// A control needs a death animation when it exists, is not yet marked dead, and its shown
		/// HP is 0 or less.
		/// </summary>
		private bool CanShowDie(CharacterControl charControl)
		{
			return charControl != null && !charControl.IsDied && charControl.CurrentHP <= 0;
		}

		/// <summary>
		/// Enemy deaths start together at delayTime, and the timeline then advances by the longest
		/// die time. Allies follow with one 2 second cut-in each, in list order. Example: enemy die
		/// times of 1.2 and 0.8 plus two fallen allies put the cut-ins at delayTime+1.2 and
		/// delayTime+3.2, and the method returns 5.2.
		/// </summary>
		private float CheckDieAll(List<CharacterControl> allCharControls, float delayTime = 0f)
		{
			float time = 0f;
			float maxWaitTime = 0f;
			foreach (CharacterControl charControl in allCharControls)
			{
				if (CanShowDie(charControl) && charControl.isEnemy)
				{
					float dieTime = CheckEnemyDie(charControl.character.hp, charControl, delayTime + time);
					if (maxWaitTime < dieTime)
					{
						maxWaitTime = dieTime;
					}
				}
			}
			time += maxWaitTime;
			foreach (CharacterControl activeCharControl in allCharControls)
			{
				if (CanShowDie(activeCharControl) && !activeCharControl.isEnemy)
				{
					// Marked dead before the delayed cut-in so that a later check in the meantime
					// cannot schedule it twice.
					activeCharControl.IsDied = true;
					RunUtils.AddTo(Run.After(delayTime + time, delegate
					{
						StartCoroutine(ShowCharDie(activeCharControl));
					}));
					time += 2f;
				}
			}
			return time;
		}

		/// <summary>
		/// Unlike CheckDieAll, the list is taken as given. Allies are marked dead and shown without
		/// an HP check, while enemies still go through CheckEnemyDie, which skips any with HP above
		/// 0. Timing matches CheckDieAll: a shared enemy start, then 2 seconds per ally.
		/// </summary>
		public float ShowCharacterDie(List<CharacterControl> dieChars, float delayTime = 0f)
		{
			float time = 0f;
			float maxWaitTime = 0f;
			foreach (CharacterControl die in dieChars)
			{
				if (die.isEnemy)
				{
					float dieTime = CheckEnemyDie(die.character.hp, die, delayTime + time);
					if (maxWaitTime < dieTime)
					{
						maxWaitTime = dieTime;
					}
					AppData.MasterEnemy masterEnemy = die.character.masterEnemy;
					if (masterEnemy != null)
					{
						enemyDieList.Add(die.character);
					}
				}
			}
			time += maxWaitTime;
			for (int i = 0; i < dieChars.Count; i++)
			{
				CharacterControl charCtrl = dieChars[i];
				if (!charCtrl.isEnemy)
				{
					charCtrl.IsDied = true;
					RunUtils.AddTo(Run.After(delayTime + time, delegate
					{
						StartCoroutine(ShowCharDie(charCtrl));
					}));
					time += 2f;
				}
			}
			return time;
		}

		/// <summary>
		/// Shows the death cut-in once the DIE image has loaded, and stops the roulette start sound
		/// if the character held the turn. The coroutine only waits 2 seconds and does not wait for
		/// the image load.
		/// </summary>
		public IEnumerator ShowCharDie(CharacterControl charControl)
		{
			CharacterImageManager.Instance.LoadResourceToTexture(charControl.character.masterMonster.LargeImageId, MonsterImageEnum.DIE, delegate(TextureData tex)
			{
				charDie.SetCharacterImage(tex);
				charDie.Enabled(0f);
				if (charDieSound != null)
				{
					charDieSound.Play();
				}
				if (charControl.IsTurnOn)
				{
					SoundManager._Instance.StopSFX(SoundTypeEnum.ROULETTE_START);
				}
			});
			yield return new WaitForSeconds(2f);
		}

		/// <summary>
		/// The first turn is detected from a turn count of 0 on the first of the player's
		/// characters. With a boss on the first turn, the wave starts after 1.5 seconds and the
		/// opening animation starts at once; otherwise they take 0.1 and 1 second. The animation
		/// time is 1.25 seconds, or 3.75 when the score detail is also shown.
		/// </summary>
		public void NextWave(Battle model, Turn turn, Action<float> callBack, bool isShowScoreDetal)
		{
			bool hasAnyBoss = battle.HasAnyBoss();
			bool isFirstTurn = battle.model.Characters(battle.Mine.team, true, false)[0].CountTurn == 0;
			float wait = ((isFirstTurn && hasAnyBoss) ? 1.5f : 0.1f);
			float nextWaveAnimationTime = 1.25f;
			if (isFirstTurn)
			{
				StartBattle(hasAnyBoss ? 0f : 1f);
			}
			battle.isHpWarning = false;
			StartCoroutine(StartWaveDelay(wait, model, hasAnyBoss, nextWaveAnimationTime + (isShowScoreDetal ? 2.5f : 0f), callBack));
			UpdatePanelNumber();
		}

		/// <summary>
		/// Waits, starts the wave camera move, focuses the enemy, then picks the music. A boss wave
		/// fades the BGM over 0.75 seconds, plays the boss sound and switches to the stage boss BGM
		/// when that sound ends; it uses GameDefine.ASSETBUNDLE_BOSS_ANIM when no wave animation is
		/// set. Any other wave plays the stage BGM.
		/// </summary>
		private IEnumerator StartWaveDelay(float timeDelay, Battle model, bool hasBoss, float nextWaveAnimationTime, Action<float> callBack)
		{
			yield return new WaitForSeconds(timeDelay);
			SoundManager._Instance.PlaySFX(SoundTypeEnum.WAVE_MOVEMENT, null, true);
			ReferSingleton<GameController>.Instance.camPath.NextWaveAnimation(nextWaveAnimationTime);
			SetFocusEnemy(true);
			yield return null;
			string waveAnimationId = model.currentWaveAnimation;
			if (hasBoss)
			{
				if (string.IsNullOrEmpty(waveAnimationId))
				{
					waveAnimationId = GameDefine.ASSETBUNDLE_BOSS_ANIM;
				}
				SoundManager._Instance.FadeOutBgm(0.75f);
				SoundManager._Instance.PlaySFX(SoundTypeEnum.BOSS_APPEAR, delegate
				{
					SoundManager._Instance.StopFadeOut();
					battle.PlayBgm(model.stage.BossBgSoundId, false);
				}, true);
			}
			else
			{
				battle.BgmStage();
			}
			yield return null;
			// callBack receives the larger of the animation time and the effect time minus 0.5;
			// for example, 1.25 against a 3 second effect gives 2.5. Without a wave animation it
			// receives the animation time unchanged.
			if (!string.IsNullOrEmpty(waveAnimationId))
			{
				AssetBundleManager.Instance.LoadPrefab(waveAnimationId, delegate
				{
					float showTime = ShowEffectAnimation(waveAnimationId);
					showTime -= 0.5f;
					nextWaveAnimationTime = Mathf.Max(nextWaveAnimationTime, showTime);
					callBack(nextWaveAnimationTime);
				}, this);
			}
			else
			{
				callBack(nextWaveAnimationTime);
			}
		}

		/// <summary>
		/// Overwrites the local drop counters with the model's totals, then refreshes the gold and
		/// drop labels over the next two frames.
		/// </summary>
		public void UpdatePanelNumber()
		{
			dropGold = battle.model.TotalDropGold();
			dropOther = battle.model.TotalDropOther();
			dropMonster3 = battle.model.TotalDropMonster3();
			dropMonster4 = battle.model.TotalDropMonster4();
			StartCoroutine(UpdatePanelNumberCo());
		}

		private IEnumerator UpdatePanelNumberCo()
		{
			yield return null;
			UpdateGoldNumber();
			yield return null;
			UpdateDropNumber();
		}

		public void UpdateGold()
		{
			dropGold = battle.model.TotalDropGold();
			UpdateGoldNumber();
		}

		/// <summary>
		/// ForceHpWarning wins over the argument, and SetActive is called only when the state
		/// actually changes.
		/// </summary>
		public void ShowHpWarning(bool show)
		{
			if (ForceHpWarning)
			{
				hpWarning.SetActive(true);
				return;
			}
			if (hpWarning.activeSelf != show)
			{
				hpWarning.SetActive(show);
			}
		}

		/// <summary>
		/// Reads the first six characters as hex RGB pairs and ignores the rest, so an RRGGBBAA
		/// string from ColorUtility keeps alpha at 255: "FF8000CC" gives (255, 128, 0, 255).
		/// </summary>
		private Color HexToColor(string hex)
		{
			byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
			byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
			byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
			return new Color32(r, g, b, 255);
		}

		/// <summary>
		/// Polls every frame until every team 0 control with a character has finished loading its
		/// avatar. It then spawns the CameraMan prefab from Resources and, at the end of the frame,
		/// renders each avatar's shootObject into a sprite for its panel icon. The rig is destroyed
		/// right after TakePictures is called.
		/// </summary>
		public void SetupUiMonster()
		{
			waitTake = Run.EachFrame(() => {
				List<GameObject> monsterAvatars = new List<GameObject>();
				IEnumerable<CharacterControl> charCtrs = battle.teams[0].characters.Where(c => c.character != null);
				// If the poll runs before Run.EachFrame's result has been stored, it returns and
				// tries again on the next frame, so AbortSafe always has a handle to stop.
				if (waitTake == null) {
					return;
				}

				foreach (var charCtr in charCtrs)
				{
					if (!charCtr.IsDoneLoadAvatar)
					{
						return;
					}
				}

				RunUtils.AbortSafe(waitTake);
				foreach (var charCtr in charCtrs)
				{
					monsterAvatars.Add(charCtr.monsterPanelItem.shootObject);
				}

				GameObject cameraMan = UnityEngine.Object.Instantiate(Resources.Load("CameraMan")) as GameObject;
				TakeOnCamera takeOnCamera = cameraMan.GetComponent<TakeOnCamera>();
				Run.EndOfFrame(() => {
					takeOnCamera.TakePictures(monsterAvatars, listSprite => {
						foreach (var charCtr in charCtrs)
						{
							if (charCtr.imgAvatar && charCtr.imgAvatar.material)
							{
								charCtr.imgAvatar.material = null;
							}

							// Sprites come back in the order of monsterAvatars, which was built
							// from charCtrs, so each control's position in charCtrs selects its
							// sprite. The avatar's material is cleared before the new icon is set.
							charCtr.monsterPanelItem.UpdateIcon(listSprite[charCtrs.ToList().IndexOf(charCtr)]);
						}
					});

					UnityEngine.Object.Destroy(cameraMan);
				});
			});
		}

		/// <summary>
		/// Every team 0 control refreshes its warning. For names in displayNames, the part before
		/// '#' sets the label colour and the part after it becomes the text, cut to 10 characters:
		/// "2P Champion12" becomes "2P Champio". A '#' inside a player name ends the text at that
		/// point.
		/// </summary>
		public void SetupUi()
		{
			IEnumerable<CharacterControl> charCtrs = battle.teams[0].characters.Where(c => c.character != null);
			foreach (CharacterControl charCtr in charCtrs)
			{
				string playerId = charCtr.character.playerId;
				charCtr.UpdateWarning();

				if (displayNames.ContainsKey(playerId))
				{
					charCtr.monsterPanelItem.lbPlayerName.color = HexToColor(displayNames[playerId].Split('#')[0]);
					string name = displayNames[playerId].Split('#')[1];
					name = name.Substring(0, Math.Min(10, name.Length));
					charCtr.monsterPanelItem.lbPlayerName.text = name;
					charCtr.monsterPanelItem.lbPlayerName.enabled = true;
				}
			}
		}

		/// <summary>
		/// Adds one entry per member whose slot is above 0, using that slot's colour from
		/// param.playerColors. Dictionary.Add throws if a member id is already present, so a second
		/// call with the same members fails.
		/// </summary>
		public void SetupMulti()
		{
			foreach (KeyValuePair<string, Player> item in battle.members)
			{
				if (item.Value.Slot > 0)
				{
					string value = string.Format("{0}#{1}P {2}", ColorUtility.ToHtmlStringRGBA(param.playerColors[item.Value.Slot]), item.Value.Slot, item.Value.Name);
					displayNames.Add(item.Key, value);
				}
			}
		}

		public float TimeOutDelay(Turn turn)
		{
			return 0f;
		}

		/// <summary>
		/// Starts the per-turn UI reset as a coroutine; when requested, the monster panel reappears
		/// after 0.5 seconds.
		/// </summary>
		public void NextTurn(Turn turn, bool needShowMonsterPanel = true)
		{
			StartCoroutine(NextTurnInternal(turn, needShowMonsterPanel));
		}

		private IEnumerator NextTurnInternal(Turn turn, bool needShowMonsterPanel = true)
		{
			if (needShowMonsterPanel)
			{
				RunUtils.AddTo(Run.After(0.5f, delegate
				{
					monsterPanel.ShowIfNot();
				}));
			}
			yield return null;
			battle.battleUI.playerRoulette.ResetTrigger();
			playerRoulette.DisableTriggerUntilNextTurn = false;
			UpdateFeverEffect();
			// Skill turns update the info panel. Every other turn, except a co-op turn in PvP,
			// resets and shows the player roulette bar and hides the enemy roulette. A fever turn
			// shares the bar when any of the player's characters has HP above 0.
			if (turn.info.type == TurnEnum.Skill)
			{
				info.NextSkill(battle, battle.teams.CharacterByCode(turn.character.code));
			}
			else if (turn.info.type != TurnEnum.Coop || battle.model.BattleInfo != BattleType.PVP)
			{
				bool share = turn.info.type == TurnEnum.Fever && TeamExt.Characters(battle, battle.Mine).Any((CharacterControl c) => c.character.hp > 0);
				playerRoulette.ResetTriggerStatus();
				playerRoulette.ShowRouletteBar(share);
				enemyRoulette.Show(false);
			}
			yield return null;
			if (turn.info.type == TurnEnum.NextWave)
			{
				info.NextWave(battle);
			}
			if (turn.info.type != TurnEnum.Coop)
			{
				monsterPanel.isStampCoop = false;
				if (battle.coop != null)
				{
					battle.coop.isPlayingSummon = false;
				}
			}
			// The camera is refocused on every turn except end-game turns, next-wave turns and
			// enemy-team skill turns.
			if (turn.info.type != TurnEnum.EndGame && turn.info.type != TurnEnum.NextWave && (turn.info.type != TurnEnum.Skill || turn.info.team != TeamExt.EnemyTeam(battle.Mine.team)))
			{
				SetFocusEnemy(false);
			}
			// Outside PvP, single and mission 4 battles, a user with 0 diamonds gets
			// ShowLeave(true) when none of the player's team characters belongs to the local
			// player.
			if (battle.model.BattleInfo != BattleType.PVP && !monsterPanel.isInMission4 && battle.model.BattleInfo != BattleType.SINGLE)
			{
				AppData.UserInfo oneUserInfo = userInfoService.FindOne();
				if (oneUserInfo.Diamond == 0L)
				{
					monsterPanel.ShowLeave(battle.teams.Characters(battle.Mine.team, true, false).Count((CharacterControl c) => c.Player.IsMine) == 0);
				}
			}
			// Waiting one frame per character and per panel item spreads the status refresh over
			// several frames; roulette bad-state icons are left unchanged on fever turns.
			foreach (CharacterControl charCtr in battle.teams.Characters(TeamEnum.None, true, false))
			{
				yield return null;
				charCtr.UpdateStatus();
				if (turn.info.type != TurnEnum.Fever)
				{
					charCtr.roulette.UpdateBadState();
				}
			}
			foreach (CharacterControl monster in monsterPanel.monsterItems)
			{
				yield return null;
				if (monster.monsterPanelItem != null)
				{
					monster.monsterPanelItem.NextTurn();
				}
			}
		}

		/// <summary>
		/// When the current skill user is an enemy and a tutorial has registered
		/// PAUSE_ENEMY_ATTACK, the turn display is handed to that event as a callback instead of
		/// starting now.
		/// </summary>
		public void ShowTurn(Turn turn, Action<TurnUI> finish)
		{
			Action action = delegate
			{
				StartCoroutine(ShowTurnInternal(turn, finish));
			};
			CharacterControl character = battle.skillControl.character;
			if (character != null && character.isEnemy && EventNotifier<TutorialEvent>.Inst.HasEvent("PAUSE_ENEMY_ATTACK"))
			{
				EventNotifier<TutorialEvent>.Inst.Notify("PAUSE_ENEMY_ATTACK", action);
			}
			else
			{
				action();
			}
		}

		/// <summary>
		/// Builds the TurnUI, starts the player roulette tween, shows the turn banner and then the
		/// roulette, and finally passes the TurnUI to finish; each step waits a frame.
		/// </summary>
		private IEnumerator ShowTurnInternal(Turn turn, Action<TurnUI> finish)
		{
			TurnUI turnUi = TurnUI.GenTurnUI(battle, turn, lstTurn, playerRoulette.lstPlayer);
			CharacterControl charCtr = battle.teams.CharacterByCode(turn.character.code);
			float tweenTime = playerRoulette.RunCtr(turnUi.controls, charCtr.Player);
			yield return null;
			yield return StartCoroutine(ShowTurn(turnUi));
			yield return null;
			yield return StartCoroutine(ShowRoulette(turn, lstTurn, turnUi, charCtr, tweenTime));
			yield return null;
			finish(turnUi);
		}

		/// <summary>
		/// On an enemy turn, the other roulettes of that team are hidden at once and the arena name
		/// canvas drops behind (order -1). On a player turn, the canvas rises to 21 and the others
		/// are hidden when turnUi.TimeUp(true) elapses.
		/// </summary>
		private IEnumerator ShowRoulette(Turn turn, Turn lstTurn, TurnUI turnUi, CharacterControl charCtr, float tweenTime)
		{
			if (charCtr.isEnemy)
			{
				HideRoul(battle.teams.Characters(charCtr.character.team, true, true), charCtr);
				if (canvasArenaEnemyName != null)
				{
					canvasArenaEnemyName.sortingOrder = -1;
				}
			}
			else
			{
				if (canvasArenaEnemyName != null)
				{
					canvasArenaEnemyName.sortingOrder = 21;
				}
				RunUtils.AddTo(Run.After(turnUi.TimeUp(true), delegate
				{
					HideRoul(battle.teams.Characters(charCtr.character.team, true, true), charCtr);
				}));
			}
			// The enemy roulette is shown for enemies, except NPC enemies that can use a special
			// skill. In a tutorial where the previous turn was the player's, showing it waits
			// TutorialService.DelayTurnTime().
			bool isShow = charCtr.isEnemy && !(charCtr.IsNpc() && charCtr.character.IsCanSpecSkill());
			if (TutorialService.IsTutorial() && lstTurn.character.team == battle.Mine.team)
			{
				RunUtils.AddTo(Run.After(TutorialService.DelayTurnTime(), delegate
				{
					enemyRoulette.Show(isShow);
				}));
			}
			else
			{
				enemyRoulette.Show(isShow);
			}
			if (!charCtr.IsNpc())
			{
				yield return null;
				playerRoulette.SwitchCharacter(charCtr);
			}
			yield return null;
			if (turn.character.IsDisableCycle())
			{
				RunUtils.AddTo(Run.After(turnUi.TimeUp(false), delegate
				{
					apDisableCycle.EnableImmediately(0f);
				}));
			}
			// The stop button is enabled only when neither the character nor its skill disables
			// the cycle.
			if (!charCtr.isEnemy)
			{
				bool canStop = !turn.character.IsDisableCycle() && !turn.character.IsSkillDisableCycle();
				playerRoulette.EnableStop(canStop);
			}
			// During a tutorial, the player's stop button stays locked until the roulette tween
			// ends.
			if (TutorialService.IsTutorial())
			{
				yield return null;
				bool isMonster = !charCtr.isEnemy;
				if (isMonster)
				{
					playerRoulette.DisableStopButton = true;
				}
				RunUtils.AddTo(Run.After(tweenTime, delegate
				{
					if (isMonster)
					{
						playerRoulette.DisableStopButton = false;
					}
				}));
			}
			ActionUtils.Exec(beforeRouletteShow, charCtr);
			// afterRouletteShow and the roulette tutorials fire at 80% of the tween, so a 1 second
			// tween fires them after 0.8 seconds.
			RunUtils.AddTo(Run.After(0.8f * tweenTime, delegate
			{
				ActionUtils.Exec(afterRouletteShow, charCtr);
				if (!charCtr.isEnemy)
				{
					StageTutorial.Instance.ShowPlayerRoulette();
					Tutorial2.Instance.ShowPlayerRoulette();
					if (playerRoulette.IsMine())
					{
						EventNotifier<TutorialEvent>.Inst.Notify("ON_SHOW_ROULETTE_MINE");
					}
				}
			}));
		}

		public void ShowTurn(CharacterControl charCtr, bool iEnable, bool iDisableCycle)
		{
		}

		/// <summary>
		/// Shows the roulette of showChar and hides every other roulette in chars.
		/// </summary>
		public void HideRoul(List<CharacterControl> chars, CharacterControl showChar)
		{
			chars.ForEach(delegate(CharacterControl c)
			{
				c.roulette.Show(showChar == c);
			});
		}

		/// <summary>
		/// Only one banner plays: the local player's (which also runs alarmAction), another
		/// player's numbered banner chosen by slot keyframe, or the enemy banner. A border turn
		/// also starts the turn dialog and the dark overlay.
		/// </summary>
		private IEnumerator ShowTurn(TurnUI turnUi)
		{
			if (turnUi.turnAnim.isMine)
			{
				Utils.DoAction(alarmAction);
				turnPlayer.EnableImmediately(0f);
			}
			else if (turnUi.turnAnim.Slot > 0)
			{
				turnPlayerNum.SetKeyFrame(param.playerIdxs[turnUi.turnAnim.Slot]);
				turnPlayerNum.EnableImmediately(0f);
			}
			else if (turnUi.turnAnim.isEnemy)
			{
				turnEnemy.EnableImmediately(0f);
			}
			yield return null;
			if (turnUi.turnAnim.isBorder)
			{
				ShowBorder();
			}
		}

		/// <summary>
		/// Shows the turn dialog for 1.5 seconds. On the first turn after the tutorial is finished,
		/// it then checks for a custom stage tutorial.
		/// </summary>
		public IEnumerator ShowTurnDialog()
		{
			turnBattle.Show(true);
			turnBattle.CheckTurn(info);
			yield return new WaitForSeconds(TutorialService.IsTutorial() ? 1.5f : 1.5f);
			turnBattle.Show(false);
			bool iStart = battle.model.Characters(battle.Mine.team, true, true)[0].CountTurn == 0;
			if (TutorialManager.IsFinishTutorial && iStart)
			{
				OnCheckShowCustomTutorial();
			}
		}

		/// <summary>
		/// Runs only in single battles on a stage that CustomTutorialService accepts. The area's
		/// position among GameDefine.CUSTOM_TURORIAL_AREA's keys selects the tutorial: 0 shows
		/// nothing, 1 uses SINGLE_BATTLE_ITEM, 2 SINGLE_BAD_STATUS and 4 SINGLE_CHOSE_TARGET.
		/// Position 3 shows no dialog now but flags isAreaShowTutorial for the win screen. Any
		/// other area keeps SINGLE_BATTLE_ITEM. The lookups need at least five keys.
		/// </summary>
		private void OnCheckShowCustomTutorial()
		{
			isAreaShowTutorial = false;
			if (battle.model.BattleInfo == BattleType.SINGLE)
			{
				if (battle.mapping.battleViewModel.userStage == null || battle.mapping.battleViewModel.userStage == null)
				{
					return;
				}
				string areaId = battle.mapping.battleViewModel.userStage.AreaId;
				string stageId = battle.mapping.battleViewModel.userStage.StageId;
				if (cutomTutorialService.CheckStageArea(areaId, stageId))
				{
					CustomTutorialType type = CustomTutorialType.SINGLE_BATTLE_ITEM;
					List<string> customTutorialAreaIds = new List<string>(GameDefine.CUSTOM_TURORIAL_AREA.Count);
					customTutorialAreaIds.AddRange(GameDefine.CUSTOM_TURORIAL_AREA.Keys.Cast<string>());
					if (areaId == customTutorialAreaIds[0])
					{
						return;
					}
					if (areaId == customTutorialAreaIds[1])
					{
						type = CustomTutorialType.SINGLE_BATTLE_ITEM;
					}
					else if (areaId == customTutorialAreaIds[2])
					{
						type = CustomTutorialType.SINGLE_BAD_STATUS;
					}
					else if (areaId == customTutorialAreaIds[3])
					{
						isAreaShowTutorial = true;
					}
					else if (areaId == customTutorialAreaIds[4])
					{
						type = CustomTutorialType.SINGLE_CHOSE_TARGET;
					}
					if (!isAreaShowTutorial)
					{
						AppData.MasterCustomTutorial customTutorial = cutomTutorialService.GetCustomTutorial(type);
						if (customTutorial != null)
						{
							bool loadFromStage = false;
							SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CUSTOM_TUTORIAL, null, customTutorial, loadFromStage);
						}
					}
				}
			}
		}

		/// <summary>
		/// Fades the black layer to 50% over param.faceInTime, holds it for param.stayTime (1.5
		/// seconds in tutorials), then fades out over param.faceOutTime. Example: values of 0.3, 1
		/// and 0.3 fade in until 0.3, start fading out at 1.3, and switch the layer off at 1.6.
		/// </summary>
		public void ShowBorder()
		{
			StartCoroutine(ShowTurnDialog());
			Color faceOut = new Color(0f, 0f, 0f, 0f);
			Color faceIn = new Color(0f, 0f, 0f, 0.5f);
			imgBlackLayer.enabled = true;
			imgBlackLayer.color = faceOut;
			RunUtils.AddTo(Run.Lerp(param.faceInTime, delegate(float t)
			{
				imgBlackLayer.color = Color.Lerp(faceOut, faceIn, t);
			}));
			float startBegin = param.faceInTime + (TutorialService.IsTutorial() ? 1.5f : param.stayTime);
			RunUtils.AddTo(Run.After(startBegin, delegate
			{
				RunUtils.AddTo(Run.Lerp(param.faceOutTime, delegate(float t)
				{
					imgBlackLayer.color = Color.Lerp(faceIn, faceOut, t);
				}));
			}));
			RunUtils.AddTo(Run.After(startBegin + param.faceOutTime, delegate
			{
				imgBlackLayer.enabled = false;
			}));
		}

		public void ShowMissBangBefore(CharacterControl character, Turn turn)
		{
			StartCoroutine(ShowMissBangBeforeInternal(character, turn));
		}

		/// <summary>
		/// Flags are computed from the turn as it is before the one-frame wait. The miss animation
		/// plays for normal skills that are not skipped and not blocked by a chaotic, darkness,
		/// sealed or paralysed state, that have a master skill, and whose point range does not fill
		/// co-op, or in any PvP battle.
		/// </summary>
		private IEnumerator ShowMissBangBeforeInternal(CharacterControl character, Turn turn)
		{
			TeamControl teamCtr = battle.teams.TeamOf(turn.info.team);
			int startPoint = turn.rouletteResult.skill.startPoint;
			int endPoint = startPoint + turn.rouletteResult.skill.numPoint;
			bool isMissBang = !turn.iSkip && turn.info.skillType == SkillTypeEnum.Normal && (!teamCtr.team.CoopCheckFull(startPoint, endPoint) || battle.model.BattleInfo == BattleType.PVP) && !turn.isChaotic && !turn.isDarkness && !turn.isSealed && !turn.isParalysed && turn.useSkill.masterSkill != null;
			bool isStopAnim = turn.info.skillType == SkillTypeEnum.Normal && turn.rouletteResult != null && !turn.iSkip;
			int idx = turn.rouletteResult.idxStopAt;
			yield return null;
			if (isMissBang)
			{
				teamCtr.AnimationBangMiss(turn);
			}
			// Stops the animation of the roulette cell where the wheel stopped.
			if (isStopAnim)
			{
				character.roulette.SkillOfPoint(idx).StopAnim();
			}
		}

		public void ShowMissBang(CharacterControl character, Turn turn)
		{
			StartCoroutine(ShowMissBangInternal(character, turn));
		}

		/// <summary>
		/// Unless the item resets the gauge, cells filled by the rainbow skill are cleared from
		/// coopFilled before the co-op bar is redrawn. A turn that fills co-op then plays its sound
		/// and activation.
		/// </summary>
		private IEnumerator ShowMissBangInternal(CharacterControl character, Turn turn)
		{
			yield return null;
			TeamControl teamCtr = battle.teams.TeamOf(turn.info.team);
			if (turn.ItemType != ItemTypeEnum.RESET_GAUGE)
			{
				EffectResult rainBow = turn.RainbowSkill;
				if (rainBow != null)
				{
					for (int k = 0; k < rainBow.FilledRainBow.Count; k++)
					{
						teamCtr.team.coopFilled[rainBow.FilledRainBow[k]] = false;
					}
				}
			}
			teamCtr.UpdateCoopPowerUi();
			yield return null;
			if (turn.iFullCoop)
			{
				soundCoopFull.Play();
				teamCtr.ActiveCoop(turn);
			}
		}

		/// <summary>
		/// Applies only to next-wave turns with characters that avoided a bad status through a
		/// passive skill. After delayStart the allies among them show the passive effect, and
		/// relief is cleared delayEnd after that. The returned time is 0 in every case.
		/// </summary>
		public float ShowStartWaveSkillEffect(float delayStart, float delayEnd, Turn turn)
		{
			if (turn == null || turn.info.type != TurnEnum.NextWave || turn.CharacterMissBadStatusByPassiveSkill.Count == 0)
			{
				return 0f;
			}
			float resultTime = 0f;
			Run.After(delayStart, delegate
			{
				foreach (Character missPassive in turn.CharacterMissBadStatusByPassiveSkill)
				{
					CharacterControl charCtr = battle.teams.CharacterByCode(missPassive.code);
					if (!charCtr.isEnemy)
					{
						charCtr.EffectPassiveSkillB(true, false);
					}
				}
				RemoveEffectRelief(delayEnd);
			});
			return resultTime;
		}

		/// <summary>
		/// Returns the seconds until the turn's effects finish. A turn that unfreezes the acting
		/// skill shows only that and its delayed effects. Otherwise pre-effect time accumulates
		/// first, and the delayed group effects, deaths, revival and relief removal are chained
		/// onto it.
		/// </summary>
		public float ShowSkillEffect(CharacterControl character, Turn turn)
		{
			EffectResult unFreezenResult = null;
			if (turn.effects.Count > 0)
			{
				foreach (EffectResult effectResult in turn.effects)
				{
					// The unfreeze result must target the acting character at the used skill's
					// start point; when several match, the last one wins.
					if (effectResult.UnFrezzeSkill != null && effectResult.target == turn.character && turn.useSkill.startPoint == effectResult.UnFrezzeSkill.startPoint)
					{
						unFreezenResult = effectResult;
					}
				}
			}
			float timeEffects = 0f;
			if (unFreezenResult != null)
			{
				badState.UnFreezenEffects(unFreezenResult, timeEffects);
				// Delayed effects are skipped while the character has a preparation reaction that
				// disables the cycle.
				if (turn.character.PreparationReaction == null || turn.character.PreparationReaction.DisableCycle == 0L)
				{
					timeEffects = ShowSkillEffectDelayed(timeEffects, turn);
				}
				return timeEffects;
			}
			// For a non-lithograph, non-skipped turn without full co-op (or any turn in PvP), a
			// normal skill not blocked by a status or sleep shows the attack power effect for
			// enemies or the cut-in for allies. That adds 1.1 seconds for enemies and 0.8 for
			// allies; a miss adds 0.5 instead. Sudden death turns add nothing here.
			if (turn.ItemType != ItemTypeEnum.LITHOGRAPH && !turn.iSkip)
			{
				if (!turn.iFullCoop || battle.model.BattleInfo == BattleType.PVP)
				{
					if (turn.info.skillType == SkillTypeEnum.Normal && !turn.isChaotic && !turn.isDarkness && !turn.isSealed && !turn.isParalysed && !character.roulette.isSleep)
					{
						timeEffects += ((character.isEnemy || turn.ItemType != ItemTypeEnum.SURPRISED_STATUS) ? 0f : 0f);
						if (!turn.IsMiss)
						{
							if (turn.ItemType != ItemTypeEnum.SUDDEN_DEATH)
							{
								if (character.isEnemy)
								{
									// Enemy attacks also show the passive effect on allies that
									// avoided a bad status through a passive skill.
									foreach (Character missBadState in turn.CharacterMissBadStatusByPassiveSkill)
									{
										CharacterControl charCtr = battle.teams.CharacterByCode(missBadState.code);
										if (!charCtr.isEnemy)
										{
											charCtr.EffectPassiveSkillB(true, false);
										}
									}
								}
								RunUtils.AddTo(Run.After(timeEffects, delegate
								{
									if (character.isEnemy)
									{
										string animationAttackPow = BattleService.GetSkillPowEffectAnimationId(turn.rouletteResult.skill.masterSkill);
										AssetBundleManager.Instance.LoadPrefab(animationAttackPow, delegate(GameObject prefab)
										{
											character.gameMonster.SetAttackPow(prefab);
											character.gameMonster.ShowAttackPow();
										}, this);
									}
									else
									{
										battle.battleUI.ShowCutIn(character, turn.rouletteResult.skill.masterSkill);
									}
								}));
								timeEffects += (character.isEnemy ? 1.1f : 0.8f);
							}
						}
						else
						{
							timeEffects += 0.5f;
						}
					}
					// Paralysis shakes the roulette for 0.5 seconds and adds 2 seconds.
					if (turn.isParalysed)
					{
						LeanTween.moveLocal(character.roulette.gameObject, Vector3.one * 30f, 0.5f).setEase(LeanTweenType.easeShake);
						timeEffects += 2f;
					}
				}
				else if (turn.rouletteResult == null)
				{
					// With full co-op outside PvP and no roulette result, 1 second is allowed.
					timeEffects += 1f;
				}
			}
			else if (turn.rouletteResult == null)
			{
				// Lithograph or skipped turns without a roulette result also wait 1 second.
				timeEffects += 1f;
			}
			if (turn.character.PreparationReaction == null || turn.character.PreparationReaction.DisableCycle == 0L)
			{
				timeEffects = ShowSkillEffectDelayed(timeEffects, turn);
			}
			// Deaths and revival are placed after the effect timeline; each returns its own
			// length, so the sum is the turn's total.
			timeEffects += CheckDieAll(GetAllCharControls(), timeEffects);
			timeEffects += ShowCharacterRevival(turn, timeEffects);
			RemoveEffectRelief(timeEffects);
			return timeEffects;
		}

		/// <summary>
		/// After delay, turns off the relief passive effect on every non-null team 0 control.
		/// </summary>
		private void RemoveEffectRelief(float delay)
		{
			RunUtil.RunAfter(this, delay, delegate
			{
				List<CharacterControl> characters = battle.teams[0].characters;
				foreach (CharacterControl cc in characters)
				{
					if (cc != null)
					{
						cc.EffectPassiveSkillB(false, true);
					}
				}
			});
		}

		/// <summary>
		/// Team 0 first, then team 1; CheckDieAll handles enemies and allies in this list order.
		/// </summary>
		private List<CharacterControl> GetAllCharControls()
		{
			List<CharacterControl> list = new List<CharacterControl>();
			list.AddRange(battle.teams[0].characters);
			list.AddRange(battle.teams[1].characters);
			return list;
		}

		/// <summary>
		/// Fever turns use the fever animation; otherwise the animation depends on whether the
		/// acting team is not the player's.
		/// </summary>
		private string GetSkillEffectResultAnimationId(Turn turn, EffectGroup skillEffectResult)
		{
			if (turn.info.type == TurnEnum.Fever)
			{
				return skillEffectResult.GetFeverAnimationId();
			}
			return skillEffectResult.GetAnimationId(turn.info.team != battle.Mine.team);
		}

		/// <summary>
		/// Without preloadCallBack, shows the effects now and returns their end time. With it, the
		/// turn's animation ids are loaded first (duplicates and empty ids dropped, attack groups
		/// dropped for summons), the effects start when loading completes, and the callback
		/// receives their end time plus the load duration. In that case the return value is just
		/// delayTime. Example: a 0.4 second load and an end time of 3.2 give 3.6.
		/// </summary>
		public float ShowSkillEffectDelayed(float delayTime, Turn turn, bool isSummonMonster = false, Action<float> preloadCallBack = null)
		{
			if (preloadCallBack != null)
			{
				List<string> resourceIds = new List<string>();
				List<string> downloadIds = new List<string>();
				List<EffectGroup> groupEffect = BattleService.getGroupEffect(turn, false);
				foreach (EffectGroup effectGroup in groupEffect)
				{
					string skillEffectResultAnimationId = GetSkillEffectResultAnimationId(turn, effectGroup);
					if (!string.IsNullOrEmpty(skillEffectResultAnimationId) && !resourceIds.Contains(skillEffectResultAnimationId) && (!isSummonMonster || !effectGroup.IsAttack()))
					{
						resourceIds.Add(skillEffectResultAnimationId);
					}
				}
				float loadResTimeStart = Time.time;
				Action loadCompelete = delegate
				{
					preloadCallBack(_ShowSkillEffectDelayed(delayTime, turn, isSummonMonster) + (Time.time - loadResTimeStart));
				};
				AssetBundleManager.Instance.LoadResources(resourceIds, downloadIds, delegate
				{
					ActionUtils.Exec(loadCompelete);
				});
				return delayTime;
			}
			return _ShowSkillEffectDelayed(delayTime, turn, isSummonMonster);
		}

		/// <summary>
		/// Chains every non-skipped effect group on one timeline, then miss texts, skill speed,
		/// passives, chaotic and burn damage, revival and own-team passives. Returns the time at
		/// which all of it ends.
		/// </summary>
		private float _ShowSkillEffectDelayed(float delayTime, Turn turn, bool isSummonMonster)
		{
			CharacterControl charactControl = battle.teams.CharacterByCode(turn.character.code);
			float startTime = delayTime;
			List<EffectGroup> groupEffect = BattleService.getGroupEffect(turn, true);
			List<Character> charactersRemoveStateEffect = new List<Character>(turn.RemoveStateEffect);
			int lastSkillEffectIndexAddState = -1;
			// Only the last group with an active add-state effect shows the active bad-state
			// effect, so it plays once per turn.
			for (int k = groupEffect.Count - 1; k >= 0; k--)
			{
				if (groupEffect[k].IsAddStateActive())
				{
					lastSkillEffectIndexAddState = k;
					break;
				}
			}
			for (int i = 0; i < groupEffect.Count; i++)
			{
				EffectGroup skillEffectResult = groupEffect[i];
				if (skillEffectResult.IsSkip)
				{
					continue;
				}
				bool isChangeCameraParent;
				delayTime = ShowSkillEffectGroup(turn, skillEffectResult, isSummonMonster, delayTime, charactersRemoveStateEffect, i == lastSkillEffectIndexAddState, out isChangeCameraParent, null);
			}
			// Records the targets and criticals of attack groups in the battle result; any
			// exception here is swallowed so the display continues.
			try
			{
				int totalTarget = 0;
				int totalCritical = 0;
				for (int j = 0; j < groupEffect.Count; j++)
				{
					EffectGroup efGroup = groupEffect[j];
					if (!efGroup.IsSkip && efGroup.IsAttack())
					{
						totalTarget += efGroup.listEffectResult.Count;
						totalCritical += efGroup.numCritical();
					}
				}
				KeyValuePair<int, int> keyValuePair = new KeyValuePair<int, int>(totalTarget, totalCritical);
				battle.model.BattleResult.listTurnCritCheck.Add(keyValuePair);
			}
			catch (Exception)
			{
			}
			float maxTime = 0f;
			Dictionary<string, object> showedMiss = new Dictionary<string, object>();
			// When the actor is an enemy, every passive-skill miss is shown; when the actor has no
			// control, only allied ones are shown. Codes shown here are not repeated among the
			// plain bad-status misses below, and the longest miss text extends the timeline.
			if (charactControl != null && charactControl.isEnemy)
			{
				foreach (Character missBadStatus in turn.CharacterMissBadStatusByPassiveSkill)
				{
					CharacterControl charCtrBadState = battle.teams.CharacterByCode(missBadStatus.code);
					float missTime = charCtrBadState.ShowMissText(delayTime, true);
					if (missTime > maxTime)
					{
						maxTime = missTime;
					}
					if (!showedMiss.ContainsKey(missBadStatus.code))
					{
						showedMiss.Add(missBadStatus.code, null);
					}
				}
			}
			else if (charactControl == null)
			{
				foreach (Character missBadStatus in turn.CharacterMissBadStatusByPassiveSkill)
				{
					CharacterControl charCtrBadState = battle.teams.CharacterByCode(missBadStatus.code);
					if (!(charCtrBadState == null) && !charCtrBadState.isEnemy)
					{
						float missTime = charCtrBadState.ShowMissText(delayTime, true);
						if (missTime > maxTime)
						{
							maxTime = missTime;
						}
						if (!showedMiss.ContainsKey(missBadStatus.code))
						{
							showedMiss.Add(missBadStatus.code, null);
						}
					}
				}
			}
			foreach (Character badState in turn.CharacterMissBadStatus)
			{
				if (!showedMiss.ContainsKey(badState.code))
				{
					CharacterControl charCtrBadState = battle.teams.CharacterByCode(badState.code);
					float missTime = charCtrBadState.ShowMissText(delayTime, false);
					if (missTime > maxTime)
					{
						maxTime = missTime;
					}
				}
			}
			delayTime += maxTime;
			float endTime = delayTime;
			// Game time runs at SkillSpeed from startTime until the group effects and miss texts
			// end, then returns to BattleSpeed.
			RunUtil.RunAfter(this, startTime, delegate
			{
				SceneManager.Instance.TimeScale(true, AppData.GameSetting.SkillSpeed);
				RunUtil.RunAfter(this, endTime - startTime, delegate
				{
					SceneManager.Instance.TimeScale(true, AppData.GameSetting.BattleSpeed);
				});
			});
            // Passives of the team opposing the actor come first; the actor's own team's passives
            // come last, after revival.
            TeamEnum enemyTeam = turn.info.team.EnemyTeam();
			delayTime += CheckTeamPassiveEffects(turn, enemyTeam, delayTime);
			// Negative chaotic damage hits the actor itself, with 1 second added before the damage
			// and 1.5 seconds after it.
			if (turn.ChaoticDamage < 0)
			{
				delayTime += 1f;
				charactControl.ChangeHP(turn.ChaoticDamage, delayTime);
				charactControl.DamageEffect(-turn.ChaoticDamage, 2f, true, false, delayTime);
				delayTime += 1.5f;
			}
			// Burn damage shows only for a burned actor whose BURN result came from no skill
			// effect and removes no state.
			if (charactControl != null && charactControl.character.StatusList.Any((State item) => item.masterStateEffect.StatusType == StatusTypeEnum.BURNED))
			{
				EffectResult stateEffect = turn.effects.FirstOrDefault((EffectResult s) => s.ResultType == ResultTypeEnum.BURN);
				if (stateEffect != null && stateEffect.skillEffect == null && stateEffect.removeStateType.Count == 0)
				{
					charactControl.roulette.EffectBurn(delayTime);
					charactControl.ChangeHP(turn.BurnDamage, delayTime);
					charactControl.DamageEffect(-turn.BurnDamage, stateEffect.resistanceAttribute, true, false, delayTime);
					delayTime += 1.5f;
				}
			}
			delayTime += battle.Revival(delayTime);
			delayTime += CheckTeamPassiveEffects(turn, turn.info.team, delayTime);
			return delayTime;
		}

		/// <summary>
		/// Shows one effect group and returns the time it is fully revealed. Damage lands 0.5
		/// seconds before the animation ends (timeDamage), and the group then waits for the longest
		/// reveal among its targets, criticals and removed states. isChangeCamera reports whether
		/// the camera moved.
		/// </summary>
		private float ShowSkillEffectGroup(Turn turn, EffectGroup skillEffectResult, bool isSummonMonster, float delayTime, List<Character> charactersRemoveStateEffect, bool showAddStateActive, out bool isChangeCamera, Action onFinish)
		{
			isChangeCamera = false;
			TeamControl teamCtr = battle.teams.TeamOf(turn.info.team);
			float effectTime = 0f;
			SkillEffect prefabSkillEffect = null;
			Transform targetEffect = null;
			List<Transform> allTargets = new List<Transform>();
			// AOE effects gather every target's effect transform. The first result's target
			// decides single-target placement and the enemy checks.
			bool isAOE = skillEffectResult.IsAOE();
			bool isFever = turn.info.type == TurnEnum.Fever;
			EffectResult firstEffectResult = skillEffectResult.listEffectResult[0];
			CharacterControl charTarget = battle.teams.CharacterByCode(firstEffectResult.target.code);
			if (isAOE)
			{
				foreach (EffectResult item in skillEffectResult.listEffectResult)
				{
					CharacterControl target = battle.teams.CharacterByCode(item.target.code);
					allTargets.Add(target.GetAttackEffectTransform());
				}
			}
			string animationId = string.Empty;
			string soundId = string.Empty;
			// Normal animations are used unless memory is low, the acting team is the player's,
			// and the effect is not exempt from safe mode. In that case parameter changes and
			// add-state effects show nothing, and other effects fall back to a default from the
			// app settings.
			if (!DeviceHelper.memoryWarning || !(turn.info.team == battle.MyTeam())  || BattleService.IsIgnoreSafeMode(skillEffectResult.effect))
			{
				animationId = GetSkillEffectResultAnimationId(turn, skillEffectResult);
			}
			else if (skillEffectResult.effect.EffectType != EffectTypeEnum.CHANGE_PARAMETER && skillEffectResult.effect.EffectType != EffectTypeEnum.ADD_STATE_EFFECT)
			{
				List<AppData.MasterAppSetting.Animation> defaultSkillEffectList = CRUDFactory.GetCRUDByModel<AppData.MasterAppSetting>().FindOne().DefaultSkillEffectList;
				AppData.MasterAppSetting.Animation animation = defaultSkillEffectList.First();
				// The default is the first entry of the matching category (AOE or UNIT), else the
				// first entry. When entries match the effect's attribute, the same search runs
				// among them instead. For a single-target water effect, the first water UNIT entry
				// wins, else the first water entry.
				for (int k = 0; k < defaultSkillEffectList.Count; k++)
				{
					if (isAOE)
					{
						if (defaultSkillEffectList[k].CategoryType == AnimationTypeEnum.AOE)
						{
							animation = defaultSkillEffectList[k];
							break;
						}
					}
					else if (defaultSkillEffectList[k].CategoryType == AnimationTypeEnum.UNIT)
					{
						animation = defaultSkillEffectList[k];
						break;
					}
				}
				List<AppData.MasterAppSetting.Animation> list = new List<AppData.MasterAppSetting.Animation>();
				for (int j = 0; j < defaultSkillEffectList.Count; j++)
				{
					if (defaultSkillEffectList[j].AttributeType == skillEffectResult.effect.AttributeType)
					{
						list.Add(defaultSkillEffectList[j]);
					}
				}
				if (list.Count > 0)
				{
					animation = list.First();
					for (int l = 0; l < list.Count; l++)
					{
						if (isAOE)
						{
							if (list[l].CategoryType == AnimationTypeEnum.AOE)
							{
								animation = list[l];
								break;
							}
						}
						else if (list[l].CategoryType == AnimationTypeEnum.UNIT)
						{
							animation = list[l];
							break;
						}
					}
				}
				animationId = animation.AnimationId.ToString();
				soundId = animation.SoundId;
			}
			if (!string.IsNullOrEmpty(animationId))
			{
				GameObject prefab = null;
				// The prefab is used only if LoadPrefab calls back before it returns. Otherwise
				// prefabSkillEffect stays null, no animation is shown, and effectTime stays 0.
				// Summons skip attack animations.
				if (!isSummonMonster || !skillEffectResult.IsAttack())
				{
					Action<GameObject> cb = delegate(GameObject obj)
					{
						prefab = obj;
					};
					AssetBundleManager.Instance.LoadPrefab(animationId,cb, this);
				}
				if (prefab != null)
				{
					prefabSkillEffect = prefab.GetComponent<SkillEffect>();
					effectTime = prefabSkillEffect.GetTotalEffectTime(allTargets.Count);
				}
			}
			// AOE effects on enemies centre on the focus enemy and AOE effects on allies on the
			// monster panel; resetting all parameters also centres on the panel.
			if (isAOE)
			{
				targetEffect = (charTarget.isEnemy ? GetFocusEnemy().GetAttackEffectTransform() : monsterPanel.transform);
			}
			else
			{
				targetEffect = charTarget.GetAttackEffectTransform();
			}
			if (skillEffectResult.IsResetParameterAll())
			{
				targetEffect = monsterPanel.transform;
			}
			bool hasCamera = false;
			if (prefabSkillEffect != null)
			{
				hasCamera = prefabSkillEffect.HasCamera();
				// A sound from the safe-mode default replaces the group's sound; fever shows use
				// no group sound.
				string effectSoundId = (isFever ? null : skillEffectResult.GetSoundId());
				if (!string.IsNullOrEmpty(soundId))
				{
					effectSoundId = soundId;
				}
				// isChangeCamera is false on entry, so the camera is focused only for
				// single-target, non-fever effects on an enemy when the prefab has no camera of
				// its own; this adds 0.15 seconds.
				if (!isFever && !hasCamera && (isChangeCamera || !isAOE) && charTarget.isEnemy)
				{
					hasCamera = true;
					delayTime += FocusCamera(delayTime, charTarget);
				}
				RunUtils.AddTo(Run.After(delayTime, delegate
				{
					if (prefabSkillEffect != null)
					{
						ReferSingleton<GameController>.Instance.ShowSkillEffect(battle, prefabSkillEffect.gameObject, targetEffect, allTargets.ToArray(), effectSoundId, isFever, skillEffectResult.effect);
					}
					ReferSingleton<GameController>.Instance.HideTarget(effectTime);
				}));
			}
			// For enemy-team skills that add a status, each distinct status is shown on all
			// matching targets one after another. The first status takes 2 seconds when there are
			// several targets; every other status takes 1.5 seconds.
			if (turn.character.team == TeamExt.EnemyTeam(battle.Mine.team) && turn.useSkill != null && turn.useSkill.masterSkill.IsAddStatus)
			{
				IEnumerable<EffectResult> skillEffect = from s in skillEffectResult.listEffectResult
					where s.skill == turn.useSkill.masterSkill
					select s;
				List<StatusTypeEnum> listStatus = (from s in skillEffect
					select s.skillEffect.MasterAddStateEffect.StatusType).Distinct().ToList();
				int idx = 0;
				foreach (StatusTypeEnum status in listStatus)
				{
					idx++;
					RunUtils.AddTo(Run.After(delayTime, delegate
					{
						foreach (EffectResult item in skillEffect)
						{
							CharacterControl tempChar = battle.teams.CharacterByCode(item.target.code);
							tempChar.ShowBadStateEffect(status);
						}
					}));
					delayTime += ((idx == 1 && skillEffect.Count() > 1) ? 2f : 1.5f);
				}
			}
			// Example: a delay of 1 and an effect of 2 seconds put damage at 2.5. With a normal
			// target reveal of 0.7, the group ends at 3.2.
			float skillEffectTime = 0.5f;
			float timeDamage = delayTime + effectTime - skillEffectTime;
			float revealTime = skillEffectTime;
			foreach (EffectResult result in skillEffectResult.listEffectResult)
			{
				if (result.IsSkipShowEffect)
				{
					continue;
				}
				CharacterControl ch = battle.teams.CharacterByCode(result.target.code);
				float t = CheckActiveEffect(result, ch, timeDamage, isFever);
				if (revealTime < t)
				{
					revealTime = t;
				}
				// A target listed in charactersRemoveStateEffect shows its removed-status text
				// once. It is then taken off the shared list so later groups skip it.
				if (!isFever && result.skillEffect.EffectType == EffectTypeEnum.REMOVE_STATE_EFFECT && charactersRemoveStateEffect.Contains(result.target))
				{
					charactersRemoveStateEffect.Remove(result.target);
					RunUtils.AddTo(Run.After(timeDamage, ch.RemoveBadStatusTextEffect));
					if (revealTime < 1.5f)
					{
						revealTime = 1.5f;
					}
				}
			}
			if (!isFever && skillEffectResult.IsCritical())
			{
				float criticalTime = ShowCritical(timeDamage, turn, teamCtr);
				if (revealTime < criticalTime)
				{
					revealTime = criticalTime;
				}
			}
			delayTime = timeDamage + revealTime;
			bool isChangeCameraParent = false;
			// Passive bad-state time is added after the reveal. showAddStateActive adds the active
			// bad effect for the last add-state group.
			delayTime += badState.ShowBadStatePassive(skillEffectResult, out isChangeCameraParent, delayTime);
			if (hasCamera || isChangeCameraParent)
			{
				isChangeCamera = true;
			}
			if (showAddStateActive)
			{
				delayTime += badState.ActiveSkillBadEffect(turn, out isChangeCameraParent, delayTime);
				if (isChangeCameraParent)
				{
					isChangeCamera = true;
				}
			}
			return delayTime;
		}

		/// <summary>
		/// Moves the camera onto the target after delayTime and returns the 0.15 second move.
		/// </summary>
		private float FocusCamera(float delayTime, CharacterControl target)
		{
			RunUtils.AddTo(Run.After(delayTime, delegate
			{
				ReferSingleton<GameController>.Instance.camPath.MoveToLookTarget(target.gameMonster.GetTargetPositionToFocus(), 0.15f);
			}));
			return 0.15f;
		}

		/// <summary>
		/// Shows the critical banner after delayTime and one frame later shakes the camera if
		/// configured. It plays the received or invoked critical sound depending on whether the
		/// acting team is the player's, and returns 1.5.
		/// </summary>
		private float ShowCritical(float delayTime, Turn turn, TeamControl teamCtr)
		{
			RunUtils.AddTo(Run.After(delayTime, delegate
			{
				teamCtr.critical.goCritical.Enabled();
				Utils.AfterFrame(1, delegate
				{
					if (teamCtr.critical.iSnake)
					{
						ReferSingleton<GameController>.Instance.camPath.Shake(teamCtr.critical.snakeValue);
					}
					SoundManager._Instance.PlaySFX((turn.info.team != battle.model.Mine.team) ? SoundTypeEnum.BE_CRITICAL : SoundTypeEnum.INVOKE_CRITICAL);
				});
			}));
			return 1.5f;
		}

		/// <summary>
		/// Fever effects start 0.05 seconds in.
		/// </summary>
		public float ShowFeverEffect(Turn turn)
		{
			return ShowSkillEffectDelayed(0.05f, turn);
		}

		/// <summary>
		/// Shows deaths for the characters that BattleLogic reports dead for this turn and returns
		/// how long that takes.
		/// </summary>
		public float ShowFeverEnd(Turn turn)
		{
			List<CharacterControl> dieReferActions = battle.teams.Characters(BattleLogic.GetCharacterDie(turn));
			return ShowCharacterDie(dieReferActions);
		}

		public void ShowSummonMonsterSkill(Turn turn, string summonAnimationId, Action<float> summonAnimCallback, Action<float> loadResourceCallBack)
		{
			StartCoroutine(ShowSummonMonsterSkillCo(turn, summonAnimationId, summonAnimCallback, loadResourceCallBack));
		}

		/// <summary>
		/// The summon animation runs first; its length goes to summonAnimCallback and becomes the
		/// start time of the skill effects, which are preloaded without attack animations.
		/// loadResourceCallBack receives the total time including deaths.
		/// </summary>
		private IEnumerator ShowSummonMonsterSkillCo(Turn turn, string summonAnimationId, Action<float> summonAnimCallback, Action<float> loadResourceCallBack)
		{
			float delayTime = ShowEffectAnimation(summonAnimationId);
			ActionUtils.Exec(summonAnimCallback, delayTime);
			yield return null;
			delayTime = ShowSkillEffectDelayed(delayTime, turn, true, delegate(float timeFinish)
			{
				delayTime = timeFinish;
				List<CharacterControl> list = battle.teams.Characters(BattleLogic.GetCharacterDie(turn));
				ActionUtils.Exec(loadResourceCallBack, delayTime += ShowCharacterDie(list, delayTime));
			});
		}

		/// <summary>
		/// Without a summon entry, the animation id is empty and level and attack are both 1. The
		/// turn's character is replaced by a summoned Character of the acting team before the show
		/// runs. If the prefab does not load within 10 seconds, an error is shown and the show runs
		/// anyway. loadCompelete is then null, so a late load callback passes null to
		/// ActionUtils.Exec; a load in time aborts the timeout.
		/// </summary>
		public void CallSummon(AppData.MasterSummonMonster summonMonster, Turn turn, Action<float> summonAnimCallback, Action<float> loadAnimationCallBack)
		{
			string animationId = ((summonMonster != null) ? summonMonster.SummonAnimationId : string.Empty);
			int lv = ((summonMonster != null) ? summonMonster.Level : 1);
			int atk = ((summonMonster != null) ? summonMonster.Attack : 1);
			Action loadCompelete = delegate
			{
				turn.character = new Character
				{
					Level = lv,
					Atk = atk,
					team = turn.info.team
				};
				try
				{
					ShowSummonMonsterSkill(turn, animationId, summonAnimCallback, loadAnimationCallBack);
                }
                catch (Exception e)
                {
                    Run.ShowMsgError("Battle", e);
                }
			};
			Run r = RunUtils.AddTo(Run.After(10f, delegate
			{
				Run.ShowMsgError("Battle", "LoadResources CallSummon TimeOut 10s AnimID => " + animationId);
				ActionUtils.Exec(loadCompelete);
				loadCompelete = null;
			}));
			Logger.LogMe("Begin loading Prefab summon");
			AssetBundleManager.Instance.LoadPrefab(animationId, delegate(GameObject _summonAnimation)
			{
				RunUtils.AbortSafe(r);
				ActionUtils.Exec(loadCompelete);
			}, this);
		}

		/// <summary>
		/// Preloads the turn's effects, then adds the death time and passes the total to preload;
		/// the method returns nothing itself.
		/// </summary>
		public void ShowSpecialSkill(CharacterControl character, Turn turn, Action<float> preload)
		{
			ShowSkillEffectDelayed(0f, turn, false, delegate(float t)
			{
				float realTime = t;
				List<CharacterControl> list = battle.teams.Characters(BattleLogic.GetCharacterDie(turn));
				realTime += ShowCharacterDie(list, realTime);
				preload(realTime);
			});
		}

		/// <summary>
		/// Tracks time spent on auto. Turning it on stores a timestamp; turning it off adds the
		/// elapsed span to BattleResult.AutoDuration, recording 20000 for any span above 300000.
		/// For example, on at 1000 and off at 61000 adds 60000. While auto is on, the stop button
		/// is disabled.
		/// </summary>
		private void OnChangeAuto()
		{
			isAutoOn = autoToggle.IsOn;
			preAutoSelect = isAutoOn;
			if (isAutoOn)
			{
				battle.model.StartAutoDate = TimeHelper.CurrentTimeStamp();
			}
			else if (battle.model.StartAutoDate != 0L)
			{
				long duration = TimeHelper.CurrentTimeStamp() - battle.model.StartAutoDate;
				if (duration > 300000L)
				{
					duration = 20000L;
				}
				battle.model.BattleResult.AutoDuration += duration;
				battle.model.StartAutoDate = 0L;
			}
			if (onActiveAuto != null)
			{
				onActiveAuto(isAutoOn);
			}
			if (triggerClickAuto != null)
			{
				triggerClickAuto();
				triggerClickAuto = null;
			}
			playerRoulette.EnableStop(!isAutoOn);
		}

		/// <summary>
		/// The effect starts after delayTime; callers are told to wait 1.5 seconds.
		/// </summary>
		public float EffectPassiveBegin(float delayTime = 0f)
		{
			RunUtils.AddTo(Run.After(delayTime, delegate
			{
				if (passiveBeginEffect != null)
				{
					passiveBeginEffect.Enabled();
				}
			}));
			return 1.5f;
		}

		/// <summary>
		/// Plays the HP item effect or the general item effect after delayTime and returns 1.5.
		/// </summary>
		public float EffectMonsterItemBegin(float delayTime = 0f, bool isHpItem = false)
		{
			if (isHpItem)
			{
				RunUtils.AddTo(Run.After(delayTime, delegate
				{
					effectActiveMonsterItemHP.Enabled();
				}));
			}
			else
			{
				RunUtils.AddTo(Run.After(delayTime, delegate
				{
					effectActiveMonsterItem.Enabled();
				}));
			}
			return 1.5f;
		}

		/// <summary>
		/// ATK, DEF and SPD map to buffs and the value is passed on unchanged; other parameters do
		/// nothing.
		/// </summary>
		private void ChangeParameter(CharacterControl targetCharacterCtr, ParameterEnum paramType, int value)
		{
			switch (paramType)
			{
			case ParameterEnum.ATK:
				targetCharacterCtr.BuffOrDebuff(BuffType.ATK, value);
				break;
			case ParameterEnum.DEF:
				targetCharacterCtr.BuffOrDebuff(BuffType.DEF, value);
				break;
			case ParameterEnum.SPD:
				targetCharacterCtr.BuffOrDebuff(BuffType.SPD, value);
				break;
			}
		}

		/// <summary>
		/// Same mapping for the passive ParameterTypeEnum.
		/// </summary>
		private void ChangeParameter2(CharacterControl targetCharacterCtr, ParameterTypeEnum paramType, int value)
		{
			switch (paramType)
			{
			case ParameterTypeEnum.ATK:
				targetCharacterCtr.BuffOrDebuff(BuffType.ATK, value);
				break;
			case ParameterTypeEnum.DEF:
				targetCharacterCtr.BuffOrDebuff(BuffType.DEF, value);
				break;
			case ParameterTypeEnum.SPD:
				targetCharacterCtr.BuffOrDebuff(BuffType.SPD, value);
				break;
			}
		}

		/// <summary>
		/// Applies one target result and returns how long to wait for it. Passive-skill results
		/// start 0.5 seconds later and add those 0.5 seconds to the result.
		/// </summary>
		private float CheckActiveEffect(EffectResult effectResult, CharacterControl targetCharacterCtr, float delayTime = 0f, bool isFever = false)
		{
			float shownResult = 0f;
			float delayStart = 0.5f;
			if (effectResult.ResultType != ResultTypeEnum.PASSIVE_SKILL)
			{
				delayStart = 0f;
			}
			delayTime += delayStart;
			AppData.MasterSkillEffect masterSkillEffect = effectResult.skillEffect;
			EffectTypeEnum effectType = masterSkillEffect.EffectType;
			// The damage path covers attack effects, damaging preparation reactions (DAMAGE_ALLIES
			// or no extra type), all fever results and negative HP passives. Boss targets and
			// passives take 1.5 seconds, others 0.7. Enemies outside fever add their die time,
			// which is 0 while they live. Example: a non-boss enemy brought to 0 HP at delay 2
			// returns 0.7 plus its die time, and its death starts at 2.7.
			if (masterSkillEffect.IsAtkEffect || (effectType == EffectTypeEnum.REACTION_PREPARATION && (masterSkillEffect.ExtraEffectType == ExtraEffectTypeEnum.DAMAGE_ALLIES || masterSkillEffect.ExtraEffectType == default(ExtraEffectTypeEnum)) ) || isFever || (effectResult.ResultType == ResultTypeEnum.PASSIVE_SKILL && effectResult.parameter == ParameterEnum.HP && effectResult.value < 0))
			{
				if (!effectResult.skipShowDamage)
				{
					targetCharacterCtr.ChangeHP(effectResult.value, delayTime, isFever);
					targetCharacterCtr.DamageEffect(-effectResult.value, effectResult.resistanceAttribute, effectResult.isCritical, isFever, delayTime);
					shownResult = (targetCharacterCtr.character.IsBoss || effectResult.ResultType == ResultTypeEnum.PASSIVE_SKILL) ? 1.5f : 0.7f;
					if (targetCharacterCtr.isEnemy && !isFever)
					{
						shownResult += CheckEnemyDie(targetCharacterCtr.CurrentHP, targetCharacterCtr, delayTime + shownResult);
					}
				}
			}
			else if (effectType == EffectTypeEnum.CHANGE_PARAMETER || (effectType == EffectTypeEnum.REACTION_PREPARATION && masterSkillEffect.ExtraEffectType == ExtraEffectTypeEnum.EFFECT_PARAM_RANK_TYPE))
			{
				ParameterEnum paramType = effectResult.parameter;
				int value = (int)effectResult.value;
				RunUtils.AddTo(Run.After(delayTime, delegate
				{
					ChangeParameter(targetCharacterCtr, paramType, value);
				}));
				shownResult = 1.5f;
			}
			else if (effectType == EffectTypeEnum.RECOVERY)
			{
				// Recovery from active skills is shown 1 second earlier and without a plus sign;
				// passive recovery keeps the plus sign. Both return 2.5.
				float timeDelay = 0f;
				bool isPlusSign = true;
				if (effectResult.ResultType != ResultTypeEnum.PASSIVE_SKILL)
				{
					timeDelay = 1f;
					isPlusSign = false;
				}
				targetCharacterCtr.ChangeHP(effectResult.value, delayTime - timeDelay);
				targetCharacterCtr.HpUpEffect(RecoveryTypeEnum.FIXED, effectResult.value, isPlusSign, delayTime - timeDelay);
				shownResult = 2.5f;
			}
			else if (effectType == EffectTypeEnum.CHANGE_CRITICAL)
			{
				int criticalValue = (int)effectResult.value;
				RunUtils.AddTo(Run.After(delayTime, delegate
				{
					targetCharacterCtr.BuffOrDebuff(BuffType.CRIT, criticalValue);
				}));
				shownResult = 1.5f;
			}
			shownResult += delayStart;
			return shownResult;
		}

		/// <summary>
		/// Rank and critical changes apply after delayTime and take 1.5 seconds. An HP recovery
		/// item heals the converted amount with no added wait, and relief passives only switch on
		/// their effect.
		/// </summary>
		public float CheckPassiveEffect(float delayTime, PassiveEffectResult passiveEffectResult, CharacterControl targetCharacterCtr)
		{
			AppData.MasterPassiveEffect masterPassiveEffect = passiveEffectResult.passiveEffect;
			PassiveEffectTypeEnum passiveEffectType = masterPassiveEffect.EffectType;
			float shownResult = 0f;
			if (passiveEffectType == PassiveEffectTypeEnum.CHANGE_RANK_PARAMETER)
			{
				ParameterTypeEnum paramType = masterPassiveEffect.ParameterType;
				int paramValue = masterPassiveEffect.ParameterValue;
				RunUtils.AddTo(Run.After(delayTime, delegate
				{
					ChangeParameter2(targetCharacterCtr, paramType, paramValue);
				}));
				shownResult = 1.5f;
			}
			else if (passiveEffectType == PassiveEffectTypeEnum.CHANGE_CRITICAL)
			{
				int criticalValue = masterPassiveEffect.CriticalValue;
				RunUtils.AddTo(Run.After(delayTime, delegate
				{
					targetCharacterCtr.BuffOrDebuff(BuffType.CRIT, criticalValue);
				}));
				shownResult = 1.5f;
			}
			else if (passiveEffectType == PassiveEffectTypeEnum.HP_RECOVERY && passiveEffectResult.MonsterItem != null)
			{
				long hpReceive = targetCharacterCtr.ConvertHp(masterPassiveEffect.Recovery, masterPassiveEffect.RecoveryType);
				targetCharacterCtr.ChangeHP(hpReceive, delayTime);
				targetCharacterCtr.HpUpEffect(RecoveryTypeEnum.FIXED, hpReceive, true, delayTime, true);
				shownResult = 0f;
			}
			else if (passiveEffectType == PassiveEffectTypeEnum.ATTRIBUTE_RELIEF || passiveEffectType == PassiveEffectTypeEnum.CLASS_RELIEF || passiveEffectType == PassiveEffectTypeEnum.MONSTER_RELIEF)
			{
				targetCharacterCtr.EffectPassiveSkillB(true, true);
			}
			return shownResult;
		}

		/// <summary>
		/// Shows the PRE passive groups for one team (TeamEnum.None keeps all of them) and returns
		/// their time. For a team that is not acting, the relief variant of the list is used.
		/// Groups run in sequence, each taking the longest of its results.
		/// </summary>
		public float CheckTeamPassiveEffects(Turn turn, TeamEnum team, float delayTime = 0f)
		{
			float shownResult = 0f;
			bool showedHpItem = false;
			List<PassiveEffectGroup> list = BattleService.GetGroupPassiveEffect(turn, false, PassiveResultTypeEnum.PRE, false);
			if (turn.info.team != team)
			{
				list = BattleService.GetGroupPassiveEffectRelief(turn, list);
			}
			foreach (PassiveEffectGroup item in list)
			{
				if (team != TeamEnum.None && item.character.team != team)
				{
					continue;
				}
				float delayTemp = 0f;
				// The first HP recovery item group plays the item start effect and adds a tenth of
				// its 1.5 seconds, which is 0.15; later ones add nothing.
				if (item.IsMonsterItem)
				{
					MonsterItemType monstorItemTemp = Utils.GetMonsterItemType(item.monsterItem);
					if (monstorItemTemp == MonsterItemType.HpRecovery && !showedHpItem)
					{
						float t = EffectMonsterItemBegin(delayTime, true);
						t *= 0.1f;
						shownResult += t;
						delayTime += t;
						showedHpItem = true;
					}
				}
				else if (item.listEffectResult.Any(PassiveEffectGroup.IsActivePassiveSkillShowText))
				{
					EffectPassiveBegin(delayTime);
				}
				// When the turn's attack effects hit exactly one character, the relief characters
				// for that target switch on their effect; this runs again for every group.
				IEnumerable<IGrouping<Character, EffectResult>> targets = from s in turn.effects
					where s.skillEffect != null && s.skillEffect.IsAtkEffect
					group s by s.target;
				if (targets.Count() == 1)
				{
					List<Character> charactersRelief = PassiveEffectGroup.ActiveRelief(battle.model, targets.FirstOrDefault().Key);
					foreach (Character charRelief in charactersRelief)
					{
						CharacterControl charRelifCtr = battle.teams.CharacterByCode(charRelief.code);
						charRelifCtr.EffectPassiveSkillB(true, true);
					}
				}
				foreach (PassiveEffectResult result in item.listEffectResult)
				{
					CharacterControl ctrl = battle.teams.CharacterByCode(result.target.code);
					float delay = CheckPassiveEffect(delayTime, result, ctrl);
					if (delayTemp < delay)
					{
						delayTemp = delay;
					}
				}
				delayTime += delayTemp;
				shownResult += delayTemp;
			}
			// An HP recovery item adds 2.5 seconds scaled by INCREASE_SPEED_SHOW_MONSTER_ITEM,
			// once in total; errors here are ignored.
			try
			{
				bool isShowAttack = false;
				foreach (PassiveEffectGroup item in list)
				{
					if (team != TeamEnum.None && item.character.team != team)
					{
						continue;
					}
					foreach (PassiveEffectResult result in item.listEffectResult)
					{
						AppData.MasterPassiveEffect masterPassiveEffect = result.passiveEffect;
						PassiveEffectTypeEnum passiveEffectType = masterPassiveEffect.EffectType;
						if (!isShowAttack && passiveEffectType == PassiveEffectTypeEnum.HP_RECOVERY && result.MonsterItem != null)
						{
							shownResult += 2.5f * GameDefine.INCREASE_SPEED_SHOW_MONSTER_ITEM;
							isShowAttack = true;
						}
					}
				}
			}
			catch (Exception)
			{
			}
			return shownResult;
		}

		/// <summary>
		/// Highlights the panel slot (first or second item) that holds the used item. HP recovery
		/// and bad-status removal items get no highlight, and neither do enemies or characters at 0
		/// HP.
		/// </summary>
		public void ActiveItemEffect(Character character, AppData.MasterMonsterItem monsterItem)
		{
			if (character != null && character.hp > 0 && monsterItem != null)
			{
				CharacterControl charControl = battle.teams.CharacterByCode(character.code);
				if (!(charControl == null) && !charControl.isEnemy)
				{
					MonsterItemType type = Utils.GetMonsterItemType(monsterItem);
					if (type != MonsterItemType.HpRecovery && type != MonsterItemType.RemoveBadStatus && character.getFirstMonsterItem() != null && character.getFirstMonsterItem().Id == monsterItem.Id)
					{
						charControl.monsterPanelItem.ShowItemEffect(type);
					}
					if (type != MonsterItemType.HpRecovery && type != MonsterItemType.RemoveBadStatus && character.getSecondMonsterItem() != null && character.getSecondMonsterItem().Id == monsterItem.Id)
					{
						charControl.monsterPanelItem.ShowItemEffect(type, false);
					}
				}
			}
		}

		/// <summary>
		/// On a win: the stage clear sound plays, then the home BGM, alongside the end camera and
		/// the score detail, and the clear animation appears after 1 second; returns 2. On a loss:
		/// the lose sound plays, then the home BGM, and the game over animation is stretched to its
		/// parent; returns 1.
		/// </summary>
		public float ShowAnimationEndGame(bool isWin)
		{
			SoundManager._Instance.StopBGM();
			if (isWin)
			{
				SoundManager._Instance.PlaySFX(SoundTypeEnum.STAGE_CLEAR, delegate
				{
					SoundManager._Instance.PlayBgmHome();
				}, true);
                if (isAreaShowTutorial)
                {
					isAreaShowTutorial = false;
					SceneManager.Instance.isShowDefeatBossDialog = true;
				}
				ReferSingleton<GameController>.Instance.camPath.EndGameAnimation();
				battle.ShowBattleScoreDetail(false);
				RunUtils.AddTo(Run.After(1f, delegate
				{
					clearStage.AddOnceAsyn(delegate(AniStageClear obj)
					{
						stageClearAnim = obj;
						((Component)stageClearAnim).gameObject.SetActive(true);
					});
				}));
				return 2f;
			}
			if (loseSound != null)
			{
				loseSound.Play(delegate
				{
					SoundManager._Instance.PlayBgmHome();
				});
			}
			gameOver.AddOnceAsyn(delegate(AniGameOver obj)
			{
				gameOverAnim = obj;
				((Component)gameOverAnim).gameObject.SetActive(true);
				battle.ShowBattleScoreDetail(false);
			}, delegate(AniGameOver _gameOver)
			{
				RectTransform component = _gameOver.GetComponent<RectTransform>();
				component.offsetMin = Vector3.zero;
				component.offsetMax = Vector3.zero;
			});
			return 1f;
		}

		/// <summary>
		/// Modes matching IsMode(false, false, true) close the PvP result animators. Otherwise the
		/// method returns the longer EndShow time of the active clear and game over animations, or
		/// 0 when neither is active.
		/// </summary>
		public float HideAnimationEndGame()
		{
			if (battle.IsMode(false, false, true))
			{
				return HideAnimStarPoint();
			}
			float delay = 0f;
			float timingStageClearOrGameover;
			if (stageClearAnim != null && ((Component)stageClearAnim).gameObject.activeSelf)
			{
				timingStageClearOrGameover = stageClearAnim.EndShow();
				if (delay < timingStageClearOrGameover)
				{
					delay = timingStageClearOrGameover;
				}
			}
			if (gameOverAnim != null && ((Component)gameOverAnim).gameObject.activeSelf)
			{
				timingStageClearOrGameover = gameOverAnim.EndShow();
				if (delay < timingStageClearOrGameover)
				{
					delay = timingStageClearOrGameover;
				}
			}
			return delay;
		}

		/// <summary>
		/// Plays and removes the next queued end sound and starts the gachi result BGM when it
		/// ends. It then hides every end animator and returns 1 for gachi battles, else 0.3.
		/// </summary>
		public float HideAnimStarPoint()
		{
			if (SoundEnds.Count > 0)
			{
				SoundManager._Instance.PlaySFX(SoundEnds[0], delegate
				{
					SoundManager._Instance.PlayBgmGachiResult();
				});
				SoundEnds.RemoveAt(0);
			}
			EndAnimators.ForEach(delegate(Animator e)
			{
				e.ResetTrigger("SHOW");
				e.SetTrigger("HIDE");
			});
			return battle.model.IsGachi ? 1f : 0.3f;
		}

		/// <summary>
		/// Picks the end animation and sounds. In the arena, the winner comes from ArenaResult, and
		/// no matching player means a draw; otherwise it is a win, give up or loss, each with its
		/// queued sounds. Other PvP battles show a win or loss and play the PvP sound at once.
		/// Returns 3.5 when the arena time ran out, else 2.
		/// </summary>
		public float ShowAnimationEndGamePvP(Battle model)
		{
			bool isArena = battle.model.IsGachi;
			AttachPrefab apAniEnd = (isArena ? apAniLoseArena : apAniLosePvP);
			AttachSound pvpEndSound = pvpLoseSound;
			SoundEnds.Clear();
			TeamEnum teamWin = model.curTurn.info.team;
			if (isArena)
			{
				Player player = model.Players.FirstOrDefault((Player p) => p.Id == model.ArenaResult.Winner);
				teamWin = ((player != null) ? player.team : TeamEnum.None);
			}
			if (isArena && teamWin == TeamEnum.None)
			{
				apAniEnd = apAniDrawArena;
				SoundEnds.Add(SoundTypeEnum.ARENA_BATTLE_DRAW);
				SoundEnds.Add(SoundTypeEnum.ARENA_BATTLE_DRAW_2);
			}
			else if (model.Mine.team == teamWin)
			{
				pvpEndSound = (isArena ? null : pvpWinSound);
				apAniEnd = (isArena ? apAniWinArena : apAniWinPvP);
				if (isArena)
				{
					SoundEnds.Add(SoundTypeEnum.ARENA_BATTLE_WIN);
				}
			}
			else if (isArena && model.BattleResult.IsGiveUp)
			{
				apAniEnd = apAniGiveUpArena;
				SoundEnds.Add(SoundTypeEnum.ARENA_BATTLE_GIVE_UP);
				SoundEnds.Add(SoundTypeEnum.ARENA_BATTLE_GIVE_UP_2);
			}
			else if (isArena)
			{
				SoundEnds.Add(SoundTypeEnum.ARENA_BATTLE_LOSE);
				SoundEnds.Add(SoundTypeEnum.ARENA_BATTLE_LOSE_2);
			}
			// Non-arena results show the first drop reward's amount in the EvraRioPoint text.
			string text = (isArena ? string.Empty : string.Format(ConstStr.EvraRioPoint, battle.model.lstDropReward[0].Num));
			SoundManager._Instance.StopBGM();
			if (SoundEnds.Count == 0 && pvpEndSound)
			{
				pvpEndSound.PlayAndDestory(SoundManager._Instance.PlayBgmHome);
			}
			battle.mapping.battleViewModel.IsShowBlank = true;

			// Animators are collected when the prefab is created. Once it is ready, the arena
			// time-over case shows ArenaResultAnim; other cases trigger SHOW and set the label
			// text on each animator.
			apAniEnd.CreateAsyncFinal(delegate(GameObject go)
			{
				EndAnimators.AddRange(go.GetComponentsInChildren<Animator>());
			}, delegate
			{
				if (SoundEnds.Count > 0 && !model.IsArenaTimeOver)
				{
					ShowArenaSound();
				}
				if (isArena && model.IsArenaTimeOver)
				{
                    SceneManager.Instance.NotifyCustomEvent(CustomEventType.HIDE_MAINTAINCE);
					apAniEnd.GetComponentInChildren<ArenaResultAnim>().Show(model.IsArenaTimeOver, model);
				}
				else
				{
					EndAnimators.ForEach(delegate(Animator a)
					{
						if (!(a == null))
						{
							a.SetTrigger("SHOW");
							GameObjectUltis.TextForChildren(a, "LabelText", text);
						}
					});
				}
			});
			return model.IsArenaTimeOver ? 3.5f : 2f;
		}

		/// <summary>
		/// Plays the first queued sound and removes it. The gachi result BGM starts when it ends
		/// only if the queue is empty by then. For a draw, DRAW plays here and DRAW_2 remains for
		/// HideAnimStarPoint.
		/// </summary>
		public void ShowArenaSound()
		{
			SoundManager._Instance.PlaySFX(SoundEnds[0], delegate
			{
				if (SoundEnds.Count == 0)
				{
					SoundManager._Instance.PlayBgmGachiResult();
				}
			});
			SoundEnds.RemoveAt(0);
		}

		/// <summary>
		/// Shows a loaded effect prefab at the UI root or on the focus enemy and returns its
		/// effectTime. It returns 0 and shows nothing when LoadPrefab has not called back by the
		/// time it returns.
		/// </summary>
		public float ShowEffectAnimation(string resourceId)
		{
			GameObject waveAnimPrefab = null;
			Action<GameObject> cb = delegate(GameObject obj)
			{
				waveAnimPrefab = obj;
			};
			AssetBundleManager.Instance.LoadPrefab(resourceId, cb, this);
			if (waveAnimPrefab == null)
			{
				return 0f;
			}
			SkillEffect skillEffect = waveAnimPrefab.GetComponent<SkillEffect>();
			Transform target = (skillEffect.isUI ? effectRootUi : GetFocusEnemy().GetAttackEffectTransform());
			ReferSingleton<GameController>.Instance.ShowSkillEffect(battle, skillEffect.gameObject, target, new Transform[0]);
			return skillEffect.effectTime;
		}

		/// <summary>
		/// Shows or hides the auto toggle. When shown, modes matching IsMode(false, true, true)
		/// force auto off and show both multi icons, score battles force it off, and other modes
		/// restore the ENABLE_AUTO choice. When the alarm button is present, the toggle moves to y
		/// = -156.
		/// </summary>
		public void EnableAutoBtn(bool enable)
		{
			Utils.ActiveObject(autoToggle.gameObject, enable);
			if (enable)
			{
				if (battle.IsMode(false, true, true))
				{
					autoToggle.ForceStatus(false);
					if (iconAutoOn != null)
					{
						iconAutoOn.SetActive(false);
					}
					if (iconAutoOff != null)
					{
						iconAutoOff.SetActive(false);
					}
					if (iconAutoMultyOn != null)
					{
						iconAutoMultyOn.SetActive(true);
					}
					if (iconAutoMultyOff != null)
					{
						iconAutoMultyOff.SetActive(true);
					}
				}
				else if (battle != null && battle.model != null && battle.model.IsScoreBattle)
				{
					autoToggle.ForceStatus(false);
				}
				else
				{
					autoToggle.ForceStatus(Utils.GetBool(ENABLE_AUTO, false));
				}
				if (IsEnableAlarmButton)
				{
					RectTransform r = (RectTransform)autoToggle.gameObject.transform;
					r.anchoredPosition = new Vector3(r.anchoredPosition.x, -156f);
				}
			}
		}

		/// <summary>
		/// The enemy's screen position is taken now, and the drop shows after the enemy's
		/// before-die time. Gold spawns a coin effect at the enemy that is removed after 1.5
		/// seconds, and the gold label refreshes 0.7 seconds later. Other rewards fly from the
		/// enemy to the panel slot of their drop type and update the labels when they arrive.
		/// </summary>
		public void DropReward(CommonObj.Reward reward, GameMonster fromEnemy)
		{
			if (reward == null || fromEnemy == null)
			{
				return;
			}
			RectTransform canvasRect = GetComponent<RectTransform>();
			Vector3 enemyPosition = fromEnemy.transform.position;
			Vector2 startPos = Utils.WorldToCanvas(enemyPosition, canvasRect, ReferSingleton<GameController>.Instance.camPath.gameCamera);
			RunUtils.AddTo(Run.After(fromEnemy.GetBeforeDieTime(), delegate
			{
				if (reward.RewardType == RewardTypeEnum.GOLD)
				{
					dropGold += reward.Num;
					GameObject prefab = UnityEngine.Object.Instantiate(goGetCoin, enemyPosition, Quaternion.identity);
					prefab.GetComponent<PlayFx>().ResetPlay();
					RunUtils.AddTo(Run.After(1.5f, delegate
					{
						if (prefab != null)
						{
							GameUtil.DestroyObj(prefab, false);
						}
					}));
					goGetCoin.transform.localPosition = Vector3.zero;
					battle.battleUI.dropGoldSound.Play();
					RunUtils.AddTo(Run.After(0.7f, UpdateGoldNumber));
				}
				else
				{
					int dropType = 0;
					// Monsters of rarity 4 or more use type 2, other monsters type 1, and
					// non-monster rewards type 0. Only one animation exists per type, so a second
					// drop of the same type re-initialises the same animation.
					if (reward.RewardType == RewardTypeEnum.MONSTER)
					{
						int rarity = SF.Get<MonsterService>().GetMonsterRarity(reward.MonsterId);
						if (rarity >= 4)
						{
							dropType = 2;
							dropMonster4 += reward.Num;
						}
						else
						{
							dropType = 1;
							dropMonster3 += reward.Num;
						}
					}
					else
					{
						dropOther += reward.Num;
					}
					Vector2 endPos = Utils.WorldToCanvas(monsterPanel.dropItems[dropType].position, canvasRect, uiCamera);
					InitDropAnimIfNot();
					AniDropItem ani = dropAnims[dropType];
					ani.Init(startPos, endPos, delegate
					{
						UpdateDropNumber();
					}, dropType);
					ani.gameObject.SetActive(true);
					SoundManager._Instance.PlaySFX(SoundTypeEnum.DROP);
				}
			}));
		}

		/// <summary>
		/// Plays the sudden death effect and its sound, shakes the UI camera after 0.75 seconds,
		/// and returns 3.
		/// </summary>
		[ContextMenu("sudden death")]
		private float SuddenDeathEffect()
		{
			AttachSound component = suddenDeath.GetComponent<AttachSound>();
			if (component != null)
			{
				component.Play();
			}
			suddenDeath.Enabled();
			RunUtils.AddTo(Run.After(0.75f, delegate
			{
				Utils.ShakeObject(BaseRealScene.Instance.CameraUI.transform, 10f, 0.5f);
			}));
			return 3f;
		}

		public void CheckItemEffect(Turn turn, Action onFinish)
		{
			StartCoroutine(CheckItemEffectInternal(turn, onFinish));
		}

		/// <summary>
		/// In modes matching IsMode(false, false, true), a full co-op gauge shows its effect for
		/// whichever side acted. With no roulette item, only the item popup runs, followed by
		/// onFinish.
		/// </summary>
		private IEnumerator CheckItemEffectInternal(Turn turn, Action onFinish)
		{
			yield return null;
			RouletteItemResult item = BattleService.GetRouletteItem(battle.model, turn);
			if (battle.IsMode(false, false, true))
			{
				TeamEnum me = battle.MyTeam();
				if (turn.info.team == me)
				{
					if (battle.teams.TeamOf(me).team.IsCoopFull())
					{
						playerRoulette.EffectFullGaugePvP();
					}
				}
				else if (battle.teams.TeamOf(battle.OpTeam()).team.IsCoopFull())
				{
					EffectFullGaugeEnemy();
				}
			}
			if (item != null)
			{
				ItemTypeEnum itemType = item.Item;
				if (turn.info.team == battle.Mine.team)
				{
					playerRoulette.SelectItem(item);
				}
				else
				{
					enemyRoulette.SelectItem(item);
				}
				Queue<EffectResult> effectQueue = new Queue<EffectResult>();
				foreach (EffectResult effect in turn.effects)
				{
					if (effect.ResultType == ResultTypeEnum.ROULETTE_ITEM)
					{
						effectQueue.Enqueue(effect);
					}
				}
				// After 1.5 seconds and the item popup, each item shows its effects. Cases that
				// break schedule onFinish after timeEffect; lithograph, surprised status, reset
				// gauge and rainbow return early and call onFinish themselves.
				RunUtils.AddTo(Run.After(1.5f, delegate
				{
					StageTutorial.Instance.ItemPopup(delegate
					{
						float timeEffect = 0f;
						switch (itemType)
						{
						case ItemTypeEnum.REBIRTH:
							ShowEffectQueue(turn, itemType, effectQueue, false, null);
							timeEffect = 0f;
							break;
						case ItemTypeEnum.CLOCK:
						case ItemTypeEnum.CLOCK_2:
							ShowEffectQueue(turn, itemType, effectQueue, false, null);
							timeEffect = 2f;
							break;
						case ItemTypeEnum.CAPSULE:
						case ItemTypeEnum.CAPSULE_2:
							ShowEffectQueue(turn, itemType, effectQueue, false, null);
							timeEffect = 2f;
							break;
						case ItemTypeEnum.SWORD:
						case ItemTypeEnum.SHIELD:
						case ItemTypeEnum.FEATHER:
						case ItemTypeEnum.HEART:
						case ItemTypeEnum.MAX_POWER:
						case ItemTypeEnum.SWORD_2:
						case ItemTypeEnum.SHIELD_2:
						case ItemTypeEnum.FEATHER_2:
						case ItemTypeEnum.HEART_2:
							ShowEffectQueue(turn, itemType, effectQueue, false, null);
							timeEffect = 2f;
							break;
						// Sudden death damage appears 2.5 seconds in, 0.5 seconds before the 3
						// second effect ends, and the whole item takes 4.5 seconds.
						case ItemTypeEnum.SUDDEN_DEATH:
						{
							timeEffect = SuddenDeathEffect();
							float damageDelay = timeEffect - 0.5f;
							foreach (EffectResult effect in turn.effects)
							{
								if (effect.ResultType == ResultTypeEnum.ROULETTE_ITEM && effect.parameter == ParameterEnum.HP)
								{
									Character target = effect.target;
									CharacterControl targetCtrl = battle.teams.CharacterByCode(target.code);
									long hpChange = effect.value;
									targetCtrl.ChangeHP(hpChange, damageDelay);
									targetCtrl.DamageEffect(-hpChange, 1f, false, false, damageDelay);
								}
							}
							timeEffect += 1.5f;
							break;
						}
						case ItemTypeEnum.LITHOGRAPH:
							battle.instance.LoadCoop(delegate
							{
								CallSummon(turn.SummonMonster, turn, null, delegate(float timeShow)
								{
									RunUtils.AddTo(Run.After(timeShow, onFinish));
								});
							});
							return;
						case ItemTypeEnum.SURPRISED_STATUS:
							ShowEffectQueue(turn, itemType, effectQueue, true, onFinish);
							return;
						case ItemTypeEnum.INVINCIBLE_STAR:
							ShowEffectQueue(turn, itemType, effectQueue, false, null);
							timeEffect = 2f;
							break;
						case ItemTypeEnum.RESET_GAUGE:
						{
							TeamControl teamCtr = battle.teams.TeamOf(TeamExt.EnemyTeam(turn.info.team));
							if (!teamCtr.characters.Any((CharacterControl c) => c.roulette != null && c.roulette.gameObject.activeSelf))
							{
								teamCtr.characters[0].roulette.Show(true);
							}
							if (turn.info.team == battle.Mine.team)
							{
								enemyRoulette.ResetGauge(onFinish);
							}
							else
							{
								playerRoulette.ResetGauge(onFinish);
							}
							return;
						}
						case ItemTypeEnum.RESET_PARAMETER:
							timeEffect = EffectResetParameter();
							Run.After(timeEffect, delegate
							{
								UpdateIconStatus(effectQueue);
							});
							break;
						// The pen starts from the highest filled cell, so cells 3, 5 and 4 start
						// at 5 with length 3. With no filled cells, onFinish runs at once.
						case ItemTypeEnum.RAINBOW:
						{
							TeamControl rainbowCtr = battle.teams.TeamOf(turn.info.team);
							EffectResult result = turn.RainbowSkill;
							if (result != null && result.FilledRainBow.Count > 0)
							{
								int len = result.FilledRainBow.Count;
								int start = result.FilledRainBow[0];
								for (int z = 1; z < len; z++)
								{
									int cell = result.FilledRainBow[z];
									if (cell > start)
									{
										start = cell;
									}
								}
								soundRainbow.Play();
								rainbowCtr.RunPen(start, len, onFinish);
							}
							else
							{
								onFinish();
							}
							return;
						}
						}
						RunUtils.AddTo(Run.After(timeEffect, onFinish));
					});
				}));
			}
			else
			{
				StageTutorial.Instance.ItemPopup(onFinish);
			}
		}

		/// <summary>
		/// Drains the queue and refreshes each target's status icons.
		/// </summary>
		private void UpdateIconStatus(Queue<EffectResult> queue)
		{
			while (queue.Count > 0)
			{
				EffectResult effect = queue.Dequeue();
				CharacterControl charCtrl = battle.teams.CharacterByCode(effect.target.code);
				charCtrl.UpdateStatus();
			}
		}

		/// <summary>
		/// Shows the queued effects one at a time, recursing from each effect's completion. With
		/// showByOrder false, each step waits 0 seconds and onFinish is not called. With it true,
		/// each step waits its effect's time and onFinish runs after the last one.
		/// </summary>
		private void ShowEffectQueue(Turn turn, ItemTypeEnum itemType, Queue<EffectResult> effects, bool showByOrder, Action onFinish)
		{
			if (effects.Count > 0)
			{
				EffectResult itemEffect = effects.Dequeue();
				ShowSingleEffect(turn, itemType, itemEffect, showByOrder, delegate
				{
					ShowEffectQueue(turn, itemType, effects, showByOrder, onFinish);
				});
			}
			else if (showByOrder && onFinish != null)
			{
				onFinish();
			}
		}

		/// <summary>
		/// The result value serves as both the HP healed and the buff amount, cast to int.
		/// </summary>
		private void ShowSingleEffect(Turn turn, ItemTypeEnum itemType, EffectResult itemEffect, bool showOrder, Action onFinish)
		{
			float wait = 0f;
			Character character = itemEffect.target;
			CharacterControl charCtrl = battle.teams.CharacterByCode(character.code);
			int hp = (int)itemEffect.value;
			switch (itemType)
			{
			case ItemTypeEnum.HEART:
			case ItemTypeEnum.HEART_2:
				charCtrl.ChangeHP(hp, 0f);
				charCtrl.HpUpEffect(RecoveryTypeEnum.FIXED, hp, true, 1f);
				wait = 2f;
				break;
			case ItemTypeEnum.CLOCK:
			case ItemTypeEnum.CLOCK_2:
				charCtrl.EffectClockItem();
				wait = 2f;
				break;
			case ItemTypeEnum.CAPSULE:
			case ItemTypeEnum.CAPSULE_2:
				charCtrl.RemoveBadStatusEffect();
				charCtrl.RemoveBadStatusTextEffect();
				charCtrl.UpdateStatus();
				charCtrl.roulette.UpdateBadState();
				wait = 2f;
				break;
			case ItemTypeEnum.SWORD:
			case ItemTypeEnum.SWORD_2:
				charCtrl.BuffOrDebuff(BuffType.ATK, hp);
				wait = 2f;
				break;
			case ItemTypeEnum.SHIELD:
			case ItemTypeEnum.SHIELD_2:
				charCtrl.BuffOrDebuff(BuffType.DEF, hp);
				wait = 2f;
				break;
			case ItemTypeEnum.FEATHER:
			case ItemTypeEnum.FEATHER_2:
				charCtrl.BuffOrDebuff(BuffType.SPD, hp);
				wait = 2f;
				break;
			case ItemTypeEnum.MAX_POWER:
				charCtrl.BuffOrDebuff(BuffType.ATK, hp);
				wait = 2f;
				break;
			case ItemTypeEnum.SURPRISED_STATUS:
				wait = badState.ItemBadEffect(itemEffect, 0f, true);
				break;
			case ItemTypeEnum.INVINCIBLE_STAR:
				charCtrl.StarEffect(true);
				break;
			case ItemTypeEnum.REBIRTH:
				wait = 0f;
				break;
			}
			if (!showOrder)
			{
				wait = 0f;
			}
			RunUtils.AddTo(Run.After(wait, onFinish));
		}

		public void UpdateGoldNumber()
		{
			monsterPanel.UpdateGoldNumber(GetGoldNumber());
		}

		/// <summary>
		/// The gold shown is the model's fever gold plus the drops counted here.
		/// </summary>
		public int GetGoldNumber()
		{
			return battle.model.FeverGold + dropGold;
		}

		public void UpdateDropNumber()
		{
			monsterPanel.UpdateDropOtherNumber(dropOther);
			monsterPanel.UpdateDropMonster3Number(dropMonster3);
			monsterPanel.UpdateDropMonster4Number(dropMonster4);
		}

		/// <summary>
		/// Shows the co-op items on the acting side's roulette, with a flare 0.25 seconds after
		/// they appear; returns 2.
		/// </summary>
		public float ShowItemCoopPvP(Turn turn)
		{
			if (turn.info.team == battle.Mine.team)
			{
				playerRoulette.ShowItems(battle.model, delegate
				{
					EffectFlare(playerRoulette.itemControl);
				});
			}
			else
			{
				enemyRoulette.ShowItems(battle.model, delegate
				{
					EffectFlare(enemyRoulette.itemControl);
				});
			}
			return 2f;
		}

		private void EffectFlare(RouletteItemCtrs itemControl)
		{
			RunUtils.AddTo(Run.After(0.25f, delegate
			{
				itemControl.ShowAllEffectFlare();
			}));
		}

		public void PlaySoundPvP(bool win)
		{
			if (win)
			{
				if (pvpWinSound != null)
				{
					pvpWinSound.Play();
				}
			}
			else if (pvpLoseSound != null)
			{
				pvpLoseSound.Play();
			}
		}

		public void EffectTextRecoveryHp()
		{
			Utils.ActiveEffect(recoveryHpTMP, 2.02f);
		}

		public void ClickPanel(bool enable)
		{
			if (monsterPanel != null)
			{
				monsterPanel.EnableClick(enable);
			}
		}

		/// <summary>
		/// Enables or blocks input on the roulette canvas and the stop button together.
		/// </summary>
		public void ClickRoulette(bool enable)
		{
			GraphicRaycaster component = canvasRoulette.GetComponent<GraphicRaycaster>();
			if (component != null)
			{
				component.enabled = enable;
			}
			playerRoulette.TriggerRaycast(enable);
			playerRoulette.DisableStopButton = !enable;
		}

		public void EnableClickAuto(bool enable)
		{
			autoToggle.btnOn.interactable = enable;
			autoToggle.btnOff.interactable = enable;
		}

		/// <summary>
		/// Switches auto off when it is on, provided auto is enabled or the stop is forced.
		/// </summary>
		public void StopAutoIfActive(bool forceStop = false)
		{
			if (enableAuto || forceStop)
			{
				if (isAutoOn)
				{
					autoToggle.ChangeStatus();
				}
			}
		}

		public void StopAlarmIfActive()
		{
			if (IsEnableAlarmButton && alarmToggle.IsOn)
			{
				alarmToggle.ChangeStatus();
			}
		}

		/// <summary>
		/// Spawns the reset effect, dims the screen to 50% for 4 seconds, and returns 4.
		/// </summary>
		private float EffectResetParameter()
		{
			float effectTime = 4f;
			Utils.AddChild(effectResetParameter, null);
			soundResetParameter.Play();
			imgBlackLayer.enabled = true;
			Utils.ImageAlpha(imgBlackLayer, 0.5f);
			RunUtils.AddTo(Run.After(effectTime, delegate
			{
				if (imgBlackLayer != null)
				{
					Utils.ImageAlpha(imgBlackLayer, 0f);
					imgBlackLayer.enabled = false;
				}
			}));
			return effectTime;
		}

		/// <summary>
		/// Creates the countdown prefab, then dims the screen and shows the countdown for 4.5
		/// seconds, calling onfinish when it hides.
		/// </summary>
		public void EffectCountDown(Action onfinish)
		{
			apEffectCountDown.CreateAsyncFinal(delegate(GameObject go)
			{
				effectCountDown = go;
			}, delegate
			{
				float waitCountDown = 4.5f;
				imgBlackLayer.enabled = true;
				Utils.ImageAlpha(imgBlackLayer, 0.5f);
				Utils.ActiveObject(effectCountDown, true);
				soundCountDown.Play();
				RunUtils.AddTo(Run.After(waitCountDown, delegate
				{
					Utils.ActiveObject(effectCountDown, false);
					if (imgBlackLayer != null)
					{
						Utils.ImageAlpha(imgBlackLayer, 0f);
						imgBlackLayer.enabled = false;
					}
				}));
				RunUtils.AddTo(Run.After(waitCountDown, onfinish));
			});
		}

		/// <summary>
		/// Shows the big fight result with the sound for its type for 1.5 seconds, then calls
		/// onfinish.
		/// </summary>
		public void EffectBigFightResult(AniSpecialSkillResult.StatusResult type, Action onfinish)
		{
			apbigFightResult.CreateAsyncFinal(delegate(GameObject go)
			{
				bigFightResult = go.GetComponent<AniSpecialSkillResult>();
			}, delegate
			{
				float waitEffect = 1.5f;
				Utils.ActiveObject(bigFightResult.gameObject, true);
				bigFightResult.setType(type);
				switch (type)
				{
				case AniSpecialSkillResult.StatusResult.WIN:
					soundBigfightWin.Play();
					break;
				case AniSpecialSkillResult.StatusResult.LOSE:
					soundBigfightLose.Play();
					break;
				case AniSpecialSkillResult.StatusResult.DRAW:
					soundBigFightDraw.Play();
					break;
				}
				RunUtils.AddTo(Run.After(waitEffect, delegate
				{
					if (bigFightResult != null)
					{
						Utils.ActiveObject(bigFightResult.gameObject, false);
					}
					onfinish();
				}));
			});
		}

		/// <summary>
		/// Runs revival and the clock effect on the player's team and returns at least 1.5 seconds.
		/// </summary>
		public float EffectItemBigFight()
		{
			float tempWait = 1.5f;
			float wait = Mathf.Max(battle.Revival(), tempWait);
			foreach (CharacterControl characterControl in battle.teams.TeamOf(battle.MyTeam()).characters)
			{
				characterControl.EffectClockItem();
			}
			return wait;
		}

		/// <summary>
		/// While the toggle is on, alarmAction plays the alarm and vibrates the device.
		/// </summary>
		private void AlarmOnClick()
		{
			IsAlarm = alarmToggle.IsOn;
			if (IsAlarm)
			{
				alarmAction = delegate
				{
					alarmSound.Play();
					VibrateDevice();
				};
			}
			else
			{
				alarmAction = null;
			}
			if (triggerClickAlarm != null)
			{
				triggerClickAlarm();
				triggerClickAlarm = null;
			}
		}

		private void VibrateDevice()
		{
			Handheld.Vibrate();
		}

		public void ShowAlarmButton(bool show)
		{
			Utils.ActiveObject(alarmToggle.gameObject, show);
			if (show)
			{
				alarmToggle.ForceStatus(Utils.GetBool(ALARM_MULTI, false));
			}
		}

		/// <summary>
		/// Only multi battles have the alarm button.
		/// </summary>
		public bool IsEnableAlarmButton
		{
			get
			{
				return battle.model.BattleInfo == BattleType.MULTI;
			}
		}

		public void UpdateIconAttribute()
		{
			Utils.ActiveObject(iconAttribute, SF.Get<UserOptionService>().ShowAttributeRelation);
		}

		/// <summary>
		/// Applies to modes not matching IsMode(true, false, false), outside score battles, and to
		/// gachi battles only once the training tutorial is completed. With the multi auto option
		/// off, auto is stopped and hidden; with it on, the toggle shows only on the local player's
		/// turn. Errors are ignored.
		/// </summary>
		public void UpdateBtnMultyAuto()
		{
			try
			{
				if (!battle.IsMode(true, false, false) && !battle.model.IsScoreBattle && (!battle.model.IsGachi || SF.Get<TrainingArenaService>().CurrentStep == TrainingArenaTutorialStageEnum.COMPLETED))
				{
					if (!SF.Get<UserOptionService>().ShowMultyAutoConfig)
					{
						if (onActiveAuto != null)
						{
							onActiveAuto(false);
						}
						StopAutoIfActive(true);
						EnableAutoBtn(SF.Get<UserOptionService>().ShowMultyAutoConfig);
					}
					else if (battle.model != null && battle.model.curTurn != null && battle.model.curTurn.character != null)
					{
						Player player = battle.model.Players.FirstOrDefault((Player p) => p.Id == battle.model.curTurn.character.playerId);
						if (player != null)
						{
							EnableAutoBtn(player.IsMine);
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Creates the three drop animations once, one per drop type, under dropAnimParent.
		/// </summary>
		public void InitDropAnimIfNot()
		{
			if (dropAnims == null)
			{
				int num = 3;
				dropAnims = new AniDropItem[num];
				GameObject prefab = ObjectLoader.Load("Prefabs/DropAnim");
				for (int i = 0; i < num; i++)
				{
					dropAnims[i] = ObjectLoader.Create(prefab, dropAnimParent).GetComponent<AniDropItem>();
				}
			}
		}

		/// <summary>
		/// Shows the enemy full gauge effect after delayTime and returns 1.5.
		/// </summary>
		public float EffectFullGaugeEnemy(float delayTime = 0f)
		{
			RunUtil.RunAfter(this, delayTime, delegate
			{
				fullGaugeEnemy.Enabled();
			});
			return 1.5f;
		}
	}
}
