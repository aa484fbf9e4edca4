/*
 * Runs one character's special-skill minigame in a networked battle. Active resets the gauge,
 * picks a tap, aimed-tap or swipe table pair and starts a timed intro. Each input advances curIdx
 * through the OnNext overloads, which look up damage and gauge percent and redraw. Stop or the
 * auto-stop timer ends the run, and OnStop plays the win or lose cut-in before handing a
 * SpecialSkillResult to OnStopAction. Only the owning client, or the master for an NPC, advances
 * or stops the count and sends it to others as a 4-byte RPC payload, while Update eases the gauge
 * bar toward curPercent each frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
	public class PlayerSpecialSkill : MonoBehaviour
	{
		/// <summary>
		/// Passed to Utils.ValueTo as the rate at which the displayed gauge value chases
		/// curPercent.
		/// </summary>
		private const float GAUGE_SPEED = 200;		
		/// <summary>
		/// Seconds the gauge stays open before the auto-stop timer calls Stop, unless
		/// DisableAutoStop is set; OnStop clears that flag again at the end of every run.
		/// </summary>
		public static float PLAY_TIME = 5;
		public GameObject  actionText;
		public GameObject  gaugeObj;

		public GameObject pushPanel;
		public CanvasGroup curPlayerName;
		public UnityEngine.UI.Text CurPlayerName;

		public AttachPrefab goCutinLoop;
		public AttachPrefab goCutInWin;
		public AttachPrefab goCutInLose;

		//gauge
		[SerializeField]
		private GameObject goEffects;
		[SerializeField]
		private string goEffectsName;

		private CharacterControl charControl;
		private Run autoStop;
		public Action<SpecialSkillResult> OnStopAction;
		public Action triggerOnStop;


		//gauge colors
		public RectTransform gaugeBlue;
		public RectTransform gaugeGreen;
		public RectTransform gaugeRed;
	
		public GameObject[] step1Objects;
		public GameObject[] step2Objects;
		public GameObject[] step3Objects;

		public static bool DisableAutoStop
		{
			get;
			set;
		}

        public static bool ForceKillEnemies
        {
            get;
            set;
        }

		//TAP
		public static readonly int[] TAP_PERCENT = new int[]{ 0, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100, 110, 120, 130, 140, 150, 160, 170, 180, 190, 200, 210, 220, 230, 240, 250, 260, 270, 280, 290, 300};
		/// <summary>
		/// Indexed in parallel with TAP_PERCENT by curIdx, and both hold 31 entries: index 12 gives
		/// a 120% gauge and 102 damage, and index 31 ends the skill. Every damage table tops out at
		/// 120, the cap that the auto-tap and auto-mode checks compare against.
		/// </summary>
		public static readonly int[] TAP_DAMAGE  = new int[]{    0, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100, 101, 102, 103, 104, 105, 106, 107, 108, 109, 110, 111, 112, 113, 114, 115, 115, 115, 115, 115, 120};
		
		/// <summary>
		/// Aimed-tap pair with 16 entries each: index 4 reaches 100% with 100 damage, the point
		/// where a skill without an attack effect stops.
		/// </summary>
		public static readonly int[] TAP_EXACTLY_PERCENT = new int[]{ 0, 25, 50, 75, 100, 120, 140, 160, 180, 200, 220, 240, 260, 280, 290, 300};
		public static readonly int[] TAP_EXCATLY_DAMAGE  = new int[]{    0, 25, 50, 75, 100, 102, 104, 106, 108, 110, 111, 112, 113, 115, 115, 120};

		/// <summary>
		/// Swipe pair with 8 entries each, so fewer inputs climb faster: index 3 gives 150% and 105
		/// damage.
		/// </summary>
		public static readonly int[] SWIPE_EXACTLY_PERCENT = new int[]{0, 50 , 100, 150, 200, 233, 266, 300};
		public static readonly int[] SWIPE_EXACTLY_DAMAGE  = new int[]{0, 50 , 100, 105, 110, 113, 115, 120};


		/// <summary>
		/// These point at one of the static table pairs chosen in StartAction, and OnNext reads
		/// both with the same index.
		/// </summary>
		private int[] percents;
		private int[] damages;

		private int curIdx;
		private int damage;

		private AppData.MasterSkill skill;

		private SpecialSkillAction specialSkillAction;

		public Transform actionPosition;

		/// <summary>
		/// Previous gauge percent, used only to detect crossing the 100, 200 or 300 boundary for
		/// the full sound.
		/// </summary>
		private int lastPercent;
		public TMPro.TextMeshProUGUI textPercent1;
		public TMPro.TextMeshProUGUI textPercent2;
		public TMPro.TextMeshProUGUI textPercent3;

		public SpecialTextEffect specialTextEffect;
		private BattleControl battleCtr;

		private Run autoTap;
		public GameObject textTap;
		public GameObject textTapExactly;
		public GameObject textSwipe;

		//sounds
		public AttachSound startSound;
		public AttachSound gaugeUpSound;
		public AttachSound gaugeFullSound;
		public AttachSound successSound;

		public void Awake()
		{
			// Registers the RPC receivers for single input steps and for the final damage result.
			networkView.AddRpc(OnNext, "OnNext", true, true, true);
			networkView.AddRpc(OnStop, "OnStop", true, true, true).CheckPoint(true, false);
		}

		private void Start ()
		{
			ResetUi();

			battleCtr = FindObjectOfType<BattleControl>();
			// The input widget is instantiated under actionPosition here, and battleCtr is also
			// set here, so Active relies on Start having already run.
			GameObject prefab = Utils.AddChild("Battle/SpecialSkillAction", actionPosition);
			specialSkillAction = prefab.GetComponent<SpecialSkillAction>();
		}

		public NetworkView networkView;

		public TMPro.TextMeshProUGUI textUnder100;
		public TMPro.TextMeshProUGUI textOver100;

		private bool isAtkEffect = false;

		public Character TargetCharacter;

		private void Update()
		{
			// uiPercent lags curPercent; Active sets it to -1 so the first frame after a reset
			// always redraws.
			if (uiPercent != curPercent)
			{
				uiPercent = Utils.ValueTo(uiPercent, curPercent, GAUGE_SPEED);
				FillAmount( (int) uiPercent);
			}		
		}


		/// <summary>
		/// Only the bar for the tier containing percent is resized, at 580 units wide when full:
		/// 150 sets green to 0.5 × 580 = 290. Lower tiers keep whatever width earlier frames gave
		/// them.
		/// </summary>
		private void FillAmount(int percent){
			if (percent <= 100){
				float f =percent/100f;
				gaugeBlue.sizeDelta = new Vector2(f*580f ,gaugeBlue.sizeDelta.y);
			}else if(percent <= 200){
				float f =(percent-100)/100f;
				gaugeGreen.sizeDelta = new Vector2(f*580f ,gaugeGreen.sizeDelta.y);
			}else{
				float f =(percent-200)/100f;
				gaugeRed.sizeDelta = new Vector2(f*580f ,gaugeRed.sizeDelta.y);
			}

		}

		private void ResetUi()
		{
			Utils.ActiveObject(gaugeObj, false);
			Utils.ActiveObject(actionText, false);

			Utils.ActiveObjects(step1Objects, false);
			Utils.ActiveObjects(step2Objects, false);
			Utils.ActiveObjects(step3Objects, false);

			gaugeBlue.sizeDelta = new Vector2(0, 40f);
			gaugeGreen.sizeDelta = new Vector2(0, 40f);
			gaugeRed.sizeDelta = new Vector2(0, 40f);

			Utils.ActiveObject(textTap, false);
			Utils.ActiveObject(textTapExactly, false);
			Utils.ActiveObject(textSwipe, false);
		}

		/// <summary>
		/// Plays the full sound when a step moves from below a tier boundary to at or above it, for
		/// example 90 → 100 or 180 → 220. A single jump across two boundaries still plays it once,
		/// and nothing plays after lastPercent reaches 300.
		/// </summary>
		private void UpdatePercent(int toPercent){			
			if(lastPercent<100){				
				if(toPercent>=100){
					GaugeFull();
				}				
			}else if(lastPercent<200){				
				if(toPercent>=200){
					GaugeFull();
				}				
			}else if(lastPercent<300){				
				if(toPercent>=300){
					GaugeFull();
				}				
			}

			lastPercent = toPercent;
			curPercent = toPercent;
		}

		private void GaugeFull(){
			if(gaugeFullSound!=null){
				gaugeFullSound.Play();
			}

		}

		/// <summary>
		/// Shows exactly one of the three step groups: the first up to 100, the second from 101 to
		/// 200, and the third above 200.
		/// </summary>
		private void UpdateUi(int percent)
		{
			if (percent <= 100)
			{
				Utils.ActiveObjects(step1Objects, true);
				Utils.ActiveObjects(step2Objects, false);
				Utils.ActiveObjects(step3Objects, false);
			}
			else if (percent <= 200)
			{
				Utils.ActiveObjects(step1Objects, false);
				Utils.ActiveObjects(step2Objects, true);
				Utils.ActiveObjects(step3Objects, false);
			}
			else 
			{
				Utils.ActiveObjects(step1Objects, false);
				Utils.ActiveObjects(step2Objects, false);
				Utils.ActiveObjects(step3Objects, true);
			}
		}

		/// <summary>
		/// The damage value itself is what appears with a percent sign on all three labels.
		/// </summary>
		private void UpdateDamageUi(int damage){
			string percentStr = string.Format("{0}%", damage);
			textPercent1.text = percentStr;
			textPercent2.text = percentStr;
			textPercent3.text = percentStr;
		}

		/// <summary>
		/// Chooses the tables and instruction labels for the action, then schedules the intro. The
		/// prompt appears at 0.5 s, the input panel slides in at 1.0 s (plus 0.2 s for a local
		/// owner), and the gauge goes live at 1.5 s.
		/// </summary>
		private void StartAction(SpecialActionEnum specialAction)
		{
			specialSkillAction.Active(specialAction, false);

			switch(specialAction)
			{
			case SpecialActionEnum.TAP:
				Utils.ActiveObject(textTap, true);
				percents = TAP_PERCENT;
				damages = TAP_DAMAGE;
				textUnder100.text = "連打で発動";
				textOver100.text = "連打でダメージ増加";
				break;
			case SpecialActionEnum.TAP_EXACTLY:
				Utils.ActiveObject(textTapExactly, true);
				percents = TAP_EXACTLY_PERCENT;
				damages = TAP_EXCATLY_DAMAGE;
				textUnder100.text = "狙って発動";
				textOver100.text = "狙ってダメージ増加";
				break;
			case SpecialActionEnum.SWIPE_EXACTLY:
				Utils.ActiveObject(textSwipe, true);
				percents = SWIPE_EXACTLY_PERCENT;
				damages = SWIPE_EXACTLY_DAMAGE;
				textUnder100.text = "スワイプで発動";
				textOver100.text = "スワイプでダメージ増加";
				break;
			}


			RunUtils.AddTo(Run.After (0.5f, () => {
				actionText.SetActive(true);

			}));

			RunUtils.AddTo(Run.After(1.0f, 
				()=>{
					if(charControl.Player.IsMine) {
						RunUtils.AddTo(Run.After (0.2f, ()=>{
							LeanTween.moveLocal(pushPanel, Vector3.zero, 0.3f);
						}));

					}
					else {
						// For a remote owner, the panel slides in only if ownership of this player
						// moves to the local client.
						networkView.ChangePlayer(charControl.Player, (q, o) => {
							if(o.IsMine && charControl.Player.IsMine) {
								LeanTween.moveLocal(pushPanel, Vector3.zero, 0.3f);
							}
						}, "Player SS");
					}

					// Here the gauge goes live: a remote owner's name is tinted by slot when a
					// colour exists for it, the auto-stop timer and auto mode start, and an NPC is
					// driven by BattleAI timings on the master only.
					RunUtils.AddTo(Run.After(0.5f, ()=>{
						if(!charControl.Player.IsMine)
						{
							CurPlayerName.text = charControl.Player.Name;
							if(charControl.Player.Slot < battleCtr.battleUI.param.playerColors.Count)
							{
								CurPlayerName.color = battleCtr.battleUI.param.playerColors[ charControl.Player.Slot ];
							}
							curPlayerName.alpha = 1;
						}

						gaugeObj.SetActive(true);

						battleCtr.SpecialSkillOn(true);
						actionText.SetActive(false);

						if (!DisableAutoStop)
						{
							autoStop = RunUtils.AddTo(Run.After(PLAY_TIME, Stop));
						}

						specialSkillAction.Play();
						ActiveAuto(battleCtr.battleUI.isAutoOn);

						if (charControl.Player.IsNpc && battleCtr.Mine.Master)
						{
							AutoTap(BattleAI.TapSpecialSKill(battleCtr.model, specialAction));
						}

						// The OnNext and OnStop segments are cleared and unlocked only now, once
						// input is open; OnStop locks them again with LockDefaults.
						networkView.ClearSegment(OnNext);
						networkView.ClearSegment(OnStop);
						networkView.UnLock(OnNext, true);
						networkView.UnLock(OnStop, true);
					}));

				})
			);

			goCutinLoop.OnCreateGo = OnCreatGo;
			goCutInWin.OnCreateGo = OnCreatGo;
			goCutInLose.OnCreateGo = OnCreatGo;

			battleCtr.battleUI.turnPlayer.DestroyIns();

			// The load callback calls through this field rather than capturing the delegate, so it
			// uses whatever the field holds when the texture arrives; OnStop sets it to null.
			actionLoadImg = tex => {
				goCutinLoop.SetTextureSafe(new TextureData[] { tex });
				goCutinLoop.EnableImmediately();
			};

			Utils.AfterOneFrame(() => {
				CharacterImageManager.Instance.LoadResourceToTexture(charControl.character.masterMonster.LargeImageId, MonsterImageEnum.SPECIAL, tex => {
					ActionUtils.Exec(actionLoadImg, tex);
				});
			});
		}

		Action<TextureData> actionLoadImg;

		Action<bool> saveActiveAuto;

		/// <summary>
		/// Called directly when the gauge starts, and installed as battleUI.onActiveAuto during the
		/// skill so that toggling auto mode restarts or cancels the auto-tapper.
		/// </summary>
		private void ActiveAuto(bool active)
		{
			RunUtils.AbortSafe(autoTap);

			// Returns for every player not owned here, except an NPC on a non-master client; this
			// return also leaves specialSkillAction's OnNext and IsAuto untouched.
			if (!charControl.Player.IsMine && (!charControl.Player.IsNpc || battleCtr.Mine.Master))
			{
				//自分以外のプレイヤーは場外こんぼの場合あるため、オート弾き除きます。

				return;
			}

			if (active)
			{
				float time = 0.25f;
				if (specialSkillAction.ActionType == SpecialActionEnum.SWIPE_EXACTLY)
				{
					time = 0.8f;
				}
				// The period is halved: 0.25 → 0.125 s for taps and 0.8 → 0.4 s for swipes.
				time = time * 0.5f;

				autoTap = RunUtils.AddTo(Run.Every(0.5f, time, () => {
					// 120 is the last entry of every damage table, so once it is reached auto mode
					// stops instead of tapping further.
					var MAX_SPECIAL_SKILL_DAMAGE = 120;
					if (damage < MAX_SPECIAL_SKILL_DAMAGE)
					{
						TapAuto();
					}
					else
					{
						Stop();
					}
				}));
			}

			specialSkillAction.OnNext = OnNext;
			specialSkillAction.IsAuto = active;
		}

		/// <summary>
		/// Consumes the list it is given, one delay per step, and each delay counts from the
		/// previous step: [0.3, 0.2] fires OnNext at 0.3 s and 0.5 s. The next step is scheduled
		/// before OnNext runs, and aborting autoTap ends the chain.
		/// </summary>
		private void AutoTap(List<float> times)
		{
			if (times.Count == 0)
			{
				return;
			}

			var time = times[0];
			times.RemoveAt(0);

			RunUtils.AbortSafe(autoTap);
			autoTap = RunUtils.AddTo(Run.After(time, () => {
				AutoTap(times);
				OnNext();
			}));
		}

		private void TapAuto()
		{
			specialSkillAction.AutoAction();
		}

		/// <summary>
		/// Searches each created cut-in object for the child named goEffectsName. When several
		/// match the last one wins, and a miss keeps the previous goEffects.
		/// </summary>
		public void OnCreatGo (GameObject[] gOins)
		{
			foreach (var item in gOins)
			{
				var childGo = GameUtil.FindChildName(item, goEffectsName);
				if (childGo != null)
                    goEffects = childGo;
			}

			UpdateBgEffects();
		}

		public void UpdateBgEffects ()
		{
			if(goEffects != null)
			{
				// Scales from 0.3 at zero damage to 1.0 at 100 or more: damage 50 gives 0.5 × 0.7
				// + 0.3 = 0.65.
				var factor = Mathf.Clamp01(damage / 100.0f);
				float scaleFactor = factor * 0.7f + 0.3f;
				goEffects.transform.localScale = Vector3.one * scaleFactor;
			}
		}

		/// <summary>
		/// Resets the index, damage and gauge before StartAction so nothing carries over from a
		/// previous run. It then swaps in ActiveAuto as the auto-mode handler until Stop restores
		/// the saved one.
		/// </summary>
		public void Active(CharacterControl charControl, Character targetCharacter)
		{
			battleCtr.battleUI.monsterPanel.SpecialSkillOnOff(true);

			if(startSound != null)
			{
				startSound.Play();
			}

			this.charControl = charControl;
			this.TargetCharacter = targetCharacter;

			skill = charControl.character.specialSkill;

			isAtkEffect = BattleService.IsAtkEffect(skill);

			ResetUi();

			curPlayerName.alpha = 0;

			damage = 0;
			curIdx = 0;

			lastPercent = 0;
			uiPercent = -1;
			UpdatePercent(0);

			UpdateUi(0);
			UpdateDamageUi(damage);

			var skillInfo = charControl.character.specialSkill;

            // Any special action other than the two aimed kinds falls back to TAP.
            var action = SpecialActionEnum.TAP;
            switch(skillInfo.SpecialAction)
            {
                case SpecialActionEnum.TAP_EXACTLY:
                case SpecialActionEnum.SWIPE_EXACTLY:
                    action = skillInfo.SpecialAction;
                    break;
            }

            StartAction(action);

            goCutInWin.SetText (charControl.character.UserSpecialSkillSpeech, 0);

			networkView.ClearChangePlayer();
			saveActiveAuto = battleCtr.battleUI.onActiveAuto;
			battleCtr.battleUI.onActiveAuto = ActiveAuto;
		}

		private void OnNext()
		{
			// In auto mode, steps are dropped once damage reaches the 120 cap.
			if (battleCtr.battleUI.isAutoOn)
			{
				var MAX_SPECIAL_SKILL_DAMAGE = 120;

				if (damage >= MAX_SPECIAL_SKILL_DAMAGE)
				{
					return;
				}
			}


			// Only the authority for this player advances curIdx: the owner, or the master for an
			// NPC. It sends the new index rather than an increment, so receivers set the same
			// value.
			if (charControl.Player.IsMine || charControl.Player.IsNpc && battleCtr.Mine.Master)
			{
				curIdx++;

				networkView.RpcOther(OnNext, BitConverter.GetBytes(curIdx));

				OnNext(curIdx);
			}
		}

		public void OnNext(byte[] bytes)
		{
			// Reads the 4-byte index written by BitConverter.GetBytes on the sender.
			OnNext(BitConverter.ToInt32(bytes, 0));
		}

		public void OnNext(int _curIdx)
		{
			curIdx = _curIdx;

			// An index past the table end, such as swipe index 8, stops the skill instead of
			// reading out of range.
			if (curIdx < percents.Length)
			{
				damage = damages[curIdx];
				int percent = percents[curIdx];

				UpdateDamageUi(damage);
				UpdateUi(percent);
				UpdatePercent(percent);


				UpdateBgEffects();

				if(gaugeUpSound != null)
				{
					gaugeUpSound.Play();
				}

				// A skill without an attack effect ends as soon as the gauge reaches 100%.
				if (!isAtkEffect && percent >= 100)
                {
					Stop();
				}


				//for test case
				if (DisableAutoStop && damage >= 120)
				{
					Stop();
				}
			}
			else
			{
				Stop();
			}
		}

		public void OnChangeCtr(Player quitter, Player owner)
		{
		}

		/// <summary>
		/// The authority broadcasts the final damage and applies it locally; other clients apply it
		/// only if ownership of this player passes to them. Either way, the auto-mode handler saved
		/// in Active is restored.
		/// </summary>
		private void Stop()
		{
			curPlayerName.alpha = 0;
			StopControl();

			if (charControl.Player.IsMine || charControl.Player.IsNpc && battleCtr.Mine.Master)
			{
				networkView.RpcOther(OnStop, BitConverter.GetBytes(damage));
				OnStop(damage);
			}
			else
			{
				networkView.ChangePlayer(charControl.Player, (q, o) => {
					if(o.IsMine && charControl.Player.IsMine) {
						OnStop(damage);
					}
				}, "PlayerSS => Stop");
			}

			battleCtr.battleUI.onActiveAuto = saveActiveAuto;
		}

		private void StopControl()
		{
			curPlayerName.alpha = 0;

			specialSkillAction.Stop();

			RunUtils.AbortSafe(autoStop);
			RunUtils.AbortSafe(autoTap);

			// Slides the input panel 500 units below its rest position.
			LeanTween.moveLocal(pushPanel, new Vector3(0,-500,0), 0.3f);

		}

		public void OnStop(byte[] bytes)
		{
			OnStop(BitConverter.ToInt32(bytes, 0));
		}

		/// <summary>
		/// Final step of a run on every client: it clears the test flag and relocks RPCs, shows the
		/// win or lose cut-in after 0.3 s, and reports the result 1.5 s after that.
		/// </summary>
		public void OnStop(int _damage)
		{
			DisableAutoStop = false;
			networkView.LockDefaults();

			damage = _damage;
			networkView.ClearChangePlayer();

			StopControl();

			RunUtils.AddTo(Run.After(0.3f, () => {

				actionLoadImg = null;

				RunUtils.AddTo(Run.After(0.1f, () => {
					goCutinLoop.DestroyObjIns();
				}));

				float damageFactor = 0;
				// Damage of 100 or more counts as success, with damageFactor = damage / 100, so
				// 115 gives 1.15. Below 100 the factor stays 0 and the lose cut-in plays.
				if (_damage >= 100)
				{
					damageFactor = _damage / 100.0f;
					goCutInWin.SetText(string.Format("{0}%", damage), 1, 2, 3);

					goCutInWin.SetEnable(false);
					// Uses win cut-in variant 2 above 110 damage, otherwise variant 1.
					goCutInWin.SetEnable(true, _damage > 110 ? 2 : 1);

					Utils.AfterOneFrame(() => {
						CharacterImageManager.Instance.LoadResourceToTexture(charControl.character.masterMonster.LargeImageId, MonsterImageEnum.SPECIAL, tex => {
							goCutInWin.EnableImmediately();
							goCutInWin.SetTexture(tex);
						});
					});

					string voiceId = charControl.character.specialSkill.VoiceId;
					// A valid voice id plays the character's voice instead of the generic success
					// sound.
					if (Utils.IsValideId(voiceId))
					{
						AutoDestroySound.Play(voiceId, transform);
					}
					else
					{
						successSound.Play();
					}
				}
				else
				{
					Utils.AfterOneFrame(() =>
					{
						CharacterImageManager.Instance.LoadResourceToTexture(charControl.character.masterMonster.LargeImageId, MonsterImageEnum.SPECIAL, tex =>
						{
							goCutInLose.EnableImmediately();
							goCutInLose.SetTexture(tex);
						});
					});
				}

				gaugeObj.SetActive(false);
				battleCtr.SpecialSkillOn(false);

				RunUtils.AddTo(Run.After(1.5f, () => {
					if (OnStopAction != null)
					{
                        // ForceKillEnemies is one-shot and is consumed only when OnStopAction is
                        // set.
                        if (ForceKillEnemies)
                        {
                            ForceKillEnemies = false;
                            battleCtr.KillEnemiesSpecialSkill();
                        }

                        var ret = new SpecialSkillResult();
                        ret.charControl = charControl;
                        ret.skill = Skill.CreateFrom(charControl.character.specialSkill, damageFactor);
                        ret.target = TargetCharacter;

                        OnStopAction(ret);
					}

					if (triggerOnStop != null)
					{
						triggerOnStop();
						// Cleared after one call, so a trigger fires for a single run only.
						triggerOnStop = null;
					}

					battleCtr.battleUI.monsterPanel.SpecialSkillOnOff(false);
				}));
			}));
		}

		#pragma warning disable
		/// <summary>
		/// Displayed and target gauge percents; Update eases the first toward the second.
		/// </summary>
		private float uiPercent;
		private float curPercent;
		#pragma warning restore
	}
}
