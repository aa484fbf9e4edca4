/*
 * Runs the arena battle result screen: PassParams hands in the battle model and an ArenaResult,
 * Show fills the player and opponent slots, and OnReceiveResult seeds the bound point values
 * before starting the DoAnim coroutine. DoAnim decides win, draw, give-up or lose, plays music
 * ducking and sounds, shows opponent kill effects and bonus indicators, then counts the battle,
 * total and best points up from their seeded values. Good-job votes are kept in a per-id cache and
 * sent when the player leaves. OnLeaveCallback or ReturnMypage then clean up and switch scene.
 */
using Battle;
using Foundation.Databinding.View;
using Gameprotobuf;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SceneArenaResultViewModel : SceneContext
{
    /// <summary>
    /// Default length in seconds of each count-up lerp.
    /// </summary>
    protected const float TimeAnim = 0.39f;
    /// <summary>
    /// Pause between animation steps, and between each dying opponent's kill effect on a loss.
    /// </summary>
    protected const float WAIT_TIME = 0.65f;

    /// <summary>
    /// Kill effects are addressed by index, which matches the order of the list LoseKillPts
    /// returns.
    /// </summary>
    public ArenaMemberResultView Opponent;

    /// <summary>
    /// Each gets a PvPSlot in Show: `me` for the local player, `opponent` for every other player.
    /// </summary>
    public BindingContext me;
    public BindingContext opponent;

    private string _title;
    private int _totalPt;
    private int _contiPt;
    private int _battlePt;
    private int _timePt;
    private int _loseBonusPt;
    private string _resultType;
    private long _bestWinPt;

    /// <summary>
    /// Each property setter stores the value and raises NotifyProperty under the property's name,
    /// so bound views refresh on every assignment.
    /// </summary>
    public string Title
    {
        get { return _title; }
        set
        {
            _title = value;
            NotifyProperty("Title", _title);
        }
    }
    public int TotalPt
    {
        get { return _totalPt; }
        set
        {
            _totalPt = value;
            NotifyProperty("TotalPt", _totalPt);
        }
    }
    public int ContiPt
    {
        get { return _contiPt; }
        set
        {
            _contiPt = value;
            NotifyProperty("ContiPt", _contiPt);
        }
    }
    public int BattlePt
    {
        get { return _battlePt; }
        set
        {
            _battlePt = value;
            NotifyProperty("BattlePt", _battlePt);
        }
    }
    public int TimePt
    {
        get { return _timePt; }
        set
        {
            _timePt = value;
            NotifyProperty("TimePt", _timePt);
        }
    }

    public int LoseBonusPt
    {
        get { return _loseBonusPt; }
        set
        {
            _loseBonusPt = value;
            NotifyProperty("LoseBonusPt", _loseBonusPt);
        }
    }


    /// <summary>
    /// Index 0 is the win-streak bonus, 1 the lose kill bonus and 2 the time bonus; bonusFXActive
    /// uses the same indices. Indices 0 and 1 are read directly, and index 2 only when bonusFX has
    /// more than two entries.
    /// </summary>
    public GameObject[] bonusFX;
    public GameObject[] bonusFXActive;

    public GameObject badgeNewBestPt;

    public bool enableClick;

    public string ResultType
    {
        get { return _resultType; }
        set
        {
            _resultType = value;
            NotifyProperty("ResultType", _resultType);
        }
    }

	private string _startImage1 = string.Empty;

	public string StartImage1
	{
	    get { return _startImage1; }
	    set {
	        _startImage1 = value;
	        NotifyProperty("StartImage1", value);
	    }
	}

    public long BestWinPt
    {
        get { return _bestWinPt; }
        set
        {
            _bestWinPt = value;
            NotifyProperty("BestWinPt", _bestWinPt);
        }
    }

    public List<PvPData.GachiResult> GachiResultList { get; set; }

    public AttachSound soundCountup;
    public AttachSound soundLoseBonus;
    public AttachSound soundBestWinPtBadge;

    public GameObject anim;

    [SerializeField]
    protected Battle.Battle model = null;

    /// <summary>
    /// Replaced by args[2] in PassParams; holds the starting and final values for every count-up.
    /// </summary>
    protected AppData.ArenaResult arenaResult = new AppData.ArenaResult();

    /// <summary>
    /// Set by DoAnim before it calls animBonusTime, which reads it.
    /// </summary>
    private bool isWin;

    /// <summary>
    /// Adds the vote or overwrites it, so only the last vote per id is sent by SendVoteGoodjob.
    /// </summary>
    public void RegistVoteGoodjob(string id, bool value)
    {
        if (dictGoodjobCache.ContainsKey(id))
        {
            dictGoodjobCache[id] = value;
            return;
        }
        dictGoodjobCache.Add(id, value);
    }

    #region Life Cycle

    /// <summary>
    /// StartImage1 keeps its empty default when no ArenaConfig is returned.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        var config = SF.Get<MasterAppSettingService>().GetConfig<AppData.ArenaConfig>();
        if (config != null)
        {
            StartImage1 = config.ImageAnimResultId;
        }
    }

    /// <summary>
    /// Sends one vote for each cached id, skipping null ids and any id containing "NPC".
    /// </summary>
    public void SendVoteGoodjob()
    {
        foreach (var item in dictGoodjobCache)
        {
            //NPCが混じったらProcessが止まるため。
            if (item.Key != null && !item.Key.Contains("NPC"))
            {
                GoodJobService.Vote(item.Key, item.Value, OnGoodjobComplete, OnGoodjobError, CallbackFunc);
            }
        }
    }

    protected override FooterButtonType ActiveFooterButton { get { return FooterButtonType.NONE; } }

    /// <summary>
    /// The result screen hides both the header and footer modules.
    /// </summary>
    public override List<ContextEnum> HideModules()
    {
        return new List<ContextEnum>
        {
            ContextEnum.MODULE_HEADER, ContextEnum.MODULE_FOOTER,
        };
    }

    /// <summary>
    /// Expects the Battle at index 0 and the ArenaResult at index 2; index 1 is not read here. With
    /// null or empty args nothing is shown, but dialogs are still hidden.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        if (args != null && args.Length > 0)
        {
            model = args[0] as Battle.Battle;
            arenaResult = args[2] as AppData.ArenaResult;
            Show();
        }
        SceneManager.Instance.HideAllDialog();
    }

    /// <summary>
    /// For each player, the dead list keeps only that team's characters whose user monster id is in
    /// UserMonsterDies. The PvPSlot's third argument is true only for the opponent slot.
    /// </summary>
    public virtual void Show()
    {
        BeforeShow();

        foreach (var item in model.Players)
        {
            var dto = item.Dto;
            var monsterIdDies = new List<string>();
            var characters = model.Characters(this.GetBattleTeam(dto.Team), true, true);
            foreach (var character in characters)
            {
                if (model.ArenaResult.UserMonsterDies.Contains(character.userMonster.Id))
                {
                    monsterIdDies.Add(character.userMonster.Id);
                }
            }

            if (dto.Id == GetMe(model).Id)
            {
                me.DataInstance = new PvPData.PvPSlot(dto, null, false, false, monsterIdDies);
            }
            else
            {
                opponent.DataInstance = new PvPData.PvPSlot(dto, null, true, false, monsterIdDies);
            }
        }
        OnReceiveResult();
    }

    /// <summary>
    /// BattlePt starts at BattlePointOrigin, TotalPt at OldArenaPoint and BestWinPt at
    /// LastBestPoint. The count-ups in DoAnim add differences to these starting values.
    /// </summary>
    public virtual void OnReceiveResult()
    {
        #region step1=attack point
        BattlePt = arenaResult.BattlePointOrigin;
        TimePt = arenaResult.TimeBounusPoint;
        TotalPt = arenaResult.OldArenaPoint;
        ContiPt = arenaResult.WinContinuesPoint;
        BestWinPt = arenaResult.LastBestPoint;
        #endregion

        StartCoroutine(DoAnim());
    }

    /// <summary>
    /// TimeBounusPoint acts as a multiplier (see countBonusTime in DoAnim), so 1 means no bonus and
    /// the indicator lights only above 1. It also needs a positive BattlePoint and a win.
    /// </summary>
    public virtual void animBonusTime()
    {
        Debug.LogError(TimePt);
        if (bonusFX.Count() > 2)
        {
            bonusFX[2].SetActive(true);
            var win = isWin;
            var activeTimeBonus = TimePt > 1 && arenaResult.BattlePoint > 0 && win;
            bonusFXActive[2].SetActive(activeTimeBonus);
            if (activeTimeBonus)
            {
                SoundManager._Instance.PlaySFX(SoundTypeEnum.ARENA_BATTLE_WIN_302);
            }
        }
    }

    public virtual IEnumerator DoAnim()
    {
        #region step2=total point

        // A winner id that matches no player gives TeamEnum.None, which is shown as a draw.
        Battle.Player pWinner = model.Players.FirstOrDefault(p => p.Id == model.ArenaResult.Winner);
        Battle.TeamEnum winner = pWinner != null ? pWinner.team : Battle.TeamEnum.None;

        isWin = false;
        if (winner == Battle.TeamEnum.None)
        {
            ResultType = "draw";
        }
        else if (winner == model.Mine.team)
        {
            isWin = true;
            ResultType = "win";
        }
        else if (winner != model.Mine.team)
        {
            // Any winner other than my team counts as a loss, or as a give-up when BattleResult
            // flags it.
            ResultType = model.BattleResult.IsGiveUp ? "giveup" : "lose";
        }

        // Kill points count only for "lose", not for "giveup"; they add up Pt over the opponent
        // monsters that died.
        int loseBonus = 0;
        List<LoseKillPt> killBonus = new List<LoseKillPt>();
        if (ResultType == "lose")
        {
            killBonus = LoseKillPts(model);
            for (int i = 0; i < killBonus.Count; i++)
            {
                if (killBonus[i].IsDie)
                {
                    loseBonus += killBonus[i].Pt;
                }
            }
        }
        LoseBonusPt = loseBonus;
        int pointAfterBonusContinous = arenaResult.BattlePointOrigin + arenaResult.WinContinuesPoint + loseBonus;
        // Extra points from the time multiplier. Example: origin 100, streak 20, lose bonus 0
        // gives 120; with multiplier 2 this is 120*2-120 = 120. The step-5 count-up then ends
        // BattlePt at 100+120+20+0 = 240, which is 120*2.
        int countBonusTime = pointAfterBonusContinous * arenaResult.TimeBounusPoint - pointAfterBonusContinous;
        #endregion
        anim.SetActive(true);
        
        // A win with battle points and a time or streak bonus mutes the BGM for 8 s with one SFX.
        // Any other win mutes it for 4 s with another. A draw, loss or give-up plays neither.
        if (isWin && arenaResult.BattlePoint > 0 && (TimePt>1 || ContiPt > 0))
        {
            StartCoroutine(FakeDukingBGM(8));
            SoundManager._Instance.PlaySFX(SoundTypeEnum.ARENA_BATTLE_WIN_299);
        }
        else if (isWin)
        {
            StartCoroutine(FakeDukingBGM(4));
            SoundManager._Instance.PlaySFX(SoundTypeEnum.ARENA_BATTLE_WIN_300);
        }

        // Leaves time for the result animation before the bonus steps start.
        yield return new WaitForSeconds(1.9f);

        #region step3 play bonus and sound at same time
        if (ResultType == "lose")
        {
            if (killBonus != null && killBonus.Count > 0)
            {
                // Only opponents that died get an effect and a pause. The bonus sound plays only
                // when that kill was worth points.
                for (int i = 0; i < killBonus.Count; i++)
                {
                    if (killBonus[i].IsDie)
                    {
                        if (killBonus[i].Pt > 0)
                        {
                            soundLoseBonus.Play();
                        }
                        Opponent.ShowDieEffectOpponent(i, killBonus[i].Pt);
                        yield return new WaitForSeconds(WAIT_TIME);
                    }
                }
            }
        }
        else
        {
            // Runs ShowDieEffect by name after 1 s; CancelInvoke in AfterHide drops it if the
            // screen hides first.
            Opponent.Invoke("ShowDieEffect", 1);
            yield return new WaitForSeconds(1.5f);
        }
        #endregion
        #region step4 Continous bonus,宣言ボーナス,時間ボーナス
        // The streak indicator is always shown. Its active variant appears only with a streak
        // bonus and a positive BattlePoint.
        bonusFX[0].SetActive(true);
        var bonusConti = ContiPt > 0 && arenaResult.BattlePoint > 0;
        bonusFXActive[0].SetActive(bonusConti);
        if (bonusConti)
        {
            SoundManager._Instance.PlaySFX(SoundTypeEnum.ARENA_BATTLE_WIN_302);
        }

        yield return new WaitForSeconds(WAIT_TIME);

        // Handles the time-bonus indicator at index 2 before the kill-bonus one at index 1.
        animBonusTime();
        bonusFX[1].SetActive(true);
        var bonusKill = LoseBonusPt > 0 && arenaResult.BattlePoint > 0;
        bonusFXActive[1].SetActive(bonusKill);
        if (bonusKill)
        {
            SoundManager._Instance.PlaySFX(SoundTypeEnum.ARENA_BATTLE_WIN_302);
        }
        yield return new WaitForSeconds(WAIT_TIME);
		#endregion
		#region step5 setvalue part 1 :: battle, time bonus
		// The count-up starts from BattlePointOrigin, which OnReceiveResult set. It adds the
		// time-bonus extra, the win-streak points and the lose bonus.
		StartCoroutine(ShowCountUpBattlePt(0.4f, countBonusTime + arenaResult.WinContinuesPoint + loseBonus, TimeAnim));
        // The battle count-up runs as its own coroutine. Only WAIT_TIME passes before the total
        // count-up starts, so the two may overlap.
        yield return new WaitForSeconds(WAIT_TIME);
		#endregion

		#region step6 総武闘ポイント
		// Counts TotalPt from OldArenaPoint up by CurrentArenaPoint minus OldArenaPoint, so it
		// ends at CurrentArenaPoint.
		StartCoroutine(ShowCountUpTotalPt(0.4f, arenaResult.CurrentArenaPoint - arenaResult.OldArenaPoint, TimeAnim));
        yield return new WaitForSeconds(WAIT_TIME);
		#endregion

		#region step7 Best武勇ポイント
		// Yielded, so the new-best badge appears only after BestWinPt finishes counting to
		// BestPoint.
		yield return StartCoroutine(ShowCountUpBestPt(0.5f, arenaResult.BestPoint - arenaResult.LastBestPoint, TimeAnim));
        if (arenaResult.IsNewBestWin)
        {
            badgeNewBestPt.SetActive(true);
            StartCoroutine(DelayPlaySoundNewBestPt());
        }
        #endregion
    }

    /// <summary>
    /// Saves the BGM volume, mutes it, then restores the saved value after `wait` seconds. Any
    /// volume change made during the wait is overwritten.
    /// </summary>
    protected IEnumerator FakeDukingBGM(float wait)
    {
        float curVolum = SoundManager._Instance.bgmAudioSource.volume;
        SoundManager._Instance.bgmAudioSource.volume = 0;
        yield return new WaitForSeconds(wait);
        SoundManager._Instance.bgmAudioSource.volume = curVolum;
    }
    
    protected IEnumerator DelayPlaySoundNewBestPt()
    {
        // A zero-second wait still defers the sound to a later frame than the badge activation.
        yield return new WaitForSeconds(0);
        soundBestWinPtBadge.Play();
    }

    /// <summary>
    /// Waits, reads the start value, starts the looped count sound, then starts the lerp without
    /// waiting for it. The sound stops `wait` seconds later, not when the lerp ends. Example: wait
    /// 0.4 and countTime 0.39 stop the sound 0.8 s after the call.
    /// </summary>
    public IEnumerator ShowCountUpBattlePt(float wait, float count, float countTime = TimeAnim)
    {
        yield return new WaitForSeconds(wait);
        
        int sB = BattlePt;
        soundCountup.Play(true);

        RunUtil.RunLerp(this, countTime, progress =>
        {

            // progress is the lerp progress from RunLerp. The value is truncated on each tick, so the
            // final step reaches sB + count only if progress ends at 1.
            BattlePt = sB + (int)(count * progress);
        });

        yield return new WaitForSeconds(wait);
        soundCountup.Stop();

    }

    public IEnumerator ShowCountUpTotalPt(float wait, float count, float countTime = TimeAnim)
    {
        yield return new WaitForSeconds(wait);

        // Reads the start value after the first wait, so the count-up adds to whatever TotalPt
        // holds at that moment.
        int sT = TotalPt;
        soundCountup.Play(true);

        RunUtil.RunLerp(this, countTime, progress =>
        {

            TotalPt = sT + (int)(count * progress);
        });

        yield return new WaitForSeconds(wait);
        soundCountup.Stop();
    }

    public virtual IEnumerator ShowCountUpBestPt(float wait, float count, float countTime = TimeAnim)
    {
        yield return new WaitForSeconds(wait);

        // BestWinPt is a long, but each step adds `count * progress` cast to int.
        long sT = BestWinPt;
        soundCountup.Play(true);

        RunUtil.RunLerp(this, countTime, progress =>
        {

            BestWinPt = sT + (int)(count * progress);
        });

        yield return new WaitForSeconds(wait);
        soundCountup.Stop();
    }

    /// <summary>
    /// Stops a count sound that may still be looping and cancels a pending ShowDieEffect invoke.
    /// </summary>
    public override void AfterHide()
    {
        base.AfterHide();
        soundCountup.Stop();
        CancelInvoke();
    }

    #endregion

    /// <summary>
    /// Both conversions are plain casts, so they rely on the two enums sharing numeric values.
    /// </summary>
    public Battle.TeamEnum GetBattleTeam(PlayerTeam team)
    {
        return (Battle.TeamEnum)team;
    }

    public PlayerTeam GetPlayerTeam(Battle.TeamEnum teamEnum)
    {
        return (PlayerTeam)teamEnum;
    }

    /// <summary>
    /// Returns the first player flagged IsMine, or null. Show and ShowDetailResult read members of
    /// the result, so the model must contain such a player.
    /// </summary>
    public Battle.Player GetMe(Battle.Battle model)
    {
        Battle.Player mine = null;
        foreach (var item in model.Players)
        {
            if (item.IsMine)
            {
                mine = item;
                break;
            }
        }
        return mine;
    }

    /// <summary>
    /// Passes the model and my team to the detail result scene.
    /// </summary>
    public void ShowDetailResult()
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_ARENA_DETAIL_RESULT, model, GetMe(model).team);
    }

    public override void AfterShow()
    {
        base.AfterShow();

        Opponent.OnResetAddFriend();
    }

    public virtual void OnLeave()
    {
        OnLeaveCallback();
    }

    /// <summary>
    /// Sends cached votes, unblocks the footer and clears battle caches. It then goes to My Page if
    /// any shop popup is available, and otherwise to the offline or regular gachi mode scene
    /// depending on IsOffseason.
    /// </summary>
    public virtual void OnLeaveCallback(params object[] args)
    {
        SendVoteGoodjob();

        SceneManager.Instance.BlockAllFooter(false);

        SceneManager.Instance.ClearCacheAfterBattle(null);

        var list = SF.Get<PopupShopService>().GetAvailablePopup();

        if (list.Count > 0)
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
        }
        else
        {
            if (model.ArenaResult.IsOffseason)
            {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_GACHI_MODE_OFFLINE);
            }
            else
            {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_GACHI_MODE);
            }
        }
    }

    /// <summary>
    /// Same cleanup as OnLeaveCallback, but cached votes are not sent and the target is always My
    /// Page.
    /// </summary>
    public void ReturnMypage(params object[] args)
    {
        SceneManager.Instance.BlockAllFooter(false);

        SceneManager.Instance.ClearCacheAfterBattle(null);

        SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
    }

    #region Goodjob

    /// <summary>
    /// Pending good-job votes keyed by id; filled by RegistVoteGoodjob and read by SendVoteGoodjob.
    /// </summary>
    Dictionary<string, bool> dictGoodjobCache = new Dictionary<string, bool>();

    /// <summary>
    /// Votes right away without going through the cache.
    /// </summary>
    public void OnVoteGoodjob(string id, bool vote)
    {
        GoodJobService.Vote(id, vote, OnGoodjobComplete, OnGoodjobError, CallbackFunc);

    }

    /// <summary>
    /// On a result that has user info, caches its good-job count by user id and updates the stored
    /// user info.
    /// </summary>
    void CallbackFunc(UserGoodJobService.GoodJobResult g)
    {
        if (g != null && g.userInfoCommon != null)
        {
            int goodJob = g.userInfoCommon.GoodJob;
            MultiManager._Instance.CacheGoodjob(g.userInfoCommon.Id, goodJob); //idをuserIdに変更するように対応 int→string
            var service = SF.Get<UserInfoCommonService>();
            service.UpdateUserInfoCommon(g.userInfoCommon);
        }
    }

    /// <summary>
    /// Only logs the message and vote flag; the callback parameter is not used.
    /// </summary>
    public void OnGoodjobComplete(string msg, Dictionary<string, object> dict, bool vote, Action<UserGoodJobService.GoodJobResult> r)
    {
        Logger.Log(msg, string.Empty, string.Empty);
        Logger.Log("Vote:" + vote, string.Empty, string.Empty);

    }

    public void OnGoodjobError(string msg, Action<UserGoodJobService.GoodJobResult> r)
    {
        Logger.Log(msg, string.Empty, string.Empty);
        Logger.Log(r, string.Empty, string.Empty);
    }

    #endregion

    #region lose bonus kill

    /// <summary>
    /// Builds one entry per enemy character, in the order model.Characters returns them, which
    /// matches the opponent's effect indices. Pt comes from the first matching
    /// KillMonsterBonusPoint, or 0 if none matches. IsDie uses an ordinal id match against
    /// UserMonsterDies.
    /// </summary>
    public List<LoseKillPt> LoseKillPts(Battle.Battle model)
    {

        List<LoseKillPt> ms = new List<LoseKillPt>();
        model.Characters(model.Mine.team.EnemyTeam(), true, true).ForEach(m =>
        {
            var kill = model.ArenaResult.KillMonsterBonusPoint.FirstOrDefault(k => k.UserMonsterId == m.userMonster.Id);
            var pt = 0;
            var die = model.ArenaResult.UserMonsterDies.Any(u => string.CompareOrdinal(u, m.userMonster.Id) == 0);
            if (kill != null)
            {
                pt = kill.KillMonsterPt;
            }
            ms.Add(new LoseKillPt(die) { Character = m, Pt = pt });
        });
        return ms;
    }

    #endregion
}

/// <summary>
/// Pairs an opponent character with its kill bonus points and whether it died; IsDie can be set
/// only by the constructor.
/// </summary>
public class LoseKillPt
{
    public LoseKillPt(bool isDie)
    {
        this.IsDie = isDie;
    }
    public bool IsDie { get; private set; }
    public Battle.Character Character;
    public int Pt;
}
