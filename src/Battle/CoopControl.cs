/*
 * Drives a cooperative battle phase in which each participating monster in turn spins its own
 * roulette, and the stopped skills fill a ranked gauge before a summon ends the turn. Active
 * stores the turn and monsters and starts the ActiveCoop coroutine, which sets up one roulette
 * slot per monster and, through a chain of timed runs, reaches RunCoOp and the first MonsterTurn.
 * Each turn goes through NextRoulette or NextRouletteDie, then a stop from the button, auto mode
 * or timeout, then OnRouletteResult and OnAffectStop, which recompute the gauge, animate the rank
 * bars and schedule the next MonsterTurn. When waits is exhausted, Coop and DoCoop hand off to the
 * summon and reset the UI. curMonster, waits, gauge and preGauge are shared across these steps,
 * and preGauge must be read before UpdateGauges overwrites it.
 */
#define LOGGER

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace Battle
{
	public class CoopControl : MonoBehaviour
	{
		/// <summary>
		/// One rank band of the gauge: an inclusive gaugeMin..gaugeMax range filled in by Awake,
		/// the roulette speed used while the gauge sits in it, and the bar Image whose width shows
		/// progress; runs holds its current fill tween so a newer one can abort it.
		/// </summary>
		[Serializable]
		public class CoopDamage
		{
			public string name;
			public RankTypeEnum rank;
			public int gaugeMin;
			public int gaugeMax;
			public string trigger;
			public bool enableGogo;
			public float speed;
			public float gaugeBlue;
			public float gaugeRed;
			public Image gauge;
			public List<Run> runs = new List<Run>();

			/// <summary>
			/// Returns the first band whose inclusive range holds gauge; a value below the first
			/// band maps to the first, one at or above the last band's max maps to the last, and
			/// anything else (a gap between bands) maps to the first. The list must hold at least
			/// one entry, since the fallback indexes coops[0].
			/// </summary>
			public static CoopDamage Find(List<CoopDamage> coops, int gauge)
			{
				foreach (var coop in coops)
					if (gauge >= coop.gaugeMin && gauge <= coop.gaugeMax)
						return coop;

				if (gauge < coops[0].gaugeMin)
					return coops[0];
				else if (gauge >= coops[coops.Count - 1].gaugeMax)
					return coops[coops.Count - 1];

				return coops[0];
			}
		}

		[Serializable]
		public class CoopRoulette
		{
			public string name;
			public Transform position;
			public Roulette roulette;
			public TextMeshProUGUI lbUserOwnerName;
			public CoopPlayerName coopPlayerName;
			public GameObject sprDie;
			public MeshRenderer cutIn;
			public AttachPrefab focusPrefab;
			public GameObject diePrefab;
		}

		/// <summary>
		/// Find returns null when no entry matches the attribute; ActiveCoop then sets a null
		/// background texture.
		/// </summary>
		[Serializable]
		public class CutInBg
		{
			public string name;
			public AttributeTypeEnum attribute;
			public Texture texture;

			public static CutInBg Find(List<CutInBg> cutInBgs, AttributeTypeEnum attribute)
			{
				return cutInBgs.FirstOrDefault((c) => attribute == c.attribute);
			}
		}

		[Serializable]
		public class TextShow
		{
			public string name;
			public CommentType commentType;
			public AttachPrefab text;
			public float minY;
			public float maxY;

			/// <summary>
			/// Each string gets a delay of time times its index, e.g. three strings with time 0.3
			/// appear at 0, 0.3 and 0.6 seconds; IndexOf returns the first match, so repeated
			/// strings share the earliest delay.
			/// </summary>
			public void Show(Battle model, List<string> strs, float time = 0.3f)
			{
				foreach (var str in strs)
					Show(model, str, time * strs.IndexOf(str));
			}

			public void Show(Battle model, string str, float delay = 0)
			{
				// Spawns the text at a random height between minY and maxY, drawn with the
				// battle's default seed, then slides it to local x -2000 over 3 seconds.
				RunUtils.AddTo(Run.After(delay, () =>
				{
					var tmpPro = text.Create(true).GetComponent<TextMeshProUGUI>();
					tmpPro.text = str;
					tmpPro.transform.localPosition = new Vector3(
						tmpPro.transform.localPosition.x,
						RandomService.RandomRangeFloat(minY, maxY, BattleLogic.GetRandomSeed(model, BattleSeed.DEFAULT)),
						0
					);
					LeanTween.moveLocalX(tmpPro.gameObject, -2000, 3);
				}));
			}

			/// <summary>
			/// Falls back to the first entry when none has the comment type, so texts must not be
			/// empty.
			/// </summary>
			public static TextShow Find(List<TextShow> texts, CommentType commentType)
			{
				foreach (var text in texts)
					if (text.commentType == commentType)
						return text;

				return texts[0];
			}
		}

		public Action onStop;
		public NetworkView networkView;
		public List<CoopRoulette> coopRoulettes;
		public GameObject MissilePrefab;
		public GameObject MissMissilePrefab;
		public List<CutInBg> cutInBgs;
		//---- damages -----
		public GameObject goStopDis;
		public GameObject goStopPress;
		public GameObject goBtn;
		public Transform transBg;

		public List<CoopDamage> damages;
		//--- end ---
		public Animator animCoopTxt;
		public Transform tranTxtMiss;
		public AttachPrefab tranGogo;
		public AttachPrefab apChangeScreen;
		public Transform tranAnim;
		public GameObject goTxt;
		public AttachPrefab timeOutPrefab;
		public RouletteTimeout timeOut;
		public Animator GaugeAnim;
		public AttachSound soundEffect;
		public Animator animStart;
		public List<TextShow> texts;
		public Turn turn;
		public List<CharacterControl> monsterCoop;
		public List<CharacterControl> monsterTarget;
		/// <summary>
		/// Turn order for the coop phase; MonsterTurn walks it by index starting from curMonster.
		/// </summary>
		public List<CharacterControl> waits;
		/// <summary>
		/// Monster whose roulette is currently active; set by MonsterTurn and read by the stop,
		/// sync and result handlers.
		/// </summary>
		[SerializeField, HideInInspector] CharacterControl curMonster;
		public BattleControl battleCtr;
		/// <summary>
		/// gauge is recomputed from the turn after every stop; preGauge is the value the bars were
		/// last drawn for, and preGaugeForAnim is the value before the latest recomputation, used
		/// to decide rank animations.
		/// </summary>
		public int gauge;
		public int preGauge;
		public int preGaugeForAnim;
		public AttachSound lastRouletteStop;
		public AttachSound summonAppear;
		public AttachPrefab textSummon;
		public AttachPrefab pleaseStop;
		public AttachPrefab mineTurn;
		Run runTimeOut;
		Run pleaseStopRun;
		/// <summary>
		/// preGaugeRank is the band the gauge was in after the previous stop; preGaugeAnim is the
		/// band whose rank animation last played.
		/// </summary>
		CoopDamage preGaugeRank;
		CoopDamage preGaugeAnim;
		/// <summary>
		/// Set after the first band's IDLE trigger fires, so outside the tutorial it fires once per
		/// coop phase; ActiveCoop clears it.
		/// </summary>
		bool playDoubleGause2;
		public AttachSound soundGaugeUp;
		public bool isPlayingSummon;
		public GraphicRaycaster raycaster;
		public CoopAnimTimer animTimer;
		/// <summary>
		/// Tuning values copied onto every HomingMissile spawned by OnSpawnEffect.
		/// </summary>
		public float drivespeed = 5f;
		public float damping = 10f;
		public float retargetRadius = 1f;
		public int amountToSplit = 5;
		public bool autoDestroy = true;
		public bool splitMissile = true;
		public float timeAutoDestroy = 2f;
		public float timeTweenEffect = 0.8f;
		public float dimSpeed = 0.5f;
		private Transform _targetGauge;
		/// <summary>
		/// Holds the roulette speed saved when auto mode takes over, so it can be restored when
		/// auto is switched off.
		/// </summary>
		public List<float> preSpeeds;
		/// <summary>
		/// Repeating comment runs started in RunCoOp; DoCoop aborts them.
		/// </summary>
		public List<Run> runs = new List<Run>();

		void Awake()
		{
			ResetUi();
			// Registers the handler that receives roulette sync data from other clients.
			networkView.AddRpc(new OnRpcBytes(OnSyncRou), "OnSyncRou").CheckPoint();

			// Chains the bands in list order: each starts one above the previous max and ends at
			// its rank's chain constant, so for maxima 10 and 25 the bands become 0–10 and 11–25.
			// The list therefore has to be in ascending rank order, and each rank must be one of
			// the four keys or the lookup throws.
			var min = 0;
			var dict = new Dictionary<RankTypeEnum, int>()
			{
				{ RankTypeEnum.RANK_1, BattleConstant.CHAIN_RANK_1 },
				{ RankTypeEnum.RANK_2, BattleConstant.CHAIN_RANK_2 },
				{ RankTypeEnum.RANK_3, BattleConstant.CHAIN_RANK_3 },
				{ RankTypeEnum.RANK_4, BattleConstant.CHAIN_RANK_4 },
			};
			damages.ForEach((d) =>
			{
				d.gaugeMin = min;
				d.gaugeMax = dict[d.rank];
				min = d.gaugeMax + 1;
			});
		}

		// Use this for initialization
		void Start()
		{
			// Input and gauge bars stay off until Active switches them on.
			EnableRaycaster(false);
			EnableAllGaugeRank(false);
		}

		private void EnableAllGaugeRank(bool enable)
		{
			for (int i = 0; i < damages.Count; i++)
			{
				damages[i].gauge.gameObject.SetActive(enable);
			}
		}

		public void Active(Turn _turn, List<CharacterControl> _monsters, List<CharacterControl> _enemys)
		{
			// Prevent dowload when coop
			if (TutorialService.IsTutorial())
				TutorialManager.Instance.PauseDownloadThread = true;

			EnableAllGaugeRank(true);
			EnableRaycaster(true);

			if (SoundManager._Instance != null) SoundManager._Instance.PlaySFX(SoundTypeEnum.COOP_MODE);

			turn = _turn;
			monsterCoop = _monsters;
			// In this mode the monster order is shuffled by keys from a generator seeded with the
			// battle's default seed, so the same seed yields the same order; OrderBy computes each
			// key once and keeps ties in their original order.
			if (battleCtr.IsMode(false, true, true))
			{
				var random = new System.Random(BattleLogic.GetRandomSeed(battleCtr.model, BattleSeed.DEFAULT));
				var order = monsterCoop.OrderBy((s) => random.Next(1000, 2000));
				monsterCoop = order.ToList();
			}
			monsterTarget = _enemys;

			BtnStopEnable(false);
			networkView.ChangePlayer(null, null, string.Empty);
			StartCoroutine(ActiveCoop());
		}

		public void ResetUi()
		{
			// Parks the slide-in panel at y -1136, the position DoCoop tweens it back to;
			// ActiveCoop tweens it up to zero.
			tranAnim.localPosition = Vector3.up * -1136;
			transBg.gameObject.SetActive(false);
			goTxt.SetActive(false);

			foreach (var coopRoulette in coopRoulettes)
			{
				coopRoulette.lbUserOwnerName.text = string.Empty;
                coopRoulette.diePrefab.SetActiveIfNot(false);
			}
		}

		#region Logic
		public void RunCoOp()
		{
			// Copies the monsters into the turn order; ActiveCoop has already dropped those with
			// no hp, so only living monsters take turns from here.
			waits.Clear();
			waits.AddRange(monsterCoop);
			Tutorial2.Instance.ShowCoopPopup(() =>
			{
				preSpeeds.Clear();
				// Lets the UI's auto toggle reach ActiveAuto during the phase; OnAffectStop
				// removes it after the last stop.
				battleCtr.battleUI.onActiveAuto = ActiveAuto;
				MonsterTurn(true);

				// Shows a random comment on a repeating run, kept in runs so DoCoop can abort it
				// when the phase ends.
				runs.Add(RunUtils.AddTo(Run.Every(3, 3, () =>
				{
					var text = TextShow.Find(texts, CommentType.RANDOM);
					var strs = BattleService.GetText(battleCtr.model, CommentType.RANDOM, 0, 0);
					if (strs.Count > 0)
						text.Show(
							battleCtr.model,
							strs[RandomService.RandomRange(0, strs.Count - 1, BattleLogic.GetRandomSeed(battleCtr.model, BattleSeed.DEFAULT))],
							0
						);
				})));

				// Darkens every roulette except the one for the first monster, which MonsterTurn
				// has just set as curMonster.
				foreach (var coopRoulette in coopRoulettes)
				{
					if (coopRoulette.roulette.character != curMonster.character)
					{
						coopRoulette.roulette.ShowBlack(true, false, true);
					}
				}
			});
		}

		IEnumerator ActiveCoop()
		{
            battleCtr.battleUI.monsterPanel.isStampCoop = true;

            if (!battleCtr.isHpWarning)
            {
                SoundManager._Instance.FadeOutBgm(0.75f);
			}
			bool flag_Tutorial = TutorialService.IsTutorial();
			yield return null;

			transBg.gameObject.SetActive(true);
			preGaugeRank = damages[0];
			preGaugeAnim = damages[0];



            // Pairs slots with monsters by index; slots beyond the monster count are hidden along
            // with their cut-in, and dead monsters keep their slot but are shown darkened with the
            // die marker.
            for (int i = 0; i < coopRoulettes.Count; i++)
            {
                var coopRoulette = coopRoulettes[i];
                var charCtr = i < monsterCoop.Count ? monsterCoop[i] : null;
                coopRoulette.roulette.Show(charCtr != null);
                coopRoulette.cutIn.transform.parent.gameObject.SetActive(charCtr != null);

				coopRoulette.lbUserOwnerName.text = string.Empty;
                if (flag_Tutorial)
                    coopRoulette.roulette.ActiveFullMp(false);
				if (charCtr != null)
                {
					coopRoulette.roulette.goFullMp.DestroyObjIns();
					coopRoulette.roulette.SetupCharacter(charCtr);
					coopRoulette.roulette.UpdateAvatar(charCtr);
					coopRoulette.roulette.ShowBlack(true, false, true);
					coopRoulette.roulette.ShowCoop();
					coopRoulette.roulette.SetSortOrder(10);
					coopRoulette.roulette.runs.Clear();
					coopRoulette.sprDie.SetActiveIfNot(charCtr.character.hp <= 0);
					coopRoulette.diePrefab.SetActiveIfNot(charCtr.character.hp <= 0);
					if (charCtr.character.hp <= 0)
						coopRoulette.roulette.ShowBlack(true, false, false);

					var name = string.Empty;
					var status2 = string.Empty;
					if (battleCtr.battleUI.displayNames.ContainsKey(charCtr.Player.Id))
					{
						var names = battleCtr.battleUI.displayNames[charCtr.Player.Id].Split('#');
						// Expects the display name as "colour#name" and keeps at most the first two
						// characters of the name part; a value without '#' throws here.
						name = "<#" + names[0] + ">" + names[1].Substring(0, Math.Min(2, names[1].Length));
						status2 = string.Format("<#{0}>{1}", names[0], ConstStr.DefaultStatus);
					}
					coopRoulette.lbUserOwnerName.text = name;
					coopRoulette.coopPlayerName.status1 = name;
					coopRoulette.coopPlayerName.status2 = status2;

					// Only a living monster owned by this client gets OnActive; every other name
					// display is deactivated.
					if (charCtr.character.hp <= 0 || !charCtr.Player.IsMine)
						coopRoulette.coopPlayerName.OnDeactive();
					else
						coopRoulette.coopPlayerName.OnActive(true);

					// Cut-in art is skipped on devices that fail the memory check; the yield
					// spreads each slot's texture load across frames.
					if (DeviceHelper.IsDeviceMemoryOK())
					{
						var bg = CutInBg.Find(cutInBgs, charCtr.character.attribute);
						var texture = bg != null ? bg.texture : null;
						coopRoulette.cutIn.material.SetTexture("_Background", texture);
						yield return null;
						LoadCoopTexture(charCtr.character.masterMonster.LargeImageId, coopRoulette.cutIn.material);
					}
				}
			}

			if (DeviceHelper.IsDeviceMemoryOK())
				animStart.SetTrigger("active");
			gauge = 0;
			preGaugeForAnim = 0;
			playDoubleGause2 = false;
			GaugeAnim.SetTrigger("IDLE");
			// Drops dead monsters after their slots are drawn, so they are shown but never enter
			// the turn order.
			monsterCoop = monsterCoop.Where(m => m.character.hp > 0).ToList();

			UpdateGauges(gauge);

			// Timed sequence: after 0.1 s the summon text appears, coop music starts after
			// playBgm, and after cutInAppear plus appearTxtCoop the roulette effect runs, followed
			// by RunCoOp after runCoop; the tutorial first shows goTxt and waits an extra
			// effectRoulette.
			RunUtils.AddTo(Run.After(0.1f, () =>
			{
				textSummon.EnableImmediately();

				RunUtils.AddTo(Run.After(animTimer.playBgm, () =>
				{
					if (battleCtr.isHpWarning)
						battleCtr.BgmBossLowHp();
					else
						SoundManager._Instance.PlayBgmCoop();
				}));

				RunUtils.AddTo(Run.After(animTimer.cutInAppear, () =>
				{
					RunUtils.AddTo(Run.After(animTimer.appearTxtCoop, () =>
					{
						Action runCoop = () =>
						{
							EffectRoulette();
							RunUtils.AddTo(Run.After(animTimer.runCoop, RunCoOp));
						};
						if (TutorialService.IsTutorial())
						{
							goTxt.SetActive(true);
							RunUtils.AddTo(Run.After(animTimer.effectRoulette, () => ActionUtils.Exec(runCoop)));
						}
						else
							ActionUtils.Exec(runCoop);
					}));
					// Slides the roulette panel from its parked position at y -1136 to zero over
					// one second.
					LeanTween.moveLocal(tranAnim.gameObject, Vector3.zero, 1).setEase(LeanTweenType.easeOutExpo).
	                setOnComplete(delegate() {

	                });
				}));
			}));
		}

		/// <summary>
		/// Loading is asynchronous; the texture is applied to the material only when the callback
		/// runs.
		/// </summary>
		void LoadCoopTexture(string largeImageId, Material material)
		{
			CharacterImageManager.Instance.LoadResourceToTexture(largeImageId, MonsterImageEnum.CHAIN_CUT_IN, delegate (TextureData td)
			{
				GameUtil.SetMaterialTexture(material, td);
			});
		}

		void EffectRoulette()
		{
			goTxt.SetActive(false);
			soundEffect.Play();

			for (int i = 0; i < coopRoulettes.Count; i++)
			{
				var coop = coopRoulettes[i];
				coop.roulette.EffectCoop.EnableImmediately();

				// A second after the coop effect starts, active skills lose their black overlay
				// and, except for miss skills, swap their normal text group for the coop one;
				// DoCoop swaps them back.
				RunUtils.AddTo(Run.After(1, () =>
				{
					foreach (RouletteSkill rouSkill in coop.roulette.skillsIns)
					{
						if(rouSkill.gameObject.activeSelf)
						{
							rouSkill.render.meshBlack.gameObject.SetActive(false);
							
							if (rouSkill.skill.masterSkill.IsMiss) continue;
							
							rouSkill.render.text.gameObject.SetActive(false);
							rouSkill.TextGroupCoop.SetActive(true);
							rouSkill.TextGroup.SetActive(false);
						}
					}
				}));
			}

		}

		/// <summary>
		/// A dead monster's turn is skipped: its slot is darkened and marked, and the next monster
		/// is taken after one second.
		/// </summary>
		public void NextRouletteDie(CoopRoulette coopRoulette, Player player)
		{
            coopRoulette.diePrefab.SetActiveIfNot(true);
			coopRoulette.roulette.ShowBlack(true, false, false);

			RunUtils.AddTo(Run.After(1, () =>
			{
				MonsterTurn(false);
			}));
		}

		/// <summary>
		/// Next roulette.
		/// </summary>
		/// <param name="coopRoulette">Coop roulette.</param>
		/// <param name="player">Player.</param>
		public void NextRoulette(CoopRoulette coopRoulette, Player player)
		{
            Roulette r = coopRoulette.roulette;
            r.ShowBlack(false, true, true);
            coopRoulette.focusPrefab.gameObject.SetActiveIfNot(true);
			// SyncRou prepares the roulette for this turn; it runs at once for other players and
			// one second later for the local player in the mode checked below.
			Action SyncRou = () =>
			{
                r.runs.Clear();
				if (player.IsNpc)
				{
					var skill_no = BattleAI.AutoAttack(battleCtr.model, r.character);
					// Integer Random.Range excludes its maximum, so count is 3, 4 or 5.
					var count = UnityEngine.Random.Range(3, 6);
					// Only the master client drives an NPC's roulette; other clients only call
					// FeverActive(false) and receive its state through OnSyncRou.
					if (battleCtr.Mine.Master)
					{
						// point is the angle divided by 15 and truncated, e.g. an angle of 47
						// gives 3.
						r.point = (int)(r.angle / 15);
						r.RunAutoNoneBadState(skill_no, count);
					}
                    else
                        r.FeverActive(false);
				}
                else
                    r.FeverActive(false);

				r.OnSyncData = OnSyncRou;
				r.OnResult = OnRouletteResult;
				BtnStopEnable(player.IsMine);
				var timeOutDelay = battleCtr.battleUI.TimeOutDelay(turn);
				// Unlocks the sync handler for the new turn; OnSyncRou locks it again once data
				// has been sent or received.
				networkView.UnLock(new OnRpcBytes(OnSyncRou));

                // After the UI's time-out delay the timeout display appears if enabled, and only
                // the owning client binds TimeOut, which stops the roulette through CallStop.
                runTimeOut = RunUtils.AddTo(Run.After(timeOutDelay, () =>
                {

					if (battleCtr.skillControl.IsTimeOut)
						timeOut.Active(player);

					if (player.IsMine)
						timeOut.OnTimeOutAction = TimeOut;
				}));

				// Only the owner gets a stop handler; other clients keep onStop null so a stop
				// press on their side does nothing.
				if (player.IsMine)
				{
					onStop = HandlerStop;
					ActiveAuto(battleCtr.battleUI.isAutoOn);
				}
				else
					onStop = null;
				SoundManager._Instance.PlaySFX(SoundTypeEnum.ROULETTE_START);
			};
			// On the local player's turn the please-stop prompt appears after 6 s unless
			// OnAffectStop cancels it first.
			if (player.IsMine && battleCtr.IsMode(false, true, true))
			{
				mineTurn.EnableImmediately();
				Utils.DoAction(battleCtr.battleUI.alarmAction);
                pleaseStopRun = RunUtils.AddTo(Run.After(6, () =>
                {
                    pleaseStop.gameObject.SetActiveIfNot(true);
                }));
                RunUtils.AddTo(Run.After(1, SyncRou));
            }
            else
            {
                // Other turns register OnChangeCtr so this client restarts the roulette if control
                // passes to it.
                networkView.ChangePlayer(null, OnChangeCtr, string.Empty);
                SyncRou();
            }
		}

		void ActiveAuto(bool active)
		{
			// Only acts on a roulette owned by this client that still has runs, so toggling auto
			// outside a running turn has no effect.
			if (curMonster == null || !curMonster.Player.IsMine)
				return;

			var r = RouletteOf(curMonster);
			if (r.runs.Count <= 0)
				return;

			BtnStopEnable(!active);
			if (active)
			{
				// Saves the current speed before forcing 0.2 and resets the angle so point starts
				// at 0; count is 1 or 2 since integer Random.Range excludes 3.
				preSpeeds.Clear();
				preSpeeds.Add(r.speed);
				r.speed = 0.2f;
				var skill_no = BattleAI.AutoAttack(battleCtr.model, r.character);
				var count = UnityEngine.Random.Range(1, 3);
				r.angle = 0;

				r.point = (int)(r.angle / 15);
				r.RunAutoNoneBadState(skill_no, count);
			}
			else
			{
                // Restores the saved speed, if any, and replaces the auto runs with a plain spin
                // run.
                if(preSpeeds.Count > 0)
                {
                    r.speed = preSpeeds[0];
                    preSpeeds.Clear();
                }
				r.runs.Clear();
				r.runs.Add(RouletteRun.Run());
			}
		}

		/// <summary>
		/// A timeout stops the roulette the same way as the button, through the one-shot onStop.
		/// </summary>
		public void TimeOut()
		{
			CallStop();
		}

		/// <summary>
		/// Matches slots by character and returns null when no slot holds it; CoopRouletteOf
		/// returns the slot itself.
		/// </summary>
		public Roulette RouletteOf(CharacterControl charCtr)
		{
			var coop = coopRoulettes.FirstOrDefault((c) => c.roulette.character == charCtr.character);
			return coop != null ? coop.roulette : null;
		}

		public CoopRoulette CoopRouletteOf(CharacterControl charCtr)
		{
			return coopRoulettes.FirstOrDefault((c) => c.roulette.character == charCtr.character);
		}

		public void MonsterTurn(bool ifirst, float timeAnim = 0)
		{
			// On low-memory devices the dynamic image cache is cleared at each turn.
			if (!DeviceHelper.IsDeviceMemoryOK())
				CharacterImageManager.Instance.ClearDynamicCache();

			var nextIndex = 0;
			// For a later turn the previous roulette is darkened, keeping its gauge view only if
			// the monster lives, its focus is hidden, and the next entry in waits becomes current;
			// if none remains, curMonster is left unchanged.
			if (!ifirst)
			{
				var canShowGause = curMonster.character.hp > 0;
				RouletteOf(curMonster).ShowBlack(true, canShowGause, false);
				var coopRou = CoopRouletteOf(curMonster);
                coopRou.focusPrefab.gameObject.SetActiveIfNot(false);
				nextIndex = waits.IndexOf(curMonster);
				nextIndex++;

				if (nextIndex < waits.Count)
					curMonster = waits[nextIndex];
			}
			else
				curMonster = waits[0];

			// E.g. with three monsters, after the third stop nextIndex is 3, so Coop runs after
			// timeAnim seconds (at least one), letting the gauge tween finish.
			if (nextIndex < waits.Count)
			{
				Action<CoopRoulette, Player> action = NextRouletteDie;
				// A monster whose hp is zero or below at its turn goes through NextRouletteDie
				// instead.
				if (curMonster.character.hp > 0)
					action = NextRoulette;

				ActionUtils.Exec(action, CoopRouletteOf(curMonster), curMonster.Player);
			}
			else
			{
				RunUtils.AddTo(Run.After(Mathf.Max(1, timeAnim), () =>
				{
					Coop(turn);
				}));
			}
		}
		#endregion

		#region Button
        /// <summary>
        /// The stop button does nothing while auto mode is on.
        /// </summary>
        public void OnStop()
		{
            if (battleCtr.battleUI.isAutoOn)
				return;

            CallStop();
		}

		public void OnStopUp()
		{
			goStopPress.SetActive(false);
		}

		public void OnStopDown()
		{
			goStopPress.SetActive(true);
		}

		/// <summary>
		/// Shows either the active stop button or its disabled image, never both.
		/// </summary>
		public void BtnStopEnable(bool iEnable)
		{
			goBtn.SetActive(iEnable);
			goStopDis.SetActive(!iEnable);
		}
		#endregion

		#region Events

		/// <summary>
		/// Clears onStop before invoking it, so a button press and a timeout in the same turn stop
		/// the roulette only once.
		/// </summary>
		void CallStop()
		{
			if (onStop != null)
			{
				var action = onStop;
				onStop = null;
				action();
			}
		}

		public void HandlerStop()
		{
			if (curMonster != null)
				RouletteOf(curMonster).Stop();
		}

		/// <summary>
		/// Fill for one band is (gauge − min)/(max − min) clamped to 0..1 and drawn as a width out
		/// of 350; e.g. band 11–20 with gauge 15 gives 4/9 ≈ 0.44, width ≈ 156. The returned time
		/// is zero when forced, otherwise half the change in fill (0.44 from empty gives 0.22 s),
		/// and UpdateGauges adds it to the next band's delay so bands fill one after another.
		/// </summary>
		float UpdateGauge(int _gauge, CoopDamage coop, float delay, bool iForce = true)
		{
			var percent = (float)(_gauge - coop.gaugeMin) / (coop.gaugeMax - coop.gaugeMin);
			percent = Mathf.Clamp01(percent);
			float max = 350;
			float fromX = coop.gauge.rectTransform.sizeDelta.x / max;
			float fromY = coop.gauge.rectTransform.sizeDelta.y;
			var time = (iForce) ? 0 : Mathf.Abs(percent - fromX);
			time *= 0.5f;
			// A rank animation plays only when this band is not the last one animated and, judged
			// by the gauge field and preGaugeForAnim, the gauge rose into the band's interior,
			// jumped from below its min to at least its max, or fell into its interior.
			var playRankAnim = preGaugeAnim != coop ?
				((gauge > coop.gaugeMin && percent < 1 && preGaugeForAnim < gauge) ||
				(preGaugeForAnim < coop.gaugeMin && gauge >= coop.gaugeMax) ||
				(preGaugeForAnim > gauge && percent < 1 && gauge < coop.gaugeMax && gauge > coop.gaugeMin)) :
				false;

			RunUtils.AddTo(Run.After(delay, () =>
			{
				if (playRankAnim)
				{
					// The first band fires IDLE once per phase (every time in the tutorial), the
					// second and third fire GAUGE2 and GAUGE3, and any other band fires GAUGE4.
					if ((coop == damages[0] && !playDoubleGause2) || TutorialService.IsTutorial())
					{
						GaugeAnim.SetTrigger("IDLE");
						playDoubleGause2 = true;
					}
					else if (coop == damages[1])
						GaugeAnim.SetTrigger("GAUGE2");
					else if (coop == damages[2])
						GaugeAnim.SetTrigger("GAUGE3");
					else if (coop != damages[1])
						GaugeAnim.SetTrigger("GAUGE4");

					preGaugeAnim = coop;
				}

				if (iForce)
					coop.gauge.rectTransform.sizeDelta = new Vector2(percent * max, fromY);
				else
				{
					// Width is read again at run time, so the tween starts from the bar's size
					// when the delay ends rather than when it was scheduled.
					fromX = coop.gauge.rectTransform.sizeDelta.x / max;

					float lastValue = 0;
					// Aborts this band's previous tween so two tweens never drive the same bar.
					coop.runs.ForEach((r) => RunUtils.AbortSafe(r));
					coop.runs.Clear();
					coop.runs.Add(RunUtils.AddTo(Run.Lerp(time, (t) =>
					{
						var nextValue = Mathf.Lerp(fromX, percent, t) * max;
						coop.gauge.rectTransform.sizeDelta = new Vector2(nextValue, fromY);
						// The first frame only records the width; later frames play FlareCoop
						// while the bar grows and FlareCoopMiss while it shrinks, starting the
						// particle system only if it is not already playing.
						if (lastValue != 0)
						{
							string nextFlare = string.Empty;
							if (lastValue < nextValue)
								nextFlare = "FlareCoop";
							else if (lastValue > nextValue)
								nextFlare = "FlareCoopMiss";

							if (nextFlare != string.Empty)
							{
								var flareObj = coop.gauge.gameObject.FindChildName(nextFlare).GetComponent<ParticleSystem>();
								if (!flareObj.isPlaying)
								{
									flareObj.Play();
									flareObj.enableEmission = true;
								}
							}
						}
						lastValue = nextValue;
					})));
				}
			}));

			return time;
		}
		/// <summary>
		/// Sets every coop roulette's speed from the band that now holds gauge, then updates the
		/// bands low to high, or high to low when the gauge dropped, so filling and draining run in
		/// order; returns waiting plus every band's tween time. preGauge is overwritten here, so
		/// callers needing the old value read it first.
		/// </summary>
		float UpdateGauges(int gauge, bool iForce = true, float waiting = 0)
		{
			var damageNow = CoopDamage.Find(damages, gauge);
			foreach (var monCoop in monsterCoop)
			{
				var roulette = RouletteOf(monCoop);
				roulette.speed = damageNow.speed;
			}

			var numWaiting = waiting;
			var orders = new List<CoopDamage>();
			orders.AddRange(damages);

			if (preGauge > gauge)
				orders.Reverse();
			preGauge = gauge;

			foreach (var order in orders)
				numWaiting += UpdateGauge(gauge, order, numWaiting, iForce);

			return numWaiting;
		}

        /// <summary>
        /// Same band sequencing as UpdateGauges, without changing roulette speeds and starting from
        /// no delay.
        /// </summary>
        float UpdateGauges2(int gauge, bool iForce = true)
        {
            float waiting = 0;

            var orders = new List<CoopDamage>();
            orders.AddRange(damages);
            if (preGauge > gauge)
                orders.Reverse();
            preGauge = gauge;

            foreach (var order in orders)
                waiting += UpdateGauge(gauge, order, waiting, iForce);

            return waiting;
        }

        /// <summary>
        /// Receives roulette data from another client, locks the handler for the rest of the turn
        /// and applies the data to the current monster's roulette.
        /// </summary>
        void OnSyncRou(byte[] msg)
		{
            networkView.Lock(new OnRpcBytes(OnSyncRou));
			if (curMonster != null)
				RouletteOf(curMonster).SyncData(ProtoUtils.ToRouData(msg));
		}

		/// <summary>
		/// Called by the local roulette through OnSyncData: sends its state to the other clients,
		/// then locks the handler.
		/// </summary>
		void OnSyncRou(BattleProto.SyncRou data)
		{
            networkView.RpcOtherMeNow(new OnRpcBytes(OnSyncRou), ProtoUtils.GetBytes(data));
			networkView.Lock(new OnRpcBytes(OnSyncRou));
		}

		/// <summary>
		/// Wraps the stopped skill with the current monster as attacker, then starts the stuck
		/// tracker with the next-turn timeout.
		/// </summary>
		public void OnRouletteResult(Roulette.Result result)
		{
            var skill = new SkillResult()
            {
                attacker = curMonster.character,
                skill = result.skill.masterSkill
            };
            OnAffectStop(skill);
			battleCtr.BeginTrackStuck(AppData.GameSetting.TimeOutNextTurn);
		}

		public void OnAffectStop(SkillResult skill)
		{
            // Cancels this turn's timeout, pending controller change and please-stop prompt.
            if (runTimeOut != null)
			{
				timeOut.Stop();
                runTimeOut.Abort();
            }
			
            networkView.ChangePlayer(null, null, string.Empty);
            RunUtils.AbortSafe(pleaseStopRun);
            pleaseStop.gameObject.SetActiveIfNot(false);

            // The gauge is recomputed from all skills so far; preGaugeForAnim keeps the earlier
            // value for UpdateGauge's rank animation check.
            turn.skills.Add(skill);
            preGaugeForAnim = gauge;
			gauge = BattleLogic.GaugeCalculate(turn);
			CoopDamage coop = CoopDamage.Find(damages, gauge);
			// When the band changed, the missile aims at the band just left, otherwise at the
			// current one.
			if (preGaugeRank != coop)
			{
				OnApplyEffect(preGaugeRank);
				preGaugeRank = coop;
			}
			else
				OnApplyEffect(coop);

			// preGauge still holds the last drawn value here, so the text can compare old and new
			// gauge.
			var strGauges = BattleService.GetText(battleCtr.model, CommentType.GAUGE, preGauge, gauge);

			var delay = 0f;
			// A miss comment, when one is available, shows first and pushes the gauge text 0.3 s
			// later.
			if (skill.skill.IsMiss)
			{
				var comments = BattleService.GetText(battleCtr.model, CommentType.MISS, 0, 0);
				if (comments.Count > 0)
				{
					TextShow.Find(texts, CommentType.MISS).Show(
						battleCtr.model,
						comments[RandomService.RandomRange(0, comments.Count - 1, BattleLogic.GetRandomSeed(battleCtr.model, BattleSeed.DEFAULT))],
						0
					);
					delay = 0.3f;
				}
			}

			RunUtils.AddTo(Run.After(delay, () =>
			{
				TextShow.Find(texts, CommentType.GAUGE).Show(battleCtr.model, strGauges);
			}));

            // The last monster's stop plays the final stop sound and detaches the auto toggle.
            int index = waits.IndexOf(curMonster);
            if (index < waits.Count - 1)
			    SoundManager._Instance.PlaySFX(SoundTypeEnum.ROULETTE_STOP);
            else
            {
				if (lastRouletteStop != null) lastRouletteStop.Play();
                battleCtr.battleUI.onActiveAuto = null; 
            }

            SoundManager._Instance.StopSFX(SoundTypeEnum.ROULETTE_START);
			// Animates the bars after a 1 s lead and passes the total time to MonsterTurn, which
			// uses it to delay Coop after the last turn.
			var timeAnim = UpdateGauges(gauge, false, 1);

            RunUtils.AddTo(Run.After(animTimer.nextRou, () =>
			{
                MonsterTurn(false, timeAnim);
			}));
		}

		/// <summary>
		/// Launches a missile from a point offset by (60, 125, 0) in the focused skill's local
		/// space toward the band's RightRect child: MissilePrefab when the gauge rose,
		/// MissMissilePrefab when it fell, none when unchanged; it reads preGauge before
		/// UpdateGauges overwrites it.
		/// </summary>
		void OnApplyEffect(CoopDamage dam)
		{
			if (dam != null && curMonster != null)
			{
				Roulette rou = RouletteOf(curMonster);
				if (rou != null && rou.skillFocus != null)
				{
					var _from = rou.skillFocus.transform.TransformPoint(60, 125, 0);
					_targetGauge = dam.gauge.gameObject.FindChildName("RightRect").transform;
					if (preGauge < gauge)
						OnSpawnEffect(_from, MissilePrefab);
					else if (preGauge > gauge)
						OnSpawnEffect(_from, MissMissilePrefab);
				}
			}
		}

		/// <summary>
		/// Passes the turn to BattleLogic.SkillUtils with the chain callbacks, giving DoCoop as its
		/// last callback.
		/// </summary>
		public void Coop(Turn turn)
		{
			System.Action<Battle, Turn> extraChain = BattleLogic.Chain;
			
			if (battleCtr.IsTutorial)
				extraChain = BattleLogic.Chain;

			BattleLogic.SkillUtils(battleCtr.model, turn, extraChain, BattleLogic.DoChain, () =>
			{
			}, null, DoCoop);
        }

		public void DoCoop(Battle battle, Turn _turn)
		{
            // Disables input, recomputes gauge, aborts the random comments and starts the screen
            // change.
            EnableRaycaster(false);
			networkView.ClearChangePlayer();
			preGaugeForAnim = gauge;
			gauge = BattleLogic.GaugeCalculate(turn);

			var summonMonster = turn.SummonMonster;
			GameUtil.RunAbort(runs);
			tranGogo.gameObject.SetActive(false);
			apChangeScreen.Enabled();

			if (summonAppear != null)
				summonAppear.Play();

            battleCtr.battleUI.monsterPanel.LockMenu(true);
			isPlayingSummon = true;

            // After the screen-change time the panel slides back down, skill texts return to their
            // normal group, and the summon is called.
            RunUtils.AddTo(Run.After(battleCtr.battleUI.param.timeChangeScreen, ()=>
			{
                transBg.gameObject.SetActive(false);
				LeanTween.moveLocal(tranAnim.gameObject, Vector3.up * -1136, 1.5f).setEase(LeanTweenType.easeOutBack);
				waits = monsterCoop;

				for (int i = 0; i < coopRoulettes.Count; i++)
				{
					var coopRoulette = coopRoulettes[i];
					foreach (RouletteSkill rouSkill in coopRoulette.roulette.skillsIns)
					{
						if(rouSkill.gameObject.activeSelf)
						{
							if (rouSkill.skill.masterSkill.IsMiss) continue;

							rouSkill.render.text.gameObject.SetActive(true);
							rouSkill.TextGroupCoop.SetActive(false);
							rouSkill.TextGroup.SetActive(true);
						}
					}
				}

        Logger.LogMe("Begin loading summon monster");
                Ref.Battle().battleUI.CallSummon(
					summonMonster,
          turn,
					null,
					loadAnimationCallBack: (timeShow) =>
					{
            Logger.LogMe("Finish loading summon monster");
                        EnableAllGaugeRank(false);
						var fevergauge = Ref.Battle().battleUI.feverGauge.GetComponent<FeverGaugeUI>();
						fevergauge.ResetLayer();
						var ticketExchanger = Ref.Battle().battleUI.canvas8.GetComponent<Canvas>();
						if (ticketExchanger != null)
							ticketExchanger.sortingOrder = 12;

			          if (!TutorialService.IsTutorial())
			          {
				          foreach (CharacterControl charCtrl in Ref.Battle().battleUI.monsterPanel.monsterItems)
				          {
					          var monsterPanel = charCtrl.GetComponent<MonsterPanelItem>();
					          monsterPanel.effectTurnNum.SetActive(true);
					          monsterPanel.canvasMonsterItem.gameObject.SetActive(true);
					          monsterPanel.CoopOnOff(false);
				          }
			          }

                     SoundManager._Instance.FadeOutBgm(0.75f);

							// Stage or boss music returns at half the show time; at its end the UI
							// is reset, the menu unlocked, the turn finished and tutorial
							// downloads resumed.
							RunUtils.AddTo(Run.After((timeShow/2), () => 
							{
								SoundManager._Instance.StopFadeOut();
								battleCtr.BgmStageOrBoss();
							}));

							RunUtils.AddTo(Run.After(timeShow, () =>
							{
								ResetUi();
								battleCtr.battleUI.monsterPanel.LockMenu(false);
								battleCtr.OnFinish(turn, false);
								
                    // Prevent dowload when coop
                    if (TutorialService.IsTutorial())
                        TutorialManager.Instance.PauseDownloadThread = false;
							}));
						});
			}));
		}

		/// <summary>
		/// When control passes to this client while the current monster is its own, the roulette
		/// runs are cleared and the turn restarts through NextRoulette.
		/// </summary>
		public void OnChangeCtr(Player quitter, Player owner)
		{
			if (owner.IsMine && curMonster != null && curMonster.Player.IsMine)
			{
				var coopRoulette = CoopRouletteOf(curMonster);
				coopRoulette.roulette.runs.Clear();
				NextRoulette(coopRoulette, curMonster.Player);
			}
		}
		#endregion

		/// <summary>
		/// Replaces each slot's roulette with a clone of the prefab under its position, holding six
		/// skill entries.
		/// </summary>
		public void InstanceRou(Roulette prefab)
		{
			foreach (var coopRoulette in coopRoulettes)
			{
				coopRoulette.roulette = GameUtil.Clone(prefab, coopRoulette.position);
				coopRoulette.roulette.CloneSkills(6);
			}
		}

		/// <summary>
		/// Copies the tuning fields onto the missile, shrinks it to 1/100 scale and places it at
		/// from after activation; its target is the _targetGauge set by OnApplyEffect.
		/// </summary>
		void OnSpawnEffect(Vector3 from, GameObject go)
		{
            soundGaugeUp.Play();
			GameObject missile = Instantiate(go);
			HomingMissile hm = missile.GetComponent<HomingMissile>();
			hm.target = _targetGauge;
			hm.hasSplit = false;
			hm.splitMissile = splitMissile;
			hm.amountToSplit = amountToSplit;
			hm.damping = damping;
			hm.moveOnTime = true;
			hm.time = timeTweenEffect;
			hm.retargetRadius = retargetRadius;
			hm.drivespeed = drivespeed;
			hm.autoDestroy = autoDestroy;
			hm.timeAutoDestroy = timeAutoDestroy;
			hm.dimSpeed = dimSpeed;
			missile.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
			missile.SetActive(true);
            missile.transform.position = from;
		}

		private void EnableRaycaster(bool enable)
		{
			raycaster.enabled = enable;
		}
	}
}
