/*
 * Runs a timed tap contest for a character's special skill: opponents push a shared gauge back and
 * forth, and the final position scales the skill's damage. Active, ActiveBigFight and ActiveArena
 * each set up the UI and plug mode-specific handlers into the _action delegates. ActiveSpecSkill
 * and ActiveNormal then play the intro effects and call AppearControl, which opens input and
 * starts the timers. Every hit, whether from the local player, auto mode, bots or the simulated
 * enemy, is sent over networkView to OnHitFrom, which moves curPercent; Update eases the on-screen
 * gauge toward it. Stop lets the master settle the result, and OnStop restores the UI and reports
 * a SpecialSkillResult through OnStopAction.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using Battle;
using BattleProto;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Battle
{
    /// <summary>
    /// One instance drives one contest at a time; curPercent, _hits, the hit counters and the
    /// scheduled Runs are shared state that Begin resets and OnStop/OnStopArena tear down.
    /// </summary>
    public class EnemySpecialSkill : MonoBehaviour
    {
        /// <summary>
        /// Easing speed handed to Utils.ValueTo in Update when the gauge fill chases its target
        /// value.
        /// </summary>
        const float GAUGE_SPEED = 2f;
        /// <summary>
        /// Length of the contest in seconds; AppearControl schedules Stop after this delay, and
        /// CalGaugeStep spreads the simulated enemy hits across it.
        /// </summary>
        public float TIME = 5f;
        public UnityEngine.UI.Image gaugePlayer;
        public RectTransform hitImage;
        public GameObject pushPanel;

        #region - - Nửa 1: Hiệu ứng khi xuất hiện skill tộc và kết thúc tộc
        //Hiệu ứng khi xuất hiện skill tộc và kết thúc tộc
        private Run enemyHit;
        /// <summary>
        /// Run that calls Stop once TIME has elapsed; it is aborted in OnStop so a contest that
        /// already ended is not stopped twice.
        /// </summary>
        private Run autoStop;
        /// <summary>
        /// Receives the outcome after the closing animation; when it is null, the cleanup still
        /// runs but no result is produced.
        /// </summary>
        public Action<SpecialSkillResult> OnStopAction; 
        public AttachPrefab readyGo;
        public AttachPrefab playerVsEnemy;
        public AttachPrefab cutInLoop;
        public AttachPrefab bum;
        public AttachPrefab playerWin;
        public AttachPrefab enemyLose;
        public AttachPrefab enemyWin;   

        [SerializeField]
        private CharacterControl charControl;
        [SerializeField]
        private CharacterControl charAnti;
        private List<CharacterControl> charAntis;
        /// <summary>
        /// Off-screen local position for pushPanel; ResetUi and both stop paths move the panel
        /// here, and ActiveNormal tweens it to zero to show it.
        /// </summary>
        private Vector3 hidePos = new Vector3(0f, -600f, 0f);

        #endregion

        #region - -  Nửa 2: Hiển thị màn hình chọn quái
        //Hiển thị màn hình chọn quái
        public AttachPrefab turnEnemySpecialSkill;
        public AttachPrefab rouChoseAnti;
        public Roulette choseAnti;
        #endregion

        #region - - Nửa 3: Tap từ màn hình, tap sẽ tạo ra số bước di chuyển của skill tộc (mỗi tap sẽ tạo ra battle.proto và gửi lên sever, sever trả lên máy player thì mới show hiệu ứng )
        /// <summary>
        /// Seconds between simulated enemy hits, computed in CalGaugeStep as TIME divided by
        /// enemyTaps.
        /// </summary>
        private float enemyInterval;
        /// <summary>
        /// Gates the gauge easing in Update; AppearControl sets it once the contest opens.
        /// </summary>
        private bool enableTap;
        public SpecialSkillAction specialSkillAction;
        public Transform actionPosition;

        private BattleControl battleCtr;
        #endregion

        #region - - Nửa 4: Hiển thị % trên 2 thanh

        /// <summary>
        /// Gauge position from 0 to 100, starting at 50 in Begin; in non-PvP, own-team hits lower
        /// it and other-team hits raise it.
        /// </summary>
        private double curPercent;

        public CanvasGroup curPlayerName;
        public UnityEngine.UI.Text CurPlayerName;


        public NetworkView networkView;
        /// <summary>
        /// Number of simulated enemy hits per contest, derived from difficulty and rarity in
        /// CalGaugeStep.
        /// </summary>
        int enemyTaps;

        SpecialActionEnum actionType;

        //them sound
        public AttachSound soundActive;
        public AttachSound startSound;
        public AttachSound gaugeUpSound;
        public AttachSound successSound;
        public AttachSound successSound2;
        #endregion

        public GameObject textSingle;
        public TMPro.TextMeshProUGUI text;

        /// <summary>
        /// PvP hit tallies: hitCtr counts hits from the skill owner's team and hitAnt counts hits
        /// from the other team; Begin zeroes both.
        /// </summary>
        public int hitCtr = 0;
        public int hitAnt = 0;
        private int autoTapCount = 0;
        private bool isRunning = false;
        /// <summary>
        /// Mode-specific strategies: each Active variant assigns these so the shared flow
        /// (AppearControl, OnStop, the RPC handlers) works for normal, big-fight and arena contests
        /// alike.
        /// </summary>
        private Action<Player> _actionNext;
        private Action _actionBot;
        private Action<SpecialSkillHit> _actionHitFrom;
        private Func<SpecialSkillHit, float> _actionEnd;
        [SerializeField]
        private Texture _pvpTexture;

        //セイバーターゲット
        private Character _target;

        public Run waitNextturnRun;
        /// <summary>
        /// Pending auto-tap and bot-tap Runs, kept so ActiveAuto and OnStop can abort them as a
        /// group.
        /// </summary>
        List<Run> autoRuns = new List<Run>();
        List<Run> botRuns = new List<Run>();
        [SerializeField]
        List<SpecialSkillHit> _hits = new List<SpecialSkillHit>();
        /// <summary>
        /// Players that have announced, through the ReadyNextTurn RPC, that they finished the
        /// intro; cleared in AppearControl.
        /// </summary>
        public List<Player> readyNextTurn = new List<Player>();

        public void Awake()
        {
            // Registers the RPC handlers under their message names; Master, Rpc and RpcOtherMeNow
            // calls elsewhere address the handlers by delegate.
            networkView.AddRpc(new OnRpcBytes(OnActive), "OnActive", true, true, true);
            networkView.AddRpc(new OnRpcBytes(OnHit), "OnHit", true, false, true);
            networkView.AddRpc(new OnRpcBytes(OnHitFrom), "OnHit", true, false, true);
            networkView.AddRpc(new OnRpcBytes(OnStop), "OnStop", true, true, true).CheckPoint(true, true);
            networkView.AddRpc(new OnRpcBytes(ReadySpecialSkill), "ReadyNextTurn", true, true, true);
        }

        public string RightImg
        {
            get
            {
                // In PvP the owner's image goes on the left and the opponent's on the right;
                // otherwise the sides are swapped.
                var card = battleCtr.model.IsPvP ? charAnti : charControl;
                return card.character.masterMonster.LargeImageId;
            }
        }

        public string LeftImg
        {
            get
            {
                var card = battleCtr.model.IsPvP ? charControl : charAnti;
                return card.character.masterMonster.LargeImageId;
            }
        }

        public float CurPercent
        {
            get
            {
                // Converts 0..100 into a 0..1 fill value, mirrored in PvP; for example, curPercent
                // 70 gives 0.7, or 0.3 in PvP.
                var percent = ((float)curPercent / 100f);
                return battleCtr.model.IsPvP ? 1f - percent : percent;
            }
        }

        public bool IsPvP { get { return battleCtr.model.IsPvP; } }

        void Start()
        {
            ResetUi();
            battleCtr = GameObject.FindObjectOfType<BattleControl>();
			GameObject actionNode = Utils.AddChild("Battle/SpecialSkillAction", actionPosition);
			specialSkillAction = actionNode.GetComponent<SpecialSkillAction>();
          
        }

        void Update()
        {
            if (enableTap)
            {
                // While input is open, moves the fill a step toward the target each frame instead
                // of jumping, so network updates look smooth.
                var percent = Utils.ValueTo(
                    gaugePlayer.fillAmount,
                    CurPercent,
                    GAUGE_SPEED);
                SetPercent(percent);
            }
        }

        void SetPercent(float percent)
        {
            gaugePlayer.fillAmount = percent;
            var pos = hitImage.anchoredPosition;
            // Places the hit marker at the fill edge, shifted 7 units left; for example, a
            // 600-wide bar at 0.5 puts it at x = 293.
            pos.x = ((percent * gaugePlayer.rectTransform.sizeDelta.x) - 7f);
            hitImage.anchoredPosition = pos;
        }

        float PercentPerHit()
        {
            // PvP uses a fixed step per action type; otherwise the step shrinks as curPercent
            // rises. The dictionary is rebuilt on every call and indexed by the current
            // actionType.
            var dict = new Dictionary<SpecialActionEnum, float>();
            var pvp = battleCtr.model.IsPvP;
            dict.Add(SpecialActionEnum.TAP, pvp ? 1.4285715f : PercentPerTap());
            dict.Add(SpecialActionEnum.TAP_EXACTLY, pvp ? 3.5714285f : PercentPerTapExactly());
            dict.Add(SpecialActionEnum.SWIPE_EXACTLY, pvp ? 8.333333f : PercentPerSwipe());
            return dict[actionType];
        }

        float PercentPerTap()
        {
            var ret = 0f;
            // Bands by the current gauge value: up to 59 gives 1, then 0.67, 0.5 and 0.33; above
            // 89 the step is 0, so further hits no longer move the gauge.
            if (curPercent <= 59)
            {
                ret = 1f;
            }
            else if (curPercent <= 69)
            {
                ret = 0.67f;
            }
            else if (curPercent <= 79)
            {
                ret = 0.5f;
            }
            else if (curPercent <= 89)
            {
                ret = 0.33f;
            }
            return ret;
        }

        float PercentPerTapExactly()
        {
            // Same bands as PercentPerTap with larger steps (2, 1.33, 1, 0.67), and 0 above 89.
            var ret = 0f;
            if (curPercent <= 59)
            {
                ret = 2f;
            }
            else if (curPercent <= 69)
            {
                ret = 1.33f;
            }
            else if (curPercent <= 79)
            {
                ret = 1f;
            }
            else if (curPercent <= 89)
            {
                ret = 0.67f;
            }
            return ret;
        }

        float PercentPerSwipe()
        {
            // Swipes get the largest steps (3.33, 2.22, 1.67, 1.11), and 0 above 89.
            var ret = 0f;
            if (curPercent <= 59)
            {
                ret = 3.33f;
            }
            else if (curPercent <= 69)
            {
                ret = 2.22f;
            }
            else if (curPercent <= 79)
            {
                ret = 1.67f;
            }
            else if (curPercent <= 89)
            {
                ret = 1.11f;
            }
            return ret;
        }

        private int LevelToInt(EnemySpecialLevelEnum level)
        {
            // LEVEL_1 and any value not listed map to 1.
            int ret = 1;
            switch (level)
            {
                case EnemySpecialLevelEnum.LEVEL_1: break;
                case EnemySpecialLevelEnum.LEVEL_2: ret = 2; break;
                case EnemySpecialLevelEnum.LEVEL_3: ret = 3; break;
                case EnemySpecialLevelEnum.LEVEL_4: ret = 4; break;
                case EnemySpecialLevelEnum.LEVEL_5: ret = 5; break;
            }
            return ret;
        }
        private int RarityToInt(RarityTypeEnum level)
        {
            // NONE and any value not listed map to 0.
            int ret = 0;
            switch (level)
            {
                case RarityTypeEnum.NONE: break;
                case RarityTypeEnum.ONE: ret = 1; break;
                case RarityTypeEnum.TWO: ret = 2; break;
                case RarityTypeEnum.THREE: ret = 3; break;
                case RarityTypeEnum.FOUR: ret = 4; break;
                case RarityTypeEnum.FIVE: ret = 5; break;
                case RarityTypeEnum.SIX: ret = 6; break;
            }
            return ret;
        }
        private void CalGaugeStep()
        {
            // PvP keeps both inputs at 10; otherwise difficulty is clamped to 1..5 and rarity
            // comes from the opponent, 0..6.
            var LvEnemy = 10;
            var raity = 10;
            if (!IsPvP)
            {
                LvEnemy = charControl.character.masterEnemy.DegreeOfDifficulty;
                LvEnemy = Mathf.Clamp(LvEnemy, 1, 5);
                raity = RarityToInt(charAnti.character.masterMonster.RarityType);
            }
            // Default count used when actionType matches none of the cases below.
            this.enemyTaps = 5;
            bool isMine = charControl.Player.IsMine;
            switch (actionType)
            {
                case SpecialActionEnum.TAP:
                    // For example, difficulty 3 and rarity 4 give 2*9 - 4 + 15 = 29 enemy hits,
                    // one about every 0.17 s; PvP gives 205.
                    this.enemyTaps = Mathf.FloorToInt(2 * (LvEnemy * LvEnemy) - raity + 15);
                    text.text = isMine ? "連打で発動" : "連打でダメージ軽減";
                    break;
                case SpecialActionEnum.TAP_EXACTLY:
                    // For example, difficulty 3 and rarity 4 give floor(12 - 2) = 10 hits; PvP
                    // gives 35.
                    this.enemyTaps = Mathf.FloorToInt(LvEnemy * 4 - raity / 2f);
                    text.text = isMine ? "狙って発動" : "狙ってダメージ軽減";
                    break;
                case SpecialActionEnum.SWIPE_EXACTLY:
                    // For example, difficulty 3 and rarity 4 give floor(6 - 2 + 2) = 6 hits; PvP
                    // gives 17.
                    this.enemyTaps = Mathf.FloorToInt(LvEnemy * 2 - raity / 2f + 2f);
                    text.text = isMine ? "スワイプで発動" : "スワイプでダメージ軽減";
                    break;
            }
            // Must run after charAnti is chosen, because rarity is read from it; ActiveSpecSkill
            // calls this right after setting charAnti.
            this.enemyInterval = TIME / (float)this.enemyTaps;
        }

        void ResetUi()
        {
            // Hides the marker and panel and centers the gauge at 0.5 without touching curPercent,
            // which Begin sets separately.
            hitImage.gameObject.SetActive(false);
            this.pushPanel.transform.localPosition = hidePos;
            this.SetPercent(0.5f);
            Utils.ActiveObject(textSingle, false);
        }

        void EnemyHit()
        {
            // Simulated enemy input: a single TeamB hit, delivered through the same OnHitFrom path
            // as player taps. It is only scheduled by the master and only outside PvP.
            var hit = new SpecialSkillHit() { Team = (int)TeamEnum.TeamB, Num = 1 };
            this.networkView.RpcOtherMeNow(new OnRpcBytes(OnHitFrom), SpecialSkillHit.SerializeToBytes(hit));
        }

        public void OnHitFrom(SpecialSkillHit hit)
        {
            // Routes the hit to the handler the current mode installed: OnHit, OnHitBigFight, or
            // nothing before any Active call sets the delegate.
            _actionHitFrom.Exec(hit);
        }
        private bool IsNeedWaitAllPlayer()
        {
            // Waiting applies only in the mode checked by IsMode; it lasts while some member is
            // remote, not an NPC, still connected, and not yet in readyNextTurn.
            return battleCtr.IsMode(false, false, true) && !battleCtr.members.All(m => m.Value.IsMine || m.Value.IsNpc || !m.Value.IsConnecting || readyNextTurn.Contains(m.Value));
        }

        public void WaitAllPlayer()
        {
            // Polled every frame by waitNextturnRun and also called on each ready message, so the
            // contest opens as soon as the last player reports.
            if (this.IsNeedWaitAllPlayer())
            {
                return;
            }
            this.AppearControl();
        }

        public void ReadySpecialSkill(byte[] msg)
        {
            var id = ProtoUtils.ToString(msg);
            // The message body is the sender's player id, which is resolved through
            // battleCtr.Player.
            this.readyNextTurn.Add(this.battleCtr.Player(id));
            this.WaitAllPlayer();
        }

        /// <summary>
        /// Prepares the battle UI for the contest: it pushes canvas8 behind, hides the monster
        /// panel's turn counters, item canvases and help button, and switches the fever gauge to
        /// its co-op layout. OnStop and OnStopArena reverse these changes.
        /// </summary>
        void Setup()
        {//when open specaial skill and close after end.
            // Plays the activation sound one frame later.
            Utils.AfterOneFrame(() =>
            {
                soundActive.Play();
            });

            var canvas = this.battleCtr.battleUI.canvas8.GetComponent<Canvas>();
            if (canvas != null)
            {
                canvas.sortingOrder = -1;
            }
            foreach (CharacterControl charCtrl in Ref.Battle().battleUI.monsterPanel.monsterItems)
            {
                var monsterItem = charCtrl.GetComponent<MonsterPanelItem>();
                monsterItem.effectTurnNum.SetActive(false);
                monsterItem.canvasMonsterItem.gameObject.SetActive(false);
            }
            Ref.Battle().battleUI.monsterPanel.helpBtn.transform.localScale = new Vector3(0f, 0f, 0f);


            var feverGauge = Ref.Battle().battleUI.feverGauge.GetComponent<FeverGaugeUI>();
            feverGauge.SetUpCoop();

            this.ResetUi();
            this.curPlayerName.alpha = 0;
            this.battleCtr.battleUI.turnEnemy.DestroyIns();
        }

        void Begin()
        {
            // Resets the per-contest state; it must run before any hit arrives, because OnHit and
            // OnHitBigFight read curPercent and _hits.
            battleCtr.battleUI.monsterPanel.SpecialSkillOnOff(true);
            this.isRunning = true;
            if (this.startSound != null)
            {
                this.startSound.Play();
            }
            this.curPercent = 50.0f;
            this.hitAnt = this.hitCtr = 0;
            this._hits.Clear();
        }

        public void ActiveBigFight()
        {
            Setup();
            // The pairing is decided locally: the first of the local player's characters is
            // matched with the opposing character at the same position after both teams are
            // shuffled.
            charControl = battleCtr.Characters(battleCtr.Mine, true, true)[0];
            charAntis = battleCtr.teams.Characters(battleCtr.OpTeam(), true, true);
            // Both shuffles and the action pick draw from the same seeded random in a fixed order
            // (TeamA, TeamB, action), so that order decides the result for a given seed.
            var rnd = battleCtr.model.Random(BattleSeed.SPECIAL_SKILL);
            Hashtable team = new Hashtable();
            team.Add(TeamEnum.TeamA, battleCtr.teams.Characters(TeamEnum.TeamA, true, true).Shuffle(rnd));
            team.Add(TeamEnum.TeamB, battleCtr.teams.Characters(TeamEnum.TeamB, true, true).Shuffle(rnd));

            int idx = ((List<CharacterControl>)team[battleCtr.MyTeam()]).IndexOf(charControl);
            charAnti = ((List<CharacterControl>)team[battleCtr.OpTeam()])[idx];

            var actions = new List<SpecialActionEnum> { SpecialActionEnum.TAP, SpecialActionEnum.TAP_EXACTLY,  SpecialActionEnum.SWIPE_EXACTLY };
            actionType = actions[rnd.Next(0, actions.Count)];
            specialSkillAction.Active(actionType, true);

            // Big fight skips CalGaugeStep and the roulette and goes straight to the intro through
            // ActiveNormal.
            _actionNext = OnActionNextBigFight;
            _actionHitFrom = OnHitBigFight;
            _actionEnd = EndBigFight;
            _actionBot = OnBotBigFight;
            enableTap = false;

            text.text = string.Empty;

            Begin();
            ActiveNormal();
        }

        private void OnHitBigFight(SpecialSkillHit hit)
        {
            // The gauge is recomputed from the whole hit list rather than moved by one step. For
            // example, 12 hits from the other team against 5 from the owner's, with a 1f step,
            // give (12-5)*1 + 50.5 = 57.5.
            _hits.Add(hit);
            var countA = 0;
            var countB = 0;
            for (int i = 0; i < _hits.Count; i++)
            {
                var item = _hits[i];
                if (((int)charControl.Player.team) == item.Team)
                {
                    countA += item.Num;
                }
                else
                {
                    countB += item.Num;
                }
            }
            var percent = (((countB - countA) * PercentPerHit()) + 0.5f) + 50f;
            percent = Mathf.Clamp(percent, 0.0f, 100f);
            this.OnHit((double)percent);
        }

        private void OnActionNextBigFight(Player player)
        {
            // A hit weighs as many units as the player has characters, so players with more
            // characters push harder.
            var hit = new SpecialSkillHit() { Team = (int)player.team, Num = battleCtr.Characters(player, true, true).Count };
            this.networkView.RpcOtherMeNow(new OnRpcBytes(OnHitFrom), SpecialSkillHit.SerializeToBytes(hit));
        }

        private void OnBotBigFight()
        {
            var bots = new List<Player>();
            // Collects every NPC member; in PvP this includes the opposing player when it is an
            // NPC.
            foreach (var item in battleCtr.members)
            {//PvPは敵（プレイヤー）も含む
                if (item.Value.IsNpc)
                {
                    bots.Add(item.Value);
                }
            }
            ActionBot(bots);
        }

        public void Active(CharacterControl charCtr, List<CharacterControl> charAnts, CharacterControl charAnt = null)
        {
            Setup();
            charControl = charCtr;
            charAntis = charAnts;
            // Only TAP_EXACTLY and SWIPE_EXACTLY are taken from the skill; any other action falls
            // back to TAP.
            var skill = charCtr.character.specialSkill;
            actionType = SpecialActionEnum.TAP;
            if (skill.SpecialAction == SpecialActionEnum.TAP_EXACTLY || skill.SpecialAction == SpecialActionEnum.SWIPE_EXACTLY)
            {
                actionType = skill.SpecialAction;
            }

            specialSkillAction.Active(actionType, true);

            _actionNext = OnActionNext;
            _actionHitFrom = OnHit;
            _actionBot = OnBotSpecial;
            _actionEnd = End;
            enableTap = false;

            // Both result banners show the same speech line: the user line in PvP, the enemy line
            // otherwise.
            string SS_Lv = IsPvP ? charCtr.character.UserSpecialSkillSpeech : charCtr.character.EnemySpecialSkillSpeech;
            enemyLose.SetText(SS_Lv);
            enemyWin.SetText(SS_Lv);

            string turnText = charCtr.Player.team == battleCtr.Mine.team ? ConstStr.enemySsMine : ConstStr.enemySsOther;

            turnEnemySpecialSkill.SetText(turnText);
            turnEnemySpecialSkill.EnableImmediately(0f);

            if (IsPvP)
            {
                playerWin.SetTexture(_pvpTexture);
            }

            // Uses charAnt when it is one of the candidates; otherwise the target index comes from
            // the seeded special-skill random.
            int antiIdx = (charAnt != null && charAntis.Contains(charAnt)) ? charAntis.IndexOf(charAnt) : RandomService.RandomRange(0, charAnts.Count - 1, battleCtr.model.GetRandomSeed(BattleSeed.SPECIAL_SKILL));
            RunUtils.AddTo(Run.After(1.5f, () =>
            {
                // After the intro delay, the lambda runs ActiveSpecSkill directly and returns the
                // index as bytes; the other side receives them through OnActive.
                networkView.Master(() =>
                {
                    var data = BitConverter.GetBytes(antiIdx);
                    ActiveSpecSkill(antiIdx);
                    return data;
                }, new OnRpcBytes(OnActive));
            }));
        }

        public void ActiveArena(CharacterControl charCtr, Character target)
        {
            Setup();
            charControl = charCtr;
            // Arena mode has no gauge or input: the target is fixed, and ActiveSpecSkillArena goes
            // straight to OnStopArena.
            _target = target;
            enableTap = false;

            string SS_Lv = charCtr.character.UserSpecialSkillSpeech;
            enemyLose.SetText(SS_Lv);
            enemyWin.SetText(SS_Lv);

            string turnText = charCtr.Player.team == battleCtr.Mine.team ? ConstStr.enemySsMine : ConstStr.enemySsOther;

            turnEnemySpecialSkill.SetText(turnText);
            turnEnemySpecialSkill.EnableImmediately(0f);

            if (IsPvP)
            {
                playerWin.SetTexture(_pvpTexture);
            }

            RunUtils.AddTo(Run.After(1.5f, () =>
            {
                ActiveSpecSkillArena();
            }));
        }

        private void OnHit(SpecialSkillHit hit)
        {
            // A hit counts as "good" when it comes from the skill owner's team.
            var CurGood = ((int)charControl.Player.team == hit.Team);

            var percentPerHit = PercentPerHit();
            var max = IsPvP ? 100 : 90;
            var min = IsPvP ? 0 : 10;
            var percent = curPercent;
            // Outside PvP the gauge moves one step from its current value and stays within 10..90.
            // For example, at 50 with TAP, an owner hit gives 49 and an enemy hit gives 51.
            if (!IsPvP)
            {
                var factor = CurGood ? -1f : 1f;
                var percentCal = (this.PercentPerHit() * factor) + percent;
                percent = Mathf.Clamp((float)percentCal, min, max);
            }
            else
            {
                // PvP instead rebuilds the value from the running tallies with a 50.5 base,
                // clamped to 0..100. For example, 10 opposing hits against 3 own hits with TAP
                // give about 7*1.43 + 50.5 ≈ 60.5.
                hitAnt += (CurGood ? 0 : 1);
                hitCtr += (CurGood ? 1 : 0);
                var percentCal = ((hitAnt - hitCtr) * percentPerHit) + 0.5f + 50f;
                percent = Mathf.Clamp(percentCal, min, max);//50 - 90
            }
            OnHit(percent);
        }

        private void OnActionNext(Player player)
        {

            var team = player.team;
            // Players without a team send nothing.
            if (team == TeamEnum.None)
            {
                return;
            }
            var hit = new SpecialSkillHit() { Team = (int)team, Num = 1 };
            this.networkView.RpcOtherMeNow(new OnRpcBytes(OnHitFrom), SpecialSkillHit.SerializeToBytes(hit));

        }

        public void OnActive(byte[] bytes)
        {
            // Locks the OnActive handler once the index has arrived, then runs the same setup the
            // master ran locally.
            this.networkView.Lock(new OnRpcBytes(OnActive));
            var antiIdx = BitConverter.ToInt32(bytes, 0);
            ActiveSpecSkill(antiIdx);
        }

        private void OnBotSpecial()
        {
            var bots = new List<Player>();
            if (charControl.Player.IsNpc)
            {
                bots.Add(charControl.Player);
            }
            // Reads charAnti, so this must run after charAnti is set, which AppearControl
            // guarantees by calling it last.
            if (charAnti.Player.IsNpc)
            {
                bots.Add(charAnti.Player);
            }
            ActionBot(bots);
        }

        private void ActionBot(List<Player> bots)
        {
            foreach (var bot in bots)
            {
                var times = new List<float>();
                // Each bot gets its own tap-time list, but taps are only scheduled on the master
                // client.
                times = BattleAI.TapSpecialSKill(battleCtr.model, actionType);
                if (battleCtr.Mine.Master)
                    ActionBot(bot, times);
            }
        }

        private void ActionBot(Player bot, List<float> times)
        {
            // Chains one Run per entry: each fires after its delay, schedules the next entry, then
            // sends the bot's hit. This consumes the list from the front.
            if (times.Count == 0)
            {
                return;
            }
            var time = times[0];
            times.RemoveAt(0);
            botRuns.Add(RunUtils.AddTo(Run.After(time, () =>
            {
                ActionBot(bot, times);
                _actionNext.Exec(bot);
            })));
        }

        private void ActionAuto(List<float> times)
        {
            // Same chaining as ActionBot, but it triggers specialSkillAction.AutoAction for the
            // local player instead of sending a hit directly.
            if (times.Count == 0) return;
            var time = times[0];
            times.RemoveAt(0);
            autoRuns.Add(RunUtils.AddTo(Run.After(time, () =>
            {
                ActionAuto(times);
                specialSkillAction.AutoAction();
            })));
        }

        public void ActiveSpecSkill(int antiIdx = 0)
        {
            Begin();

            // Must come before CalGaugeStep and ShowChoseEnemy, because both read charAnti.
            charAnti = charAntis[antiIdx];

            this.CalGaugeStep();
            Utils.AfterOneFrame(() =>
            {
                CharacterImageManager.Instance.LoadResourceToTexture(charControl.character.masterMonster.LargeImageId, MonsterImageEnum.SPECIAL, (tex) =>
                {
                    // Image loading is asynchronous, so the cut-in is shown only if the contest
                    // has not ended in the meantime.
                    if (this.isRunning)
                    {
                        cutInLoop.EnableImmediately(0f);

                        var cutInLayer = cutInLoop.GetComponentInChildren<CutInLayer>();
                        if (cutInLayer != null)
                        {
                            cutInLayer.SetBlackLayer(19);
                        }


                        cutInLoop.SetTexture(new TextureData[] { tex });
                    }
                });
            });

            float time = 0;

            // Skills without an attack effect skip the roulette and the gauge: after the delay
            // they go straight to Stop with the starting value of 50.
            var skip = !BattleService.IsAtkEffect(charControl.character.specialSkill);

            /////////Choose monter to hit
            if (battleCtr.model.BattleInfo != default(BattleType))
            {
                // The roulette runs only when battle info is set and the skill attacks; its
                // duration becomes the delay before the gauge opens.
                if (!skip)
                {
                    Utils.ActiveObject(textSingle, true);
                    time = ShowChoseEnemy();
                }
                RunUtils.AddTo(Run.After(
                    time,
                    () =>
                    {
                        Utils.ActiveObject(textSingle, false);
                    }));
            }
            else
            {
                // Without battle info there is a fixed one-second delay.
                time = 1;
            }

            RunUtils.AddTo(Run.After(
                time,
                () =>
                {
                    battleCtr.SpecialSkillOn(true);
                    if (skip)
                    {
                        Stop();
                    }
                    else
                    {
                        this.ActiveNormal();
                    }
                }));
        }

        public void ActiveSpecSkillArena()
        {
            Begin();
            battleCtr.SpecialSkillOn(true);

            OnStopArena();
        }

        public void UnLockMsg()
        {
            networkView.ClearSegment(new OnRpcBytes(OnHit));
            networkView.ClearSegment(new OnRpcBytes(OnHitFrom));
            networkView.UnLock(new OnRpcBytes(OnHit), false);
            networkView.UnLock(new OnRpcBytes(OnHitFrom), false);
            networkView.UnLock(new OnRpcBytes(OnStop), true);
        }

        public void ActiveNormal()
        {
            // Participants see the input panel slide in; spectators only get a callback that shows
            // it if control later passes to them.
            if (charAnti.Player.IsMine || charControl.Player.IsMine)
            {
                Utils.TweenPosition(pushPanel, Vector3.zero, 0.5f);
            }
            else
            {
                networkView.ChangePlayer(null, (q, o) =>
                {
                    if ((o.IsMine && this.charAnti.Player.IsMine) || this.charControl.Player.IsMine)
                    {
                        LeanTween.moveLocal(pushPanel, Vector3.zero, 0.3f);
                    }
                }, "EnemySS");
            }

            StageTutorial.Instance.BeforeSpecialAction(() =>
            {
                Utils.AfterOneFrame(() =>
                {
                    // The right image is loaded first, then the left one a frame later; both must
                    // be ready before the vs-screen appears, with the right image mirrored.
                    CharacterImageManager.Instance.LoadResourceToTexture(RightImg, MonsterImageEnum.ENEMY_SPECIAL, (right) =>
                    {
                        Utils.AfterOneFrame(() =>
                        {
                            CharacterImageManager.Instance.LoadResourceToTexture(LeftImg, MonsterImageEnum.ENEMY_SPECIAL, (left) =>
                            {
                                if (this.isRunning)
                                {
                                    right.Flip = true;
                                    this.playerVsEnemy.EnableImmediately(0f);
                                    this.playerVsEnemy.SetTexture(new TextureData[] { left, right });
                                }
                            });
                        });
                    });
                });
                RunUtils.AddTo(Run.After(
                    0.8f,
                    () =>
                    {
                        readyGo.EnableImmediately(0f);
                    }));

                RunUtils.AddTo(Run.After(
                    2.5f,
                    () =>
                    {
                        // After 2.5 s of intro, the client either broadcasts its ready id and
                        // polls until everyone is ready, or opens the contest immediately.
                        if (this.IsNeedWaitAllPlayer())
                        {
                            this.waitNextturnRun = RunUtils.AddTo(Run.EachFrame(this.WaitAllPlayer));
                            this.networkView.Rpc(new OnRpcBytes(ReadySpecialSkill), ProtoUtils.GetBytes(this.battleCtr.Mine.Id), BattleProto.RpcMode.All);
                            this.networkView.UnLock(new OnRpcBytes(ReadySpecialSkill), false);

                        }
                        else
                        {
                            this.AppearControl();
                        }
                    }));
            });
        }

        public void AppearControl()
        {
            // Clears the ready state and stops the polling, so that repeated WaitAllPlayer calls
            // do not open the contest twice.
            this.readyNextTurn.Clear();
            this.waitNextturnRun.AbortSafe();
            this.networkView.Lock(new OnRpcBytes(ReadySpecialSkill));
            // Spectators see the name of the opposing player, colored by slot when the slot has a
            // configured color.
            if (!charAnti.Player.IsMine && !charControl.Player.IsMine)
            {//対戦のみで発動ボタンが関係ないキャラの場合は表示しない
                this.CurPlayerName.text = this.charAnti.Player.Name;
                if (this.charAnti.Player.Slot < this.battleCtr.battleUI.param.playerColors.Count)
                {
                    this.CurPlayerName.color = this.battleCtr.battleUI.param.playerColors[this.charAnti.Player.Slot];
                }
                this.curPlayerName.alpha = 1f;

            }
            specialSkillAction.Play();
            enableTap = true;
            this.hitImage.gameObject.SetActive(true);
            if (!this.IsPvP && this.battleCtr.Mine.Master)
            {
                // Enemy hits start immediately and repeat every enemyInterval, so about enemyTaps
                // hits land within TIME.
                this.enemyHit = RunUtils.AddTo(Run.Every(0.0f, this.enemyInterval, this.EnemyHit));
            }
            this.autoStop = RunUtils.AddTo(Run.After(this.TIME, this.Stop));
            this.autoTapCount = 0;

            // Follows the current auto toggle and re-applies it whenever the UI toggles it.
            ActiveAuto(battleCtr.battleUI.isAutoOn);
            battleCtr.battleUI.onActiveAuto = ActiveAuto;
            _actionBot.Exec();
            // Unlocks the hit messages only now, so hits are handled only while the contest is
            // open.
            UnLockMsg();

        }

        void ActiveAuto(bool active)
        {
            // Cancels any earlier auto schedule first, so toggling auto repeatedly does not stack
            // tap chains.
            this.autoRuns.AbortSafe();
            if (active)
            {
                ActionAuto(BattleAI.TapSpecialSKill(battleCtr.model, actionType));
            }
            // Every completed action, whether manual or automatic, sends the local player's hit
            // through the current mode's handler.
            specialSkillAction.OnNext = () => { _actionNext.Exec(battleCtr.Mine); };
            specialSkillAction.IsAuto = active;
        }

        public float ShowChoseEnemy()
        {
            // With one or no candidate, no roulette is shown and a 1-second delay is returned.
            if (charAntis.Count <= 1)
            {
                return 1;
            }
            if (charAntis.Count == 2)
            {
                // Two candidates are doubled to four in place (A, B, A, B) so the wheel has four
                // segments; this changes charAntis itself.
                charAntis.AddRange(charAntis);
            }
            choseAnti.gameObject.SetActive(true);
            choseAnti.character = new Character()
            {
                CurrentTurnNum = 100
            };
            foreach (var ca in charAntis)
            {
                var item = new Skill()
                {
                    masterSkill = new AppData.MasterSkill()
                    {
                        Title = ca.character.masterMonster.Title,
                        AttributeType = ca.character.masterMonster.AttributeType,
                    },
                    numPoint = 24 / charAntis.Count
                };
                choseAnti.character.activeSkills.Add(item);
            }
            choseAnti.SetupSkills();
            choseAnti.SetSortOrder(20);
            choseAnti.angle = 0;
            choseAnti.speed = 0.5f;
            // The target angle lands inside charAnti's segment after 4 full turns, so the result
            // matches the target that was already chosen.
            float endDye = this.IdxOf(charAntis.Count, charAntis.IndexOf(charAnti), 4);
            float duration = choseAnti.Duration(endDye);
            choseAnti.ActiveFullMp(false);
            choseAnti.Active(endDye, duration, false);

            //After this when Dye stop, CL layer removed
            duration += 0.5f;
            // Every step of the tween derives the highlighted candidate from the wheel's current
            // point and the segment size.
            RunUtils.AddTo(Run.Lerp(duration, (f) =>
            {
                var cl = cutInLoop.GetComponentInChildren<CutInLayer>();
                if (cl != null)
                {
                    cl.SetBlackLayer(2);
                }

                var point = choseAnti.point / (24 / charAntis.Count);
                choseAnti.UpdateAvatar(charAntis[point]);
            }));


            RunUtils.AddTo(Run.After(
                duration,
                () =>
                {
                    choseAnti.gameObject.SetActive(false);
                }));

            return duration;
        }

        #region pun events
        public void OnHit(byte[] bytes)
        {
            OnHit(BitConverter.ToDouble(bytes, 0));
        }

        public void OnHitFrom(byte[] bytes)
        {
            var hit = SpecialSkillHit.Deserialize(bytes);
            OnHitFrom(hit);
        }

        public void OnHit(double precent)
        {
            // Stores only the target value; Update eases the visible gauge toward it.
            this.curPercent = precent;
            battleCtr.BeginTrackStuckWarning();
            if (this.gaugeUpSound != null)
            {
                this.gaugeUpSound.Play();
            }
        }

        public float IdxOf(int count, int idxMonster, int cricle)
        {
            if (count <= idxMonster)
            {
                return 0;
            }
            int num = 24 / count;
            // Picks a random point within the target's segment and adds whole turns. For example,
            // count 3, index 1 and offset 2 give 8 + 2 + 96 = 106 points.
            int endPoint = (idxMonster * num) + RandomService.RandomRange(0, num, battleCtr.model.GetRandomSeed(BattleSeed.DEFAULT)) + 24 * cricle;

            // Each point is 15 degrees (24 * 15 = 360), so 106 points give 1590 degrees.
            return endPoint * 15f;
        }

        void Stop()
        {
            // The master totals the hits per team (team 1 as TeamA, all others as TeamB, a tie as
            // None), runs OnStop locally, and sends the same result to the others.
            networkView.Master(() =>
            {
                var teamAHits = 0;
                var teamBHits = 0;
                for (int i = 0; i < _hits.Count; i++)
                {
                    var item = _hits[i];
                    if (item.Team == 1)
                    {
                        teamAHits += item.Num;
                    }
                    else
                    {
                        teamBHits += item.Num;
                    }
                }
                var team = teamAHits == teamBHits ? TeamEnum.None : (teamAHits > teamBHits ? TeamEnum.TeamA : TeamEnum.TeamB);
                var end = new SpecialSkillHit() { Percent = (float)curPercent, Team = (int)team };
                OnStop(end);
                return SpecialSkillHit.SerializeToBytes(end);

            }, new OnRpcBytes(OnStop));

        }

        public void OnStop(byte[] bytes)
        {
            // Remote clients lock the OnStop handler before applying the result.
            networkView.Lock(new OnRpcBytes(OnStop));
            OnStop(SpecialSkillHit.Deserialize(bytes));
        }

        public void OnStop(BattleProto.SpecialSkillHit special)
        {
            var percent = special.Percent;
            // Locks hits and adopts the final value first, so the settled percent is what drives
            // the damage factor and the banners.
            networkView.Lock(new OnRpcBytes(OnHit));
            this.curPercent = percent;

            networkView.ClearChangePlayer();
            specialSkillAction.Stop();
            isRunning = false;
            curPlayerName.alpha = 0f;
            // Aborts every pending timer, auto tap and bot tap so nothing fires after the contest
            // ends.
            this.enemyHit.AbortSafe();
            this.autoStop.AbortSafe();

            this.autoRuns.AbortSafe();

            this.botRuns.AbortSafe();

            LeanTween.moveLocal(pushPanel, hidePos, 0.5f);

            // Computed now from the final percent, because the result is built later inside a
            // delayed callback.
            float enemyDamageFactor = Factor((float)percent, IsPvP);

            RunUtils.AddTo(Run.After(0.2f, () =>
            {
                readyGo.DestroyIns();
                playerVsEnemy.DestroyIns();
                cutInLoop.DestroyIns();
                battleCtr.SpecialSkillOn(false);
            }));

            // The delay is the one returned by the mode's end handler (3.5 s or 2 s for normal,
            // 0.2 s for big fight), and it runs before the UI changes from Setup are undone.
            RunUtils.AddTo(Run.After(
            _actionEnd(special),
                () =>
                {
                    var feverGauge = Ref.Battle().battleUI.feverGauge.GetComponent<FeverGaugeUI>();
                    feverGauge.ResetLayer();
                    var canvas = Ref.Battle().battleUI.canvas8.GetComponent<Canvas>();
                    if (canvas != null)
                    {
                        // Restores canvas8 in front after Setup had set it to -1.
                        canvas.sortingOrder = 12;
                    }
                    Ref.Battle().battleUI.monsterPanel.helpBtn.transform.localScale = new Vector3(1f, 1f, 1f);


                    foreach (CharacterControl charCtrl in Ref.Battle().battleUI.monsterPanel.monsterItems)
                    {
                        var monsterItem = charCtrl.GetComponent<MonsterPanelItem>();
                        monsterItem.effectTurnNum.SetActive(true);
                        monsterItem.canvasMonsterItem.gameObject.SetActive(true);
                    }


                    if (OnStopAction == null)
                    {
                        return;
                    }

                    // The skill is rebuilt with the damage factor, and bigFight carries the
                    // winning team chosen in Stop.
                    var result = new SpecialSkillResult
                    {
                        charControl = charControl,
                        skill = Skill.CreateFrom(charControl.character.specialSkill, enemyDamageFactor),
                        bigFight = (TeamEnum)special.Team
                    };
                    if (charAnti != null)
                    {
                        result.target = charAnti.character;
                    }
                    OnStopAction(result);

                    battleCtr.battleUI.monsterPanel.SpecialSkillOnOff(false);
                }));

            // Cleared immediately so the auto toggle no longer reaches this contest.
            battleCtr.battleUI.onActiveAuto = null;
        }

        /// <summary>
        /// Mirrors OnStop for arena mode, but without a percent or network result: the skill keeps
        /// factor 1, and the target is the one passed to ActiveArena.
        /// </summary>
        public void OnStopArena()
        {
            networkView.Lock(new OnRpcBytes(OnHit));
            networkView.ClearChangePlayer();
            specialSkillAction.Stop();
            isRunning = false;
            curPlayerName.alpha = 0f;
            this.enemyHit.AbortSafe();
            this.autoStop.AbortSafe();

            this.autoRuns.AbortSafe();

            this.botRuns.AbortSafe();

            LeanTween.moveLocal(pushPanel, hidePos, 0.5f);

            RunUtils.AddTo(Run.After(0.2f, () =>
            {
                readyGo.DestroyIns();
                playerVsEnemy.DestroyIns();
                cutInLoop.DestroyIns();
                battleCtr.SpecialSkillOn(false);
            }));

            RunUtils.AddTo(Run.After(
            EndArena(),
                () =>
                {
                    var feverGauge = Ref.Battle().battleUI.feverGauge.GetComponent<FeverGaugeUI>();
                    feverGauge.ResetLayer();
                    var canvas = Ref.Battle().battleUI.canvas8.GetComponent<Canvas>();
                    if (canvas != null)
                    {
                        canvas.sortingOrder = 12;
                    }
                    Ref.Battle().battleUI.monsterPanel.helpBtn.transform.localScale = new Vector3(1f, 1f, 1f);


                    foreach (CharacterControl charCtrl in Ref.Battle().battleUI.monsterPanel.monsterItems)
                    {
                        var monsterItem = charCtrl.GetComponent<MonsterPanelItem>();
                        monsterItem.effectTurnNum.SetActive(true);
                        monsterItem.canvasMonsterItem.gameObject.SetActive(true);
                    }


                    if (OnStopAction == null)
                    {
                        return;
                    }

                    var skill = new Skill();
                    skill.Init(charControl.character.specialSkill, 1f);
                    var result = new SpecialSkillResult
                    {
                        charControl = charControl,
                        skill = skill,
                        target = _target//セイバーターゲット
                    };
                    OnStopAction(result);

                    battleCtr.battleUI.monsterPanel.SpecialSkillOnOff(false);
                }));

            battleCtr.battleUI.onActiveAuto = null;
        }
        #endregion pun events

        private float End(SpecialSkillHit special)
        {
            Utils.AfterOneFrame(() =>
            {
                this.bum.Enabled();

            });
            // Returns how long the closing animation needs before OnStop restores the UI.
            float ret = 3.5f;

            var voiceId = charControl.character.specialSkill.VoiceId;
            if (Utils.IsValideId(voiceId))
            {
                AutoDestroySound.Play(voiceId, this.transform);
            }
            else
            {
                successSound.Play();
            }


            // One branch plays the second success sound and the lose and win banners and keeps the
            // 3.5-s delay: non-PvP when the gauge ends above 50, PvP only at 100. Otherwise the
            // other banner plays with a 2-s delay.
            if ((curPercent > 50 && !IsPvP) || (IsPvP && curPercent >= 100))
            {
                RunUtils.AddTo(Run.After(2f, () =>
                {
                    if (this.successSound2 != null)
                    {
                        this.successSound2.Play();
                    }
                }));
                Utils.AfterOneFrame(() =>
                {
                    CharacterImageManager.Instance.LoadResourceToTexture(charControl.character.masterMonster.LargeImageId, MonsterImageEnum.SPECIAL, (tex) =>
                    {
                        enemyLose.Enabled();
                        enemyLose.SetTexture(new TextureData[] { tex });
                    });
                });
                playerWin.Enabled(2f);
            }
            else
            {
                ret = 2f;
                Utils.AfterOneFrame(() =>
                {
                    CharacterImageManager.Instance.LoadResourceToTexture(charControl.character.masterMonster.LargeImageId, MonsterImageEnum.SPECIAL, (tex) =>
                    {
                        enemyWin.Enabled();
                        enemyWin.SetTexture(new TextureData[] { tex });
                    });
                });
            }

            return ret;
        }

        private float EndArena()
        {
            Utils.AfterOneFrame(() =>
            {
                this.bum.Enabled();

            });
            // Arena always takes the same branch as the above-50 case in End.
            float ret = 3.5f;

            var voiceId = charControl.character.specialSkill.VoiceId;
            if (Utils.IsValideId(voiceId))
            {
                AutoDestroySound.Play(voiceId, this.transform);
            }
            else
            {
                successSound.Play();
            }

            RunUtils.AddTo(Run.After(2f, () =>
            {
                if (this.successSound2 != null)
                {
                    this.successSound2.Play();
                }
            }));
            Utils.AfterOneFrame(() =>
            {
                CharacterImageManager.Instance.LoadResourceToTexture(charControl.character.masterMonster.LargeImageId, MonsterImageEnum.SPECIAL, (tex) =>
                {
                    enemyLose.Enabled();
                    enemyLose.SetTexture(new TextureData[] { tex });
                });
            });

            return ret;
        }

        private float EndBigFight(SpecialSkillHit special)
        {
            // Big fight shows no closing banners, so only a short delay is needed.
            return 0.2f;
        }

        public static float Factor(float percent, bool iPvp)
        {
            // Maps the final percent to a damage factor. The entries are added in ascending key
            // order so that the first key not below percent is chosen: PvP 55 gives 0.9, 99 gives
            // 0.5 and 100 gives 0; non-PvP up to 50 gives 1 and above that 0.5.
            var dict = new Dictionary<int, float>();
            if (iPvp)
            {
                dict.Add(50, 1f);
                dict.Add(60, 0.9f);
                dict.Add(75, 0.75f);
                dict.Add(99, 0.5f);
                dict.Add(100, 0f);
            }
            else
            {
                dict.Add(50, 1f);
                dict.Add(100, 0.5f);
            }
            // A percent above every key yields the float default of 0.
            return dict.Where(m => m.Key >= percent).Select(m => m.Value).FirstOrDefault();
        }
    }
}
