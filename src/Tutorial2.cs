/*
 * Runs a scripted battle-then-gacha tutorial from one singleton, with curStep gating what happens.
 * Active is the entry point. In a battle it hooks wave setup, the before-skill step and a win
 * trigger into the battle control; on my page it starts the gacha phase. Battle and scene code
 * call the public On*, Show* and EndDoSkill methods at fixed moments, and each of these runs a
 * trigger field armed in advance. Most triggers are one-shot and cleared once run, while
 * onShowRoulette stays set and runs every time the roulette appears. Winning the battle leads to
 * the tutorial gacha, and closing its new-monster dialog finishes the tutorial.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Battle;
using BriteLix;

public class Tutorial2 : Singleton<Tutorial2> {
    /// <summary>
    /// Arrow prefab path; Active starts loading it asynchronously, and ShowSuggestArrow loads it
    /// synchronously if it has not arrived yet.
    /// </summary>
    const string SKILL_ARROW_PREFAB_PATH = "Battle/Prefabs/TutoSkillArrow";

    /// <summary>
    /// NONE means no tutorial phase is running; IsTutorial and the guard in Active both depend on
    /// that.
    /// </summary>
    TutoStep curStep = TutoStep.NONE;
    public TutoStep CurStep {
        get {
            return curStep;
        }
        set {
            curStep = value;
        }
    }

    public static Tutorial2 Instance {
        get {
            return mInstance;
        }
    }

    /// <summary>
    /// Copy of the team's coop gauge taken by ClearGauge, so RestoreGauge can put it back after the
    /// full-gauge demo; while null, RestoreGauge changes nothing.
    /// </summary>
    bool[] fills;
    /// <summary>
    /// Used as a set of skill indices that SuggestSkills pointed at; the values are unused. The
    /// wave 3 before-skill hook checks whether the chosen skill is in it.
    /// </summary>
    Dictionary<int, object> suggestSkillIndex = new Dictionary<int, object>();
    /// <summary>
    /// Handle of the 5-second timer that removes the suggestion arrows; RemoveSuggestSkill aborts
    /// it.
    /// </summary>
    Run stopSuggestSkill;
    GameObject skillArrowPrefab;
    /// <summary>
    /// Counts M4 skills in wave 3. M1 is given suggestions only while this is 1, and TryCoop is
    /// armed only once it exceeds 1.
    /// </summary>
    int wave3playNum = 0;
    /// <summary>
    /// Gauge-removal lessons armed in wave 3; the hook arms one only while this is 0, so at most
    /// one per battle activation.
    /// </summary>
    int removedCounter = 0;
    /// <summary>
    /// Caps the wave 1 stop-button hint at four showings.
    /// </summary>
    int countStopHelp = 0;

    GameObject suggestSkillRoot;

    /// <summary>
    /// One-shot triggers, each run by its matching public method and then set to null;
    /// triggerEndDoSkill receives the continuation it must call.
    /// </summary>
    System.Action triggerOnWin;
    System.Action<System.Action> triggerEndDoSkill;
    System.Action triggerShowRoulette;
    /// <summary>
    /// Unlike the triggers, this runs on every ShowPlayerRoulette until a wave replaces it or
    /// ClearCallback clears it.
    /// </summary>
    System.Action onShowRoulette;
    System.Action triggerActiveSkillMonster;
    System.Action triggerShowMypage;
    System.Action triggerShowMonsterDetail;
    System.Action triggerShowSceneGacha;

    Dictionary<TutorialStepType, TutorialDialogResource> _tutorialResources;
    public Dictionary<TutorialStepType, TutorialDialogResource> TutorialResources {
        get {
            // Built on first access and reused afterwards.
            if (_tutorialResources == null) {
                _tutorialResources = TutorialDialogResource.InitDialogResource();
            }
            return _tutorialResources;
        }
    }

    static System.Action hkp;

    #region TEST
    /// <summary>
    /// Drops every trigger and cached object; FinishTutorial calls it so nothing fires once the
    /// tutorial is over.
    /// </summary>
    public void ClearAllAction()
    {
        triggerOnWin = null;
        triggerEndDoSkill = null;
        triggerShowRoulette = null;
        onShowRoulette = null;
        triggerActiveSkillMonster = null;
        triggerShowMypage = null;
        triggerShowMonsterDetail = null;
        triggerShowSceneGacha = null;
        skillArrowPrefab = null;
        suggestSkillRoot = null;
    }
#endregion

    #region CALLBACKS
    public void OnShowSceneGacha()
    {
        ActionUtils.Exec(triggerShowSceneGacha);
        // Cleared after running, so a single arming fires at most once.
        triggerShowSceneGacha = null;
    }

    public void OnShowMonsterDetail()
    {
        ActionUtils.Exec(triggerShowMonsterDetail);
        triggerShowMonsterDetail = null;
    }

    public void OnShowMypage()
    {
        ActionUtils.Exec(triggerShowMypage);
        triggerShowMypage = null;
    }

    /// <summary>
    /// Runs the armed trigger, then slows the roulette to 0.5. During the tutorial the slowdown
    /// always applies. Otherwise it applies only in NORMAL or MULTI battles with auto off, in area
    /// 1 or 2, and only when no speed-related status is present. For example, a NORMAL battle in
    /// area 3 keeps its speed.
    /// </summary>
    public void ActiveSkillMonster(Battle.CharacterControl charControl)
    {
        ActionUtils.Exec(triggerActiveSkillMonster);
        triggerActiveSkillMonster = null;

        float cheat = 0.5f;
        if (IsTutorial())
        {
            CheatSpeed(charControl.roulette, cheat);
        }
        else
        {
            Battle.BattleControl bc = Ref.Battle();
            Battle.Battle battle = bc.model;
            if (battle.BattleInfo == Battle.BattleType.NORMAL ||
                battle.BattleInfo == Battle.BattleType.MULTI)
            {
                if (!bc.battleUI.isAutoOn) {
                    var id = bc.AreaId;
                    if (id == 1 || id == 2)
                    {
                        if (!HasBadStatusSpeed(charControl.character))
                        {
                            CheatSpeed(charControl.roulette, cheat);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns true at the first status whose master effect is SLEEP, CHAOTIC or HASTE. Entries
    /// without a master effect are skipped, and an empty list gives false.
    /// </summary>
    private bool HasBadStatusSpeed(Battle.Character character)
    {
        foreach (var s in character.StatusList)
        {
            if (s.masterStateEffect != null)
            {
                var type = s.masterStateEffect.StatusType;
                switch (type)
                {
                    case StatusTypeEnum.SLEEP:
                    case StatusTypeEnum.CHAOTIC:
                    case StatusTypeEnum.HASTE:
                        return true;
                    default:
                        break;
                }
            }
        }

        return false;
    }

    void CheatSpeed(Roulette roulette, float speed)
    {
        // The same value goes to both speed fields.
        roulette.preSpeed = speed;
        roulette.speed = speed;
    }

    public void ShowPlayerRoulette()
    {
        ActionUtils.Exec(triggerShowRoulette);
        // The one-shot roulette trigger runs and is cleared before the persistent onShowRoulette
        // runs.
        triggerShowRoulette = null;
        ActionUtils.Exec(onShowRoulette);
    }

    public void OnWin()
    {
        ActionUtils.Exec(triggerOnWin);
        triggerOnWin = null;
    }
        
    #endregion

    #region <tutorial_enter_point>

    public void Active(TutoActiveContext context) {

        // Returns without doing anything once the tutorial is finished or a step is already set,
        // so a repeated call reinstalls nothing.
        if (!TutorialService.IsNotFinishTutorial()) return;
        if (curStep != TutoStep.NONE) return;

        TutorialService.AsyncFinishStep(TutorialFinishStep.TITLE_SCREEN);
        TutorialService.EnableMenuButtonRaycast(false);

        switch (context) {
            case TutoActiveContext.BATTLE:
                Battle.BattleControl battle = Ref.Battle();
                SetupCommonCallback();
                battle.skillControl.EnableCoop(Battle.TeamEnum.TeamA, false);
                TutorialService.EnableFever(battle.model, false);
                // The wave 3 counters start over for each battle activation.
                wave3playNum = 0;
                removedCounter = 0;
                countStopHelp = 0;

                var finishStep = TutorialService.GetFinishStep();
                // OnSetupWave saves battle state when waves 2 and 3 start. If a previous session
                // got past wave 1 or 2, that saved data is restored here.
                if (finishStep == TutorialFinishStep.WAVE_1 ||
                   finishStep == TutorialFinishStep.WAVE_2)
                {
                    ThreadUtil.ForceRun(()=>{
                        TutorialService.ResumeBattleData();
                    });
                }

                // Until this callback fires, skillArrowPrefab stays null.
                Battle.Utils.LoadAsync(SKILL_ARROW_PREFAB_PATH, (prefab)=>{
                    skillArrowPrefab = prefab;
                });
                

                break;
            case TutoActiveContext.MY_PAGE:
                ActivePlayGacha();
                break;
            default:
                break;
        }
    }
    #endregion

    /// <summary>
    /// Shows the stop hint on the roulette's button canvas; the text and arrow are destroyed when
    /// the stop button's trigger runs.
    /// </summary>
    void ShowStopHelp() {
        Battle.BattleControl bc = Ref.Battle();
        Battle.PlayerRouletteControl prc = bc.battleUI.playerRoulette;

        GameObject textObj = TutorialService.ShowTutoText(prc.buttonCanvas, 
                         "<size=44>【ストップ】</size>",
                         "<size=37>を<cspace=-15> </cspace>押して攻撃しよう!</size>",
                         new Vector3(-80, 275, 0));

        Vector3 pos = new Vector3(-63f, 118.9f, 0);
        GameObject arrow = TutorialService.ShowArrow2(prc.buttonCanvas, pos, Vector3.one);

        prc.triggerButtonStop = ()=>{
            Battle.Utils.TryDestroy(textObj);
            Battle.Utils.TryDestroy(arrow);
        };
    }

    /// <summary>
    /// Highlights the skill area with text, light and arrow on the item canvas, all removed when
    /// stop is pressed. Wave 2 passes y = 255 for its second prompt and otherwise uses 275.
    /// </summary>
    void SuggestSkillAoe(string text1, string text2, float y=275f) {
        Battle.PlayerRouletteControl prc = Ref.Battle().battleUI.playerRoulette;
        GameObject textObj = TutorialService.ShowTutoText(prc.itemCanvas, 
                         text1, text2,
                         new Vector3(0, y, 0));
        GameObject skillLight = TutorialService.ShowSkillLight(prc.itemCanvas);

        Vector3 pos = new Vector3(-80.8f, 125.6f, 0);
        GameObject arrow = TutorialService.ShowArrow2(prc.itemCanvas, pos, Vector3.one);

        Ref.Battle().battleUI.playerRoulette.triggerButtonStop = ()=>{
            Battle.Utils.TryDestroy(textObj);
            Battle.Utils.TryDestroy(skillLight);
            Battle.Utils.TryDestroy(arrow);
        };
    }

    void StartDownload() {
        FinishTutorial();
    }

    #region <battle>
    /// <summary>
    /// For wave order 1 to 3, it forces a turn order by character code, logs the wave and switches
    /// the tutorial step. Wave 1 deletes any saved state. Waves 2 and 3 save state and mark the
    /// previous wave finished, which lets Active resume there. Any other order does nothing.
    /// </summary>
    void OnSetupWave() {

        Battle.BattleControl bc = Ref.Battle();
        Battle.Battle battle = bc.model;
        int waveOrder = TutorialService.WaveOrder(battle);
        switch (waveOrder) {
            case 1:
            {
                TutorialService.CheatTurnOrder(battle, new string[] {
                         "M1", "M2", "M3", "E2", "M4"});
                TutorialService.DeleteBattleState();

                TutorialManager.Instance.ActionLogPoint(
                    TutorialAction.TutorialLogPoint.TUTORIAL_BATTLE_WAVE_1, true);
                
                TutorialManager.Instance.LogTimeDownloadTutorial();
                ActiveWave1();
                break;
            }
            case 2:
            {
                TutorialService.CheatTurnOrder(battle, new string[] {
                    "M1", "M2", "M3", "M4", "E1", "E2", "E3"});
                TutorialService.SaveBattleState(battle);
                TutorialService.AsyncFinishStep(TutorialFinishStep.WAVE_1);

                TutorialManager.Instance.ActionLogPoint(
                    TutorialAction.TutorialLogPoint.TUTORIAL_BATTLE_WAVE_2, true);
                
                ActiveWave2();
                break;
            }
            case 3:
            {
                TutorialService.CheatTurnOrder(battle, new string[] {
                    "M1", "M2", "M3", "E2", "M4", "E1", "E3"});
                TutorialService.SaveBattleState(battle);
                TutorialService.AsyncFinishStep(TutorialFinishStep.WAVE_2);

                TutorialManager.Instance.ActionLogPoint(
                    TutorialAction.TutorialLogPoint.TUTORIAL_BATTLE_WAVE_3, true);
                
                ActiveWave3();
                break;
            }
        }
    }
    #endregion

    #region funcs
    void TryDestroy(GameObject go) {
        if (go != null){
            GameObject.Destroy(go);
        }
    }

    /// <summary>
    /// Picks the arrow and message layout by gauge part. Index 0, or any value outside 1 to 3,
    /// keeps the default mirrored arrow at upper right; index 3 unmirrors it. When the message box
    /// closes, the highlight and arrow are destroyed and callback is invoked directly, so it must
    /// be non-null.
    /// </summary>
    public void SelectPart(int index, string text, System.Action callback)
    {
        var arrowPos = new Vector3(148.3f, 88.4f, 0);
        var arrowScale = new Vector3(-1, 1, 1);
        var tipsPos = new Vector3(90, 125, 0);

        switch (index) {
            case 1:
                arrowPos = new Vector3(183.1f, -25.9f, 0);
                tipsPos = new Vector3(115, 10, 0);
                break;
            case 2:
                arrowPos = new Vector3(-105.1f, -54.4f, 0);
                tipsPos = new Vector3(-90, -10, 0);
                break;
            case 3:
                arrowPos = new Vector3(-89.8f, 149.5f, 0);
                arrowScale = new Vector3(1, 1, 1);
                tipsPos = new Vector3(-20, 130, 0);
                break;
            default:
                break;
        }

        Battle.BattleControl bc = Ref.Battle();
        Battle.PlayerRouletteControl prc = bc.battleUI.playerRoulette;
        GameObject select = TutorialService.SelectGauge(prc.itemCanvas, index);
        GameObject arrow = TutorialService.ShowArrow2(prc.itemCanvas, arrowPos, arrowScale);
        TutorialService.TutorialMessageBox(tipsPos, text, true, ()=>{
            Battle.Utils.TryDestroy(select);
            Battle.Utils.TryDestroy(arrow);
            callback();
        });
    }

    /// <summary>
    /// Puts the circle and arrow under one container so that destroying the container removes both.
    /// It fades in a full gauge and empties the real one through ClearGauge. On close it unfades,
    /// restores the snapshot, destroys the container and continues. ClearGauge must run before the
    /// box can close, or RestoreGauge has no snapshot.
    /// </summary>
    public void ShowFullGauge(System.Action callback)
    {
        Battle.BattleControl bc = Ref.Battle();
        Battle.PlayerRouletteControl prc = bc.battleUI.playerRoulette;

        GameObject go = Battle.Utils.CreateObject(prc.itemCanvas);
        TutorialService.ShowGaugeCircle(go.transform);
        TutorialService.ShowArrow2(go.transform, new Vector3(148.3f, 88.4f, 0), new Vector3(-1, 1, 1));

        var team = bc.teams.TeamOf(bc.Mine.team);

        team.coopPower.OnFade(TutorialService.GenFullFills());

        ClearGauge();

        TutorialService.TutorialMessageBox(new Vector3(90, 130, 0), 
                                           "すべて光らせると\n<color=#fff600><size=34>超強力な必殺技！</size></color>",
                                           true, 
                                           ()=>{
            team.coopPower.OffFade();
            RestoreGauge();
            Battle.Utils.TryDestroy(go);
            callback();
        });
    }
    /// <summary>
    /// Each skill index rotates the arrow a further quarter turn: index 0 sits at -45 degrees and
    /// index 2 at -225.
    /// </summary>
    void ShowSuggestArrow(Transform parent, int index)
    {
        if (skillArrowPrefab == null){
            skillArrowPrefab = Battle.Utils.LoadPrefab(SKILL_ARROW_PREFAB_PATH);
        }
        GameObject arrow = Battle.Utils.AddChild(skillArrowPrefab, parent);
        float offset = -45;
        arrow.transform.localEulerAngles = new Vector3(0, 0, offset-index*90);
    }

    /// <summary>
    /// Replaces earlier suggestions with arrows for each active skill whose start point on the coop
    /// gauge is not yet filled, then shows a count text. For example, with four skills of which two
    /// start on filled points, two arrows appear with a count of 2. If nothing is suggested, the
    /// root stays empty and no timer starts; otherwise everything is removed after 5 seconds.
    /// </summary>
    void SuggestSkills(Battle.CharacterControl charControl) {
        RemoveSuggestSkill();

        Battle.BattleControl bc = Ref.Battle();
        Battle.Team team = bc.model.TeamOf(bc.Mine.team);
        bool[] filled = team.coopFilled;
        suggestSkillRoot = Battle.Utils.CreateObject(bc.battleUI.playerRoulette.itemCanvas);

        suggestSkillIndex.Clear();
                
        var activeSkills = charControl.character.activeSkills;
        for (int i=0; i < activeSkills.Count; i++) {
            var skill = activeSkills[i];
            bool allow = !filled[skill.startPoint];
            if (allow) {
                if (!suggestSkillIndex.ContainsKey(i)) {
                    suggestSkillIndex.Add(i, null);
                }
                ShowSuggestArrow(suggestSkillRoot.transform, i);
            }
        }

        if (suggestSkillIndex.Count > 0) {
            Vector3 pos = new Vector3(0, 200, 0);
            TutorialService.ShowTutoText(suggestSkillRoot.transform, string.Empty, string.Format("あと{0}つだ!", suggestSkillIndex.Count), pos);

            stopSuggestSkill =
                Run.After(5, RemoveSuggestSkill)
                   .AddTo();
        }
    }

    /// <summary>
    /// Fades the gauge to the fills for the chosen index, explains with SelectPart, then unfades
    /// and calls finish.
    /// </summary>
    void ShowRemovedGauge(int index, System.Action finish) {
        Battle.BattleControl bc = Ref.Battle();
        var teamEnum = bc.Mine.team;
        Battle.TeamControl team = bc.teams.TeamOf(teamEnum);
        team.coopPower.OnFade(TutorialService.GenFills(bc.model.TeamOf(teamEnum), index));
                          
        SelectPart(index, "同じところに止めると、\n<color=#fff600><size=34>光</size></color>が<color=#fff600><size=34>消えて</size></color>しまうぞ！", ()=>{
            team.coopPower.OffFade();
            finish();
        });
    }

    /// <summary>
    /// An armed trigger takes over calling finish and is cleared. Without one, finish runs at once,
    /// so the skill flow always continues.
    /// </summary>
    public void EndDoSkill(System.Action finish)
    {

        bool hasTriggerEndDoSkill = triggerEndDoSkill != null;
        if (hasTriggerEndDoSkill)
        {
            ActionUtils.Exec(triggerEndDoSkill, finish);
            triggerEndDoSkill = null;
        }
        else
        {
            finish();
        }
    }

    void ClearGauge() {
        Battle.BattleControl bc = Ref.Battle();
        var enumedTeam = bc.Mine.team;
        Battle.Team team = bc.model.TeamOf(enumedTeam);
        bool[] coop = team.coopFilled;
        // The copy is element by element, so later changes to coopFilled leave the snapshot
        // intact.
        fills = new bool[coop.Length];

        for (int i=0; i < coop.Length; i++) {
            fills[i] = coop[i];
        }

        // Empties the model's gauge and then redraws the UI from it.
        team.CoopFill(0, 24, false);

        bc.teams.TeamOf(team.team).UpdateCoopPowerUi();
    }

    void RestoreGauge() {
        Battle.BattleControl bc = Ref.Battle();
        var enumedTeam = bc.Mine.team;
        Battle.Team team = bc.model.TeamOf(enumedTeam);

        // Writes the snapshot back by index, which assumes coopFilled is at least as long as the
        // snapshot.
        if (fills != null) {
            for (int i = 0; i < fills.Length; i++)
            {
                team.coopFilled[i] = fills[i];
            }
            bc.teams.TeamOf(team.team).UpdateCoopPowerUi();
        }
    }


    #endregion

    #region <TutorialDialog>
    /// <summary>
    /// GET_DIAMOND uses dialog C and START_DOWNLOAD uses dialog B. Every other step uses dialog A
    /// with imageIdx, which defaults to -1. The single callback is wrapped in a list.
    /// </summary>
    public void ShowDialog(TutorialStepType step, BaseContext.Callback onFinishShow, int imageIdx = -1)
    {
        if (step == TutorialStepType.GET_DIAMOND)
        {
            var cbs = new List<BaseContext.Callback>()
            {
                onFinishShow
            };
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_TUTORIAL_C, cbs, GetResouce(step));
        }
        else if (step == TutorialStepType.START_DOWNLOAD)
        {
            var cbs = new List<BaseContext.Callback>()
            {
                onFinishShow
            };
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_TUTORIAL_B, cbs, GetResouce(step));
        }
        else
        {
            var cbs = new List<BaseContext.Callback>()
            {
                onFinishShow
            };
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_TUTORIAL_A, cbs, GetResouce(step), imageIdx);
        }

    }

    /// <summary>
    /// Returns null when no resource is registered for the step.
    /// </summary>
    TutorialDialogResource GetResouce(TutorialStepType step)
    {
        if (TutorialResources.ContainsKey(step))
        {
            return TutorialResources[step];
        }
        return null;
    }


    public bool IsTutorial() {
        return  curStep != TutoStep.NONE;
    }

    /// <summary>
    /// Code of the character whose turn it currently is.
    /// </summary>
    string CurrentCharCode() {
        Battle.BattleControl bc = Ref.Battle();
        return TutorialService.GetCharCode(bc.model.curTurn.character);
    }

    #endregion
    #region <finish_tutorial>
    /// <summary>
    /// Does nothing if the finished flag is already set. Otherwise it clears the step and triggers,
    /// re-enables menu input, clears the gacha monster id and force-finishes GACHA_ANIM. It then
    /// logs, plays the home music, sets the flag and switches to the SYNC scene.
    /// </summary>
    public void FinishTutorial() {
        if (TutorialManager.IsFinishTutorial)
            return;
        
        curStep = TutoStep.NONE;
        ClearAllAction();

        TutorialService.EnableMenuButtonRaycast(true);
        TutorialService.SetGachaMonsterId(string.Empty);
        TutorialService.ForceFinishStep(TutorialFinishStep.GACHA_ANIM);
        TutorialManager.Instance.LogTimeFinishTutorial();

        SoundManager._Instance.PlayBgmHome();
        TutorialManager.IsFinishTutorial = true;

        SceneManager.Instance.SwitchRealScene(RealSceneDefine.SYNC);
    }

    #endregion



    #region <suggest skill>
    /// <summary>
    /// The null checks let this run before any suggestion has been shown.
    /// </summary>
    void RemoveSuggestSkill() {
        if (stopSuggestSkill != null) {
            stopSuggestSkill.Abort();
        }

        TryDestroy(suggestSkillRoot);
    }
    #endregion



    #region <CoopPopup>
    /// <summary>
    /// Outside the tutorial, finish runs immediately. Inside it, a message box appears after 0.5
    /// seconds, and closing it calls finish.
    /// </summary>
    public void ShowCoopPopup(System.Action finish)
    {
        if (!IsTutorial())
        {
            finish();
            return;
        }
        Run.After(0.5f, ()=>{
            TutorialService.TutorialMessageBox(new Vector3(0, 30), 
                                               "<color=#fff600><size=34>必殺</size></color>の<color=#fff600><size=34>連携召喚</size></color>の<color=#fff600><size=34>発動！</size></color>\n★の数が多いスキルで止めると\n強力な召喚獣を呼びだせるぞ!",
                                               true, finish);
        }).AddTo();

    }
    #endregion

    #region <ActiveWave1>

    /// <summary>
    /// Shows the stop hint whenever the roulette opens for M1 to M4, for at most four showings per
    /// battle.
    /// </summary>
    void ActiveWave1()
    {
        SetStep(TutoStep.WAVE_1);

        onShowRoulette = ()=>{
            string code = CurrentCharCode();
            switch (code) {
                case "M1":
                case "M2":
                case "M3":
                case "M4":
                    if (countStopHelp < 4){
                        ShowStopHelp();
                        countStopHelp++;
                    }
                    break;
                default:
                    break;
            }
        };
    }


    #endregion

    #region <ActiveWave2>
    /// <summary>
    /// M1 and M2 get the area-attack prompt with a heading; M3 and M4 get the finishing prompt
    /// slightly lower.
    /// </summary>
    void ActiveWave2()
    {
        SetStep(TutoStep.WAVE_2);

        onShowRoulette = ()=>{
            string code = CurrentCharCode();
            switch (code) {
                case "M1":
                case "M2":
                    SuggestSkillAoe("<size=44>【全体こうげき】</size>", "<size=37>をしてみよう！</size>");
                    break;
                case "M3":
                case "M4":
                    SuggestSkillAoe(string.Empty, "<size=37>これでトドメだ!</size>", 255);
                    break;
                default:
                    break;
            }
        };
    }
    #endregion

    #region <ActiveWave3>

    /// <summary>
    /// Enables coop for the player's team and arms a chain that starts when the skill monster
    /// activates. That chain disables stop and arms three steps. On roulette show, the game pauses
    /// for the boss warning, and closing the warning resumes and re-enables stop. At the end of the
    /// skill, SelectPart and then ShowFullGauge run before resuming and continuing. On each
    /// roulette show, suggestions appear, and a skill hook counts M4 turns.
    /// </summary>
    void ActiveWave3()
    {
        SetStep(TutoStep.WAVE_3);

        var battle = Ref.Battle();
        battle.skillControl.EnableCoop(battle.Mine.team, true);

        triggerActiveSkillMonster = ()=>{
            Battle.PlayerRouletteControl roulette = battle.battleUI.playerRoulette;
            roulette.DisableStopButton = true;

            #region <triggerShowRoulette>
            triggerShowRoulette = ()=>{
                battle.Pause(true, true);

                ShowDialog(TutorialStepType.BOSS_WARNING, (a)=>{
                    battle.Pause(false, true);
                    roulette.DisableStopButton = false;
                });
            };
            #endregion

            #region <triggerEndDoSkill>
            triggerEndDoSkill = (Action finish) => {
                Battle.CharacterControl attacker = 
                    Battle.TeamExt.CharacterByCode(battle.teams, battle.model.curTurn.character.code);
                // Clamped because SelectPart lays out only parts 0 to 3; for example, -1 becomes
                // 0.
                int stopIndex = Mathf.Clamp(TutorialService.GetGaugeIndex(attacker), 0, 3);

                SelectPart(stopIndex, "止まったところが\n<color=#fff600><size=34>虹色に光る！</size></color>", ()=>{
                    ShowFullGauge(()=>{
                        battle.Pause(false, true);
                        finish();
                    });
                });
            };
            #endregion


            #region <onShowRoulette>
            onShowRoulette = ()=>{
                var founder = TutorialService.CurrentCharControl();
                string founderCode = TutorialService.GetCharCode(founder.character);

                switch (founderCode) {
                    case "M1":
                        // M1 gets suggestions only after M4 has used exactly one skill.
                        if (wave3playNum == 1) {
                            SuggestSkills(founder);
                        }
                        break;
                    case "M2":
                    case "M3":
                    case "M4":
                    {
                        SuggestSkills(founder);
                        break;
                    }
                }
            };
            #endregion

            // Counts M4 skills; from the second one on, a gauge that is not full rearms the coop
            // retry. For example, the first M4 skill makes the count 1 and nothing happens; the
            // second makes it 2 and calls TryCoop if the gauge is still short.
            battle.skillControl.onDoSkill = ()=>{
                string code = CurrentCharCode();

                if (code == "M4"){
                    wave3playNum++;
                    var team = battle.model.TeamOf(battle.Mine.team);
                    if (!team.IsCoopFull() && wave3playNum > 1) {
                        TryCoop();
                    }
                }
            };
        };
    }

    /// <summary>
    /// Rearms the skill-monster trigger with a retry. When the roulette shows, it pauses, forces
    /// the skill point, partly fills the gauge and redraws it, and points at where to stop. Two
    /// retry dialogs then run in order, and only after the second does the game resume with stop
    /// enabled.
    /// </summary>
    void TryCoop() {
        Battle.BattleControl battle = Ref.Battle();
        Battle.PlayerRouletteControl roulette = battle.battleUI.playerRoulette;
        Battle.Team team = battle.model.TeamOf(battle.Mine.team);
        triggerActiveSkillMonster = ()=>{
            roulette.DisableStopButton = true;
            triggerShowRoulette = ()=>{
                battle.Pause(true, true);
                battle.skillControl.SetForceSkillPoint(23);
                team.CoopFill(0, 18, true);
                team.CoopFill(18, 24, false);
                battle.teams.TeamOf(team.team).UpdateCoopPowerUi();
                Vector3 pos = new Vector3(-90, 120, 0);
                TutorialService.ShowArrow2(roulette.itemCanvas, pos, new Vector3(1, 1, 1));
                TutorialService.ShowTutoText(roulette.itemCanvas, string.Empty, "ここでストップ!", new Vector3(80, 205, 0));

                ShowDialog(TutorialStepType.COOP_RETRY_1, (a)=> {
                    ShowDialog(TutorialStepType.COOP_RETRY_2, (a2)=>{
                        battle.Pause(false, true);
                        roulette.DisableStopButton = false;
                    });
                });
            };
        };
    }

    #endregion

    /// <summary>
    /// Hooks wave setup, the before-skill step and the win trigger for the tutorial battle.
    /// </summary>
    void SetupCommonCallback() {
        Battle.BattleControl battle = Ref.Battle();
        battle.onSetupWave = OnSetupWave;

        battle.skillControl.beforeDoSkill = (Battle.Turn turn) => {
            int waveIndex = TutorialService.GetWaveIndex(battle.model);
            string charCode = TutorialService.GetCharCode(turn.character);

            switch (waveIndex) {
                // In the first wave index, a hit from M4 with a big or area attack kills all
                // enemies; the second index requires M3 or M4 and an area attack.
                case 0:
                    if (charCode == "M4") {
                        AppData.MasterSkill skill = turn.useSkill.masterSkill;
                        if (!turn.IsMiss) {
                            if (TutorialService.IsBigAtk(skill) || TutorialService.IsAoeAtk(skill)) {
                                TutorialService.KillAllEnemies(battle, turn);
                            }
                        }
                    }
                    break;
                case 1:
                    if (charCode == "M3" || charCode == "M4") {
                        AppData.MasterSkill skill = turn.useSkill.masterSkill;
                        if (!turn.IsMiss && TutorialService.IsAoeAtk(skill)) {
                            TutorialService.KillAllEnemies(battle, turn);
                        }
                    }
                    break;
                case 2:
                    // Suggestions are removed through the main-thread queue as soon as any wave 3
                    // skill starts.
                    Loom.QueueOnMainThread(RemoveSuggestSkill);
                    switch (charCode) {
                        case "M1":
                        {
                            if (wave3playNum == 1) { 
                                if (removedCounter == 0) {
                                    Battle.CharacterControl attacker = Battle.TeamExt.CharacterByCode(battle.teams, charCode);
                                    int skillIndex = Mathf.Clamp(TutorialService.GetSkillIndex(battle.model.curTurn.useSkill, attacker.character), 0, 3);
                                    // Arms the gauge-removal lesson only when the chosen skill was
                                    // not suggested. For example, with suggestions {0, 2} and
                                    // skill 1 used, the counter becomes 1 and the lesson plays
                                    // through EndDoSkill.
                                    if (!suggestSkillIndex.ContainsKey(skillIndex)) {
                                        removedCounter++;
                                        triggerEndDoSkill = (finish)=>{
                                            Loom.QueueOnMainThread(() => {
                                                ShowRemovedGauge(skillIndex, finish);
                                            });
                                        };
                                    }
                                }
                            }
                            break;
                        }
                        case "M2":
                        case "M3":
                        case "M4":
                        {
                            if (removedCounter == 0) {
                                Battle.CharacterControl attacker = Battle.TeamExt.CharacterByCode(battle.teams, charCode);
                                int skillIndex = Mathf.Clamp(TutorialService.GetSkillIndex(battle.model.curTurn.useSkill, attacker.character), 0, 3);
                                if (!suggestSkillIndex.ContainsKey(skillIndex)) {
                                    removedCounter++;
                                    triggerEndDoSkill = (finish) => {
                                        Loom.QueueOnMainThread(() => {
                                            ShowRemovedGauge(skillIndex, finish);
                                        });
                                    };
                                }
                            }
                            break;
                        }
                    }
                    break;
            }

            // Runs after every wave branch, including unmatched codes and wave indices.
            TutorialService.KeepTargetAlive(turn, battle.Mine.team);
        };

        // Winning the battle moves straight into the gacha phase.
        triggerOnWin = ()=>{
            ActivePlayGacha();
        };
    }

    /// <summary>
    /// Clears only the persistent roulette callback and leaves the one-shot triggers armed.
    /// </summary>
    public void ClearCallback()
    {
        onShowRoulette = null;
    }

    #region <play_gacha>

    public GachaService.PlayGachaResult PlayGacha(AppData.MasterGacha gacha, string monsterId = "") {
        GachaService.PlayGachaResult result = SF.Get<GachaService> ().PlayGachaTutorial (gacha, monsterId);
        // Drops any acceptance listener from an earlier play, so only the latest successful result
        // is processed on acceptance.
        EventNotifier<TutorialEvent>.Inst.Delete ("ACCEPT_GACHA_RESULT");
        if (result.result != BusinessResult.FAIL) {
            EventNotifier<TutorialEvent>.Inst.ListenOnce ("ACCEPT_GACHA_RESULT", () => {
                // Runs once, when the player accepts this result; a FAIL result registers nothing
                // but is still returned.
                SF.Get<GachaService> ().ProcessGacha (gacha, 
                                                      1, 
                                                      result,
                                                      false,
                                                      string.Empty,
                                                      string.Empty,
                                                      false,
                                                      false,
                                                      null);
            });
        }

        return result;
    }

    private void ReplayGachaTutorial () {
        AppData.MasterGacha tutorialGacha = CRUDFactory.GetCRUDByModel<AppData.MasterGacha>().FindById ("99999");
        var tutorialMonsterList = SF.Get<GachaService>().GetTutorialMonster();   
        int index = SF.Get <UserPreferenceService>().GetInt("TUTORIAL_GACHA_MONSTER_ID_INDEX", 0);
        // Moves to the next tutorial monster in turn and saves the new index. For example, with 3
        // monsters and a saved index of 2, the next is 0; a fresh default of 0 makes the first
        // replay use index 1.
        index = (index + 1) % tutorialMonsterList.Count;
        SF.Get <UserPreferenceService> ().SetInt("TUTORIAL_GACHA_MONSTER_ID_INDEX", index);
        var tutorialMonster = tutorialMonsterList [index];
        PlayGacha(tutorialGacha, tutorialMonster.Id);
    }

    #endregion



    #region <ActivePlayGacha>
    /// <summary>
    /// Enters the gacha step, stops roulette prompts, blocks menu input and deletes the saved
    /// battle state. It arms the my-page trigger that drives the rest of the flow.
    /// </summary>
    void ActivePlayGacha()
    {
        SetStep(TutoStep.GACHA);

        ClearCallback();

        TutorialService.EnableMenuButtonRaycast(false);

        triggerShowMypage = ()=>{
            var finishStep = TutorialService.GetFinishStep();

            // Stays registered until the player accepts. Declining replays the gacha with the next
            // monster. Accepting fires the PlayGacha listener, saves the accepted flag, removes
            // this listener and continues; once accepted, taps just continue.
            EventNotifier<TutorialEvent>.Inst.Listen<Action> ("TAP_NEW_MONSTER_ANIM", (Action next) => {
                bool isAcceptResult = SF.Get<UserPreferenceService> ().GetBool ("ACCEPTED_GACHA_TUTORIAL_RESULT", false);
                if (!isAcceptResult) {
                    ConfirmMonsterTutorial (() => {
                        ReplayGachaTutorial ();
                    }, ()=>{
                        EventNotifier<TutorialEvent>.Inst.Notify("ACCEPT_GACHA_RESULT");
                        SF.Get <UserPreferenceService> ().SetBool ("ACCEPTED_GACHA_TUTORIAL_RESULT", true);
                        EventNotifier<TutorialEvent>.Inst.Delete ("TAP_NEW_MONSTER_ANIM");
                        next ();
                    });
                } else {
                    next();
                }
            });

            // Coming straight from the battle, the diamond dialog, popup and button focus lead to
            // the gacha scene. Resuming at GACHA replays the gacha directly. Any other finish step
            // installs only the tap listener.
            if (finishStep == TutorialFinishStep.BATTLE) {
                ShowDialog(TutorialStepType.GET_DIAMOND, (a)=>{

                    GameObject dialog = 
                        Battle.Utils.AddChild("Battle/Prefabs/TutorialMypagePopup", BaseRealScene.Instance.DialogRoot);

                    TutorialService.Focus("gacha_btn", new Vector3(0f, 30f, 0), Vector3.zero, ()=>{
                        Battle.Utils.TryDestroy(dialog);

                        // Armed only after the gacha button is tapped. It focuses the play button,
                        // and that tap arms GetNewMonster for the detail screen.
                        triggerShowSceneGacha = ()=>{
                            TutorialManager.Instance.ActionLogPoint(TutorialAction.TutorialLogPoint.TUTORIAL_GACHA, false);

                            TutorialService.Focus("play_gacha_btn", new Vector3(0f, 40f, 0), Vector3.zero, ()=>{
                                triggerShowMonsterDetail = GetNewMonster;
                            });


                            SceneManager.Instance.HeaderViewModel.BlockScreen = false;
                        };

                    });
                });
            } else if (finishStep == TutorialFinishStep.GACHA) {
                ReplayGachaTutorial ();
                triggerShowMonsterDetail = GetNewMonster;
            }
        };

        TutorialService.DeleteBattleState();
    }

    void ConfirmMonsterTutorial(Action no, Action yes) {
        // The first callback is the decline path and the second the accept path.
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CONFIRM_MONSTER_TUTORIAL, 
            DialogContext.CreateCallBacks(
                (a)=> {
                    no();
                },
                (a)=> {
                    yes();
                }));
    }

    /// <summary>
    /// Finishing the tutorial depends on this dialog's callback; if the stored monster id is not
    /// found, no dialog appears and the tutorial stays open.
    /// </summary>
    void GetNewMonster() {
        string monsterId = TutorialService.GetGachaMonsterId();
        var monster = CRUDFactory.GetCRUDByModel<AppData.UserMonster>().FindById(monsterId);
        if (monster != null) {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_NEW_MONSTER_TUTORIAL, 
                DialogContext.CreateCallBacks(
                (a) => {
                    StartDownload();
                }), monster);
        }
    }
    #endregion

    void SetStep(TutoStep step) {
        curStep = step;
    }
}
