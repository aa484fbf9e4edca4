/*
 * Static helpers for the game's guided tutorial. They track progress in two ways: an overall
 * finish step stored as an enum name, and per-stage boolean flags, both kept in
 * UserPreferenceService. They collect the resource ids the tutorial must download and can prune
 * master tables down to what tutorial stage 99999, gacha 99999 and a few fixed monsters reference.
 * In battle they bend turn order, damage and fever for teaching, and save or restore a checkpoint
 * file of the battle model. Stage progress is recorded on the live battle model by AddFinish and
 * persisted later by FinishList or EndGame.
 */
using Battle;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using AppData;
using static CommonObj;
using UnityEngine.UI;

public static class TutorialService
{
    public const string GACHA_MONSTER_ID = "GACHA_MONSTER_ID";
    public const string TUTORIAL_FINISH_STEP = "TUTOR_FINISH_STEP";
    public const string INIT_MASTER = "INIT_MASTER";
    /// <summary>
    /// Joined with a StageTutorialEnum's name by string concatenation, so StageTutorialEnum.FEVER
    /// is stored under the key STAGE_FEVER.
    /// </summary>
    public const string STAGE_PREFIX = "STAGE_";
    public const string SPECIAL_SKILL_SUB_STEP = "SPECIAL_SKILL_SUB_STEP";
    public const string ENEMY_SPECIAL_SKILL_SUB_STEP = "ENEMY_SPECIAL_SKILL_SUB_STEP";

    /// <summary>
    /// Reads the stored step name and parses it back into the enum. If reading or parsing throws,
    /// the exception is logged and NONE is returned, so callers treat the player as having finished
    /// no step.
    /// </summary>
    public static TutorialFinishStep GetFinishStep()
    {
        var finishState = TutorialFinishStep.NONE;
        try
        {
            var stepString = SF.Get<UserPreferenceService>().GetString(TUTORIAL_FINISH_STEP, string.Empty);
            finishState = JsonParser.ParseEnum<TutorialFinishStep>(stepString);
        }
        catch (Exception e)
        {
            Logger.LogMe(e.ToString());
        }

        return finishState;
    }

    /// <summary>
    /// Progress is ordinal: a step counts as finished when its underlying enum value is at or below
    /// the stored one. For example, if the stored step has value 5, asking about any step with
    /// value 0 to 5 returns true. This relies on the enum being declared in tutorial order.
    /// </summary>
    public static bool IsFinishStep(TutorialFinishStep step)
    {
        var currentStepValue = (int)GetFinishStep();
        var desireStepValue = (int)step;
        if (currentStepValue >= desireStepValue)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only moves progress forward; a step at or below the stored one is ignored, so out-of-order
    /// calls never roll progress back.
    /// </summary>
    public static void SetFinishStep(TutorialFinishStep step)
    {
        if (!IsFinishStep(step))
        {
            SF.Get<UserPreferenceService>().SetString(TUTORIAL_FINISH_STEP, step.ToString());
        }
    }

    /// <summary>
    /// Writes unconditionally, unlike SetFinishStep, so it can also move progress backwards.
    /// </summary>
    public static void ForceFinishStep(TutorialFinishStep step)
    {
        SF.Get<UserPreferenceService>().SetString(TUTORIAL_FINISH_STEP, step.ToString());
    }

    /// <summary>
    /// True only when the tutorial is still unfinished but progress has already reached
    /// TITLE_SCREEN or beyond, meaning there is a partial run to continue.
    /// </summary>
    public static bool HasResumeTutorial()
    {
        if (IsNotFinishTutorial() && IsFinishStep(TutorialFinishStep.TITLE_SCREEN))
        {
            return true;
        }

        return false;
    }

    public static bool IsNotFinishTutorial()
    {
        return !TutorialManager.IsFinishTutorial;
    }

    /// <summary>
    /// Random.Range with int arguments excludes the upper bound, so the index always falls in 0 to
    /// Length-1. The nickname array must not be empty, or the indexing throws.
    /// </summary>
    public static string RandomNickname()
    {
        var index = UnityEngine.Random.Range(0, TutorialDefine.TUTORIAL_NICKNAMES.Length);
        return TutorialDefine.TUTORIAL_NICKNAMES[index];
    }

    public static bool IsTutorial()
    {
        return Tutorial2.Instance.IsTutorial();
    }

    /// <summary>
    /// Gathers the first batch of resource ids: area 99999, the default font, four fixed monsters,
    /// download-page tips, boss animation, wave 99997, every sound, the pow and skill effect
    /// animations and the intro resources. The list is deduplicated before it is returned.
    /// </summary>
    public static List<string> GetResourcePart1()
    {
        MasterArea area = CRUDFactory.GetCRUDByModel<MasterArea>().FindById("99999");
        var result = ResourceHelper.FromArea(area);
        var defaultFontId = SF.Get<MasterAppSettingService>().GetDefaultFont();
        // An empty font setting falls back to 13017, and either id is added only when a
        // MasterResource row with that id exists.
        if (string.IsNullOrEmpty(defaultFontId))
        {
            defaultFontId = "13017";
        }

        if (CRUDFactory.GetCRUDByModel<MasterResource>().FindById(defaultFontId) != null)
        {
            result.Add(defaultFontId);
        }

        result.Add("16055");

        result.AddRange(ResourceHelper.FromMonsterId("61"));
        result.AddRange(ResourceHelper.FromMonsterId("65"));
        result.AddRange(ResourceHelper.FromMonsterId("69"));
        result.AddRange(ResourceHelper.FromMonsterId("308"));
        result.AddRange(GetTipsResource());

        result.Add(GameDefine.ASSETBUNDLE_BOSS_ANIM);
        result.Add("16050");
        result.Add("16049");
        result.Add("16048");
        result.Add("16047");

        result.AddRange(ResourceHelper.FromWave("99997"));

        //Bgm and Se
        var dicSound = CRUDFactory.GetCRUDByModel<MasterSound>().GetAll();
        // Every MasterSound row is added, not only the sounds this stage uses.
        foreach (var pair in dicSound)
        {
            result.Add(pair.Value.ResourceId);
        }

        //Skill Effect
        MasterAppSetting setting = CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne();
        var popEffects = setting.PowEffectList;
        if (popEffects != null)
        {
            foreach (var popAni in popEffects)
            {
                result.Add(popAni.AnimationId);
            }
        }

        var skillEffects = setting.SkillEffectList;
        if (skillEffects != null)
        {
            foreach (var skillAni in skillEffects)
            {
                result.Add(skillAni.AnimationId);
            }
        }

        // Both intro resource ids are added only when an IntroGameConfig is configured.
        if (SF.Get<MasterAppSettingService>().GetConfig<IntroGameConfig>() != null)
        {
            result.Add(SF.Get<MasterAppSettingService>().GetConfig<IntroGameConfig>().IntroResource1);
            result.Add(SF.Get<MasterAppSettingService>().GetConfig<IntroGameConfig>().IntroResource2);
        }

        return result == null ? new List<string>() : ResourceHelper.GetDistinctList(result);
    }

    /// <summary>
    /// Second batch: the two remaining tutorial waves, summon monster 13, the boss and boss-down
    /// background music of stage 99999 and the co-op background music, deduplicated.
    /// </summary>
    public static List<string> GetResourcePart2()
    {
        List<string> result = new List<string>();

        // Common stage

        result.AddRange(ResourceHelper.FromWave("99998"));

        result.AddRange(ResourceHelper.FromWave("99999"));

        result.AddRange(ResourceHelper.FromSummonMonsterId("13"));

        //Boss bgm
        MasterStage stage = CRUDFactory.GetCRUDByModel<MasterStage>().FindById("99999");
        ResourceHelper.AddBgmId(result, stage.BossBgSoundId);
        ResourceHelper.AddBgmId(result, stage.BossDownBgSoundId);

        //Friend co-op bgm
        MasterAppSetting masterSetting = CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne();
        ResourceHelper.AddBgmId(result, masterSetting.BgSoundCoopId);
        return ResourceHelper.GetDistinctList(result);
    }

    /// <summary>
    /// Third batch: gacha 99999's resources, the home, gacha and monster-detail backgrounds, the
    /// image of every gacha, the gacha music, the after-tutorial tip images and a fixed set of ids.
    /// The list is deduplicated before it is returned.
    /// </summary>
    public static List<string> GetResourcePart3()
    {
        List<string> result = new List<string>();

        //For Gacha
        var gacha = CRUDFactory.GetCRUDByModel<MasterGacha>().FindById("99999");
        result.AddRange(ResourceHelper.FromGacha(gacha));

        //home
        result.Add(GameDefine.BACKGROUND[ContextBackgroundType.IMG_HOME]);

        result.Add(GameDefine.BACKGROUND[ContextBackgroundType.IMG_GACHA]);

        //Image of monster result
        result.Add(GameDefine.BACKGROUND[ContextBackgroundType.IMG_MONSTER_DETAILS]);

        var gachas = CRUDFactory.GetCRUDByModel<MasterGacha>().GetAll();
        foreach (var pair in gachas)
        {
            AppData.MasterGacha masterGacha = pair.Value;
            result.Add(masterGacha.ImageId);
        }

        var masterAppSetting = CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne();
        ResourceHelper.AddBgmId(result, masterAppSetting.BgSoundGachaId);

        // Image tips are preferred. Plain after-tutorial tips are used only when no image tip
        // comes back.
        var tips = SF.Get<TipsService>().GetListTip(TipTypeEnum.AFTER_TUTORIAL_IMAGE, false);
        if (tips == null || tips.Count == 0)
        {
            tips = SF.Get<TipsService>().GetListTip(TipTypeEnum.AFTER_TUTORIAL, false);
        }

        if (tips != null && tips.Count > 0)
        {
            var charactersCrud = CRUDFactory.GetCRUDByModel<MasterMonster>();
            foreach (var tip in tips)
            {
                if (tip == null)
                {
                    continue;
                }

                // A tip with a monster id contributes that monster's large image. If the monster
                // isn't found, nothing is added and the tip's ImageId is not used as a fallback.
                if (!string.IsNullOrEmpty(tip.MonsterId))
                {
                    var character = charactersCrud.FindById(tip.MonsterId);
                    if (character != null)
                    {
                        result.Add(character.LargeImageId);
                    }
                }
                else if (!string.IsNullOrEmpty(tip.ImageId))
                {
                    result.Add(tip.ImageId);
                }
            }
        }

        result.Add("8331");
        result.Add("8334");
        result.Add("8431");
        result.Add("8432");
        result.Add("8433");
        result.Add("8434");
        result.Add("8435");
        result.Add("8436");
        result.Add("8437");
        result.Add("14578");
        result.Add("14579");
        result.Add("14580");
        result.Add("14581");
        result.Add("14582");

        return ResourceHelper.GetDistinctList(result);
    }

    /// <summary>
    /// The three parts are each deduplicated on their own but can overlap, so the combined list is
    /// deduplicated again.
    /// </summary>
    public static List<string> GetAllResourceIds()
    {
        List<string> result = GetResourcePart1();
        result.AddRange(GetResourcePart2());
        result.AddRange(GetResourcePart3());

        return ResourceHelper.GetDistinctList(result);
    }

    /// <summary>
    /// Returns the image id of every DOWNLOAD_PAGE tip, unfiltered and not deduplicated;
    /// GetResourcePart1 deduplicates it afterwards.
    /// </summary>
    public static List<string> GetTipsResource()
    {
        var imageIds = new List<string>();
        var listTipMaster = CRUDFactory.GetCRUDByModel<MasterTip>().GetListAll()
            .Where(o => o.TipType == TipTypeEnum.DOWNLOAD_PAGE).ToList();

        foreach (var t in listTipMaster)
        {
            imageIds.Add(t.ImageId);
        }

        return imageIds;
    }

    /// <summary>
    /// Clears the tutorial's preference keys, including the finish step. INIT_MASTER is removed
    /// straight from Unity PlayerPrefs rather than through UserPreferenceService. The gacha monster
    /// id and the accepted-gacha-result flag are then written back as empty and false.
    /// </summary>
    public static void ResetTutorial()
    {
        SF.Get<UserPreferenceService>().DeleteKey("TUTORIAL_GACHA_MONSTER_ID_INDEX");
        SF.Get<UserPreferenceService>().DeleteKey("TUTOR");
        SF.Get<UserPreferenceService>().DeleteKey(TUTORIAL_FINISH_STEP);
        PlayerPrefs.DeleteKey(INIT_MASTER);

        SetGachaMonsterId(string.Empty);
        SF.Get<UserPreferenceService>().SetBool("ACCEPTED_GACHA_TUTORIAL_RESULT", false);
    }

    /// <summary>
    /// Serialization and the file write happen inside the delegate handed to Loom.RunAsync. The
    /// surrounding try block therefore wraps the call that hands the work over.
    /// </summary>
    public static void SaveBattleState(Battle.Battle battle)
    {
        try
        {
            Loom.RunAsync(() =>
            {
                var filePath = Path.Combine(PathHelper.PersistentDataPath, CheckPointName());
                var bytes = Battle.ProtoUtils.GetBytesTuto(battle);
                File.WriteAllBytes(filePath, bytes);
            }, null);
        }
        catch (Exception e)
        {
            Logger.LogMe(e.ToString());
        }
    }
    
    /// <summary>
    /// Starts from the current battle's model and replaces it only when the checkpoint file exists
    /// and reads and parses without throwing. On a missing file or an exception the caller gets the
    /// live model back unchanged.
    /// </summary>
    public static Battle.Battle GetBattleState()
    {
        var result = Ref.Battle().model;

        try
        {
            var filePath = Path.Combine(PathHelper.PersistentDataPath, CheckPointName());
            if (File.Exists(filePath))
            {
                var bytes = File.ReadAllBytes(filePath);
                result = Battle.ProtoUtils.ToBattleTuto(bytes);
            }
        }
        catch (Exception e)
        {
            Logger.LogMe(e.ToString());
        }

        return result;
    }
    
    public static void DeleteBattleState()
    {
        try
        {
            var filePath = Path.Combine(PathHelper.PersistentDataPath, CheckPointName());
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }
        catch (Exception e)
        {
            Logger.LogMe(e.ToString());
        }
    }
    
    /// <summary>
    /// A relative path under PathHelper.PersistentDataPath, shared by save, load and delete so all
    /// three act on the same file.
    /// </summary>
    private static string CheckPointName()
    {
        return "CheckPoint/tutorial";
    }

    /// <summary>
    /// Storage is reset first, then a coroutine reverts user data to its initial state. When that
    /// finishes, the user code from UserInfoService is copied into UserAccountService, the caller's
    /// callback runs, and only then are sound settings re-initialised. The success flag passed to
    /// the callback is not checked, so these steps run either way.
    /// </summary>
    public static void ResetTutorialData(Action callBack)
    {
        StorageManager.ResetTutorial();
        Loom.Current.StartCoroutine(UserDataDownloader.RevertToInitData((success) =>
        {
            var userCode = SF.Get<UserInfoService>().GetUserCode();
            SF.Get<UserAccountService>().SetUserCode(userCode);
            if (callBack != null)
            {
                callBack();
            }

            SoundManager._Instance.InitSetting();
        }));
    }

    /// <summary>
    /// The preference reset in ResetTutorial runs only after the data revert has completed, and the
    /// caller's callback runs after both.
    /// </summary>
    public static void ResetTutorialAndUserData(Action callBack)
    {
        ResetTutorialData(() =>
        {
            ResetTutorial();
            if (callBack != null)
            {
                callBack();
            }
        });
    }

    public static void SetGachaMonsterId(string id)
    {
        SF.Get<UserPreferenceService>().SetString(GACHA_MONSTER_ID, id);
    }

    public static string GetGachaMonsterId()
    {
        return SF.Get<UserPreferenceService>().GetString(GACHA_MONSTER_ID, string.Empty);
    }

    /// <summary>
    /// Order matters: the tutorial is marked finished first, then the starter monster and account
    /// data are created, then the scene cache is cleared.
    /// </summary>
    public static void SkipTutorial()
    {
        Tutorial2.Instance.FinishTutorial();
        ForceToPushMission();
        SceneManager.Instance.ClearCache();
    }

    /// <summary>
    /// Creates a user monster from master monster 216 when that master row exists, then scans all
    /// user monsters for master id 216. For each match it puts the monster in slot 1 of team 1 and
    /// locks it. It also stamps the user info with the app version, the current time as register
    /// date and the initial free diamonds, then initialises the 5-rarity evolution preference. If
    /// several 216 monsters exist, each match repeats these writes and the last one ends up in the
    /// team.
    /// </summary>
    public static void ForceToPushMission()
    {
        ////Update progress mission
        var cMonster = CRUDFactory.GetCRUDByModel<MasterMonster>();
        List<UserMonster> newMonsters = new List<UserMonster>();
        var masterMonster = cMonster.FindById("216");
        if (masterMonster != null)
            newMonsters.Add(MonsterService.CreateNewUserMonster(masterMonster));

        MonsterService.SaveNewUserMonsterFromList(newMonsters, false, false);
        var team1 = SF.Get<TeamService>().FindById("1");
        var listMonster = SF.Get<MonsterService>().GetList(MonsterService.UserMonsterSortEnum.ATTRIBUTE);

        foreach (var monster in listMonster)
        {
            if (monster.MasterMonster.Id == "216")
            {
                SF.Get<TeamService>().EditTeam("1", monster.Id, 1);
                SF.Get<MonsterService>().LockMonsterInitForever(monster);

                var cUserInfo = CRUDFactory.GetCRUDByModel<UserInfo>();
                var info = cUserInfo.FindOne();
                info.AppVersion = NativeHelper.GetAppVersion();
                info.RegisterDate = TimeHelper.CurrentTimeStamp();
                info.SetDiamondFree(GameSetting.InitDiamond);
                cUserInfo.Update(info);

                SF.Get<UserPreferenceService>().InitMonster5RarityEvolution();
            }
        }
    }

    /// <summary>
    /// Does nothing when the main menu or its GraphicRaycaster is absent.
    /// </summary>
    public static void EnableMenuButtonRaycast(bool enable)
    {
        var mainMenu = MainMenuViewModel.PublicInstance;
        if (mainMenu != null)
        {
            var raycaster = mainMenu.GetComponent<GraphicRaycaster>();
            if (raycaster != null)
            {
                raycaster.enabled = enable;
            }
        }
    }

    /// <summary>
    /// Assigns strictly descending Spd values in list order: the first character gets 100000, the
    /// second 99000, the third 98000, and so on. The list order thus becomes the speed ranking.
    /// </summary>
    public static void GenTurnOrder(List<Character> charList)
    {
        // Gen turn order
        long turnOrder = 100000;
        foreach (var c in charList)
        {
            c.Spd = turnOrder;
            turnOrder -= 1000;
        }
    }

    /// <summary>
    /// Only team A's fever flag is touched; the fever gauge is left as it is.
    /// </summary>
    public static void EnableFever(Battle.Battle model, bool enable)
    {
        var team = TeamExt.TeamOf(model, TeamEnum.TeamA);
        if (team != null)
        {
            team.isFever = enable;
        }
    }

    /// <summary>
    /// Zeroes the HP of every enemy of the player's team, both on the battle model and on the
    /// matching CharacterControl. It then appends an HP effect per enemy to the turn, attributed to
    /// the turn's acting character, so the turn's effect list reflects the kills.
    /// </summary>
    public static void KillAllEnemies(BattleControl battle, Turn turn)
    {
        var enemies = battle.model.Characters(TeamExt.EnemyTeam(battle.Mine.team), true, false);
        foreach (var enemy in enemies)
        {
            enemy.hp = 0;
            var enemyControl = TeamExt.CharacterByCode(battle.teams, enemy.code, TeamEnum.None, true, true);
            enemyControl.CurrentHP = 0;

            var effect = new EffectResult();
            effect.curCharacter = turn.character;
            effect.target = enemy;
            effect.parameter = ParameterEnum.HP;
            effect.value = -(long)enemy.hp;
            turn.effects.Add(effect);
        }
    }

    /// <summary>
    /// Rewrites every damaging HP effect on the target team to a fifth of the target's current HP,
    /// using integer division. For example, HP 1234 takes 246 damage; HP below 5 takes 0. Because
    /// each hit removes at most 20%, a single such hit cannot bring HP to zero.
    /// </summary>
    public static void KeepTargetAlive(Turn turn, TeamEnum targetTeam)
    {
        foreach (var effect in turn.effects)
        {
            if (effect.parameter == ParameterEnum.HP && effect.target.team == targetTeam && effect.value < 0)
            {
                var hit = (long)effect.target.hp / 5;
                effect.value = -hit;
            }
        }
    }

    /// <summary>
    /// Rewrites every damaging HP effect on the target team to two thirds of the target's current
    /// HP, computed in float and truncated. For example, HP 900 gives 600.00003, which truncates to
    /// 600 and leaves 300. HP is converted to float, so very large values lose precision.
    /// </summary>
    public static void KeepDanger(Turn turn, TeamEnum targetTeam)
    {
        foreach (var effect in turn.effects)
        {
            if (effect.parameter == ParameterEnum.HP && effect.target.team == targetTeam && effect.value < 0)
            {
                var hit = (long)(0.6666667f * (long)effect.target.hp);
                effect.value = -hit;
            }
        }
    }

    /// <summary>
    /// Forces the listed characters to act in the given order by matching the first two letters of
    /// each character's code. The prefixes must be unique across the model, or Dictionary.Add
    /// throws. Requested codes with no match are skipped, and unlisted characters keep their
    /// current Spd.
    /// </summary>
    public static void CheatTurnOrder(Battle.Battle model, params string[] charCodes)
    {
        var codes = new Dictionary<string, Battle.Character>();
        var charList = new List<Battle.Character>();
        foreach (var c in model.characters)
        {
            if (c != null && !string.IsNullOrEmpty(c.code) && c.code.Length >= 2)
            {
                codes.Add(c.code.Substring(0, 2), c);
            }
        }

        for (int i = 0; i < charCodes.Length; i++)
        {
            var code = charCodes[i];
            if (codes.ContainsKey(code))
            {
                charList.Add(codes[code]);
            }
        }

        // Gen turn order
        long turnOrder = 100000;
        foreach (var c in charList)
        {
            c.Spd = turnOrder;
            turnOrder -= 1000;
        }

        // Re sort
        model.sortTurn.Clear();
    }
    
    /// <summary>
    /// Returns the zero-based position in the stage's wave list of the most recently removed wave.
    /// For example, with removed waves [w1, w2] and wave list [w1, w2, w3], the result is 1. It
    /// returns 0 when no wave has been removed or the id isn't found, which matches the first wave.
    /// </summary>
    public static int GetWaveIndex(Battle.Battle model)
    {
        if (model.removed_waves.Count > 0)
        {
            var totalWaves = model.stage.WaveList;
            var waveId = model.removed_waves[model.removed_waves.Count - 1];
            for (int i = 0; i < totalWaves.Count; i++)
            {
                if (waveId.Id == totalWaves[i].Id)
                {
                    return i;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// One-based form of GetWaveIndex, so the first wave reads as 1.
    /// </summary>
    public static int WaveOrder(Battle.Battle model)
    {
        return GetWaveIndex(model) + 1;
    }
    
    public static bool IsBigAtk(MasterSkill masterSkill)
    {
        return masterSkill.IsAttack && masterSkill.SkillScope == AnimationTypeEnum.LARGE;
    }

    public static bool IsAoeAtk(MasterSkill masterSkill)
    {
        return masterSkill.IsAttack && masterSkill.SkillScope == AnimationTypeEnum.AOE;
    }

    /// <summary>
    /// Same two-letter prefix CheatTurnOrder matches on. Substring throws if the code is shorter
    /// than two characters.
    /// </summary>
    public static string GetCharCode(Character character)
    {
        return character.code.Substring(0, 2);
    }

    /// <summary>
    /// Because GetBattleState falls back to the live model, this leaves the current battle
    /// untouched when no checkpoint file exists.
    /// </summary>
    public static void ResumeBattleData()
    {
        var battle = Ref.Battle();
        battle.model = GetBattleState();
    }

    /// <summary>
    /// Finds the first filled co-op gauge slot of the player's team. It asks the character's
    /// roulette which skill sits at that slot and returns that skill's position in the roulette's
    /// skill instances. It returns 0 when no slot is filled; IndexOf yields -1 if the skill isn't
    /// among the instances.
    /// </summary>
    public static int GetGaugeIndex(CharacterControl charControl)
    {
        var battle = Ref.Battle();
        var team = TeamExt.TeamOf(battle.model, battle.Mine.team);
        var fills = team.coopFilled;
        for (int i = 0; i < fills.Length; i++)
        {
            var fill = fills[i];
            if (fill)
            {
                var roulette = charControl.roulette;
                var skill = roulette.SkillOfPoint(i);
                return roulette.skillsIns.IndexOf(skill);
            }
        }

        return 0;
    }

    /// <summary>
    /// Skills are matched by start point rather than by reference. No match returns 0, which is
    /// indistinguishable from the first skill.
    /// </summary>
    public static int GetSkillIndex(Skill skill, Character character)
    {
        for (int i = 0; i < character.activeSkills.Count; i++)
        {
            if (skill.startPoint == character.activeSkills[i].startPoint)
            {
                return i;
            }
        }

        return 0;
    }

    public static float DelayTurnTime()
    {
        return 1.65f;
    }

    /// <summary>
    /// When stage tutorials don't apply (no single battle, or the main tutorial is running), every
    /// stage reports as finished so callers skip the stage hints.
    /// </summary>
    public static bool IsFinishStage(StageTutorialEnum stageEnum)
    {
        if (IsEnableStageTutorial())
        {
            return IsFinish(stageEnum);
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// The six attribute and material steps always count as finished. Any other step is finished if
    /// the current battle has already recorded it in memory through AddFinish but not yet persisted
    /// it, or if its preference flag is set.
    /// </summary>
    public static bool IsFinish(StageTutorialEnum stageEnum)
    {
        if (stageEnum == StageTutorialEnum.MONSTER_ATTRIBUTE || stageEnum == StageTutorialEnum.ATTRIBUTE_DARK ||
            stageEnum == StageTutorialEnum.ATTRIBUTE_FIRE || stageEnum == StageTutorialEnum.ATTRIBUTE_LIGHT ||
            stageEnum == StageTutorialEnum.ATTRIBUTE_TREE || stageEnum == StageTutorialEnum.MATERIAL)
        {
            return true;
        }
        else
        {
            if (Ref.Battle() != null && Ref.Battle().model != null)
            {
                var steps = Ref.Battle().model.TutorialSteps;
                if (steps != null && steps.Contains(stageEnum))
                {
                    return true;
                }
            }

            return SF.Get<UserPreferenceService>().GetBool(STAGE_PREFIX + stageEnum, false);
        }
    }

    /// <summary>
    /// Reads only the persisted flag. It ignores both the current battle's unsaved steps and the
    /// always-finished list in IsFinish.
    /// </summary>
    public static bool GetStageValue(StageTutorialEnum stageEnum)
    {
        return SF.Get<UserPreferenceService>().GetBool(STAGE_PREFIX + stageEnum, false);
    }

    /// <summary>
    /// Requires an active battle of type SINGLE while the main tutorial is not running.
    /// </summary>
    public static bool IsEnableStageTutorial()
    {
        var battle = Ref.Battle();
        if (battle != null && battle.model.BattleInfo == BattleType.SINGLE && !IsTutorial())
        {
            return true;
        }

        return false;
    }

    public static void SetFinishStage(StageTutorialEnum stageEnum, bool finish)
    {
        SF.Get<UserPreferenceService>().SetBool(STAGE_PREFIX + stageEnum, finish);
    }

    /// <summary>
    /// Records a stage step on the live battle model, creating the list on first use. The
    /// checkpoint file is exported only when the step is new, so repeated calls don't rewrite it.
    /// </summary>
    public static void AddFinish(StageTutorialEnum stageEnum)
    {
        var model = Ref.Battle().model;
        if (model.TutorialSteps == null)
        {
            model.TutorialSteps = new List<StageTutorialEnum>();
        }

        var steps = model.TutorialSteps;
        if (!steps.Contains(stageEnum))
        {
            steps.Add(stageEnum);
            BattleService.ExportBattle(model, BattleConstant.CHECK_POINT_FILE);
        }
    }

    /// <summary>
    /// Persists every recorded step inside one StorageHelper transaction, then replaces the model's
    /// list with an empty one so the same steps aren't written again.
    /// </summary>
    public static void FinishList(Battle.Battle model)
    {
        var steps = model.TutorialSteps;
        if (steps != null && steps.Count > 0)
        {
            StorageHelper.Begin(true);
            foreach (var stage in steps)
            {
                SetFinishStage(stage, true);
            }
            StorageHelper.Commit(true);
            model.TutorialSteps = new List<StageTutorialEnum>();
        }
    }

    /// <summary>
    /// Builds a relative path from the name, for example "intro" becomes Tutorial/stage/intro.jpg.
    /// </summary>
    public static string GetStageImagePath(string name)
    {
        return string.Format("Tutorial/stage/{0}.jpg", name);
    }

    public static void DialogTutorialA(string image, string title, string desc, BaseContext.Callback finish)
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_TUTORIAL_A, new List<BaseContext.Callback> {finish},
            image, title, desc);
    }

    /// <summary>
    /// Show dialog Tutorial.
    /// </summary>
    /// <param name="image">Path Image</param>
    /// <param name="title">Title Text</param>
    /// <param name="desc">Content text</param>
    /// <param name="height">Height background</param>
    /// <param name="finish">Callback close button</param>
    public static void DialogTutorialA(string image, string title, string desc, int height,
        BaseContext.Callback finish)
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_TUTORIAL_A, new List<BaseContext.Callback> {finish},
            image, title, desc, height);
    }

    /// <summary>
    /// Picks an image id, title and description per attribute. The initial values serve every
    /// attribute the switch doesn't list. The dialog's close callback ignores its arguments and
    /// forwards to the optional callback.
    /// </summary>
    public static void ShowDialogAttribute(AttributeTypeEnum attribute, Action callback = null)
    {
        string imagePath = "16035";
        string title = "火のモンスターは水が苦手!";
        string desc = "火属性のモンスターには\n水属性の攻撃が効果的だよ!";
        switch (attribute)
        {
            case AttributeTypeEnum.FIRE:
                imagePath = "16037";
                title = "木のモンスターは火が苦手!";
                desc = "木属性のモンスターには\n火属性の攻撃が効果的だよ!";
                break;
            case AttributeTypeEnum.TREE:
                imagePath = "16039";
                title = "水のモンスターは木が苦手!";
                desc = "水属性のモンスターには\n木属性の攻撃が効果的だよ!";
                break;
            case AttributeTypeEnum.LIGHT:
                imagePath = "16038";
                title = "闇のモンスターは光が苦手!";
                desc = "闇属性のモンスターには\n光属性の攻撃が効果的だよ!";
                break;
            case AttributeTypeEnum.DARK:
                imagePath = "16036";
                title = "光のモンスターは闇が苦手!";
                desc = "光属性のモンスターには\n闇属性の攻撃が効果的だよ!";
                break;
        }

        DialogTutorialA(imagePath, title, desc, (args) =>
        {
            if (callback != null)
            {
                callback();
            }
        });
    }

    public static GameObject ShowArrow2(Transform parent, Vector3 localPosition, Vector3 localScale)
    {
        return Battle.Utils.AddAsync("Battle/Prefabs/TutoArrow2", parent, localPosition, localScale);
    }

    public static GameObject ShowArrowLong(Transform parent, Vector3 localPosition)
    {
        return Battle.Utils.AddAsync("Battle/Prefabs/TutoArrowLong", parent, localPosition);
    }

    /// <summary>
    /// Delegates with unit scale.
    /// </summary>
    public static GameObject ShowTutoText(Transform parent, string text, string text2, Vector3 localPosition)
    {
        return ShowTutoText(parent, text, text2, localPosition, Vector3.one);
    }

    public static GameObject ShowTutoText(Transform parent, string text, string text2, Vector3 localPosition,
        TMPro.TextAlignmentOptions textAlignment)
    {
        return ShowTutoTextAlignment(parent, text, text2, localPosition, textAlignment);
    }

    /// <summary>
    /// Returns an empty holder object at once. The prefab is loaded into it by AddAsync, and its
    /// position and three texts are applied in the load callback.
    /// </summary>
    public static GameObject ShowText3(Transform parent, string text1, string text2, string text3, Vector3 localPosition)
    {
        var obj = Battle.Utils.CreateObject(parent);
        Battle.Utils.AddAsync("Battle/Prefabs/TutorialText3", obj.transform, (tutorialText) =>
        {
            tutorialText.transform.localPosition = localPosition;
            var tt = tutorialText.GetComponent<TutorialText3>();
            tt.Init(text1, text2, text3);
        });
        return obj;
    }

    /// <summary>
    /// Same holder-plus-callback pattern as ShowText3. Position, scale and the two texts are set
    /// once the prefab is loaded.
    /// </summary>
    public static GameObject ShowTutoText(Transform parent, string text, string text2, Vector3 localPosition, Vector3 localScale)
    {
        var obj = Battle.Utils.CreateObject(parent);
        Battle.Utils.AddAsync("Battle/Prefabs/TutorialText", obj.transform, (tutorialText) =>
        {
            tutorialText.transform.localPosition = localPosition;
            tutorialText.transform.localScale = localScale;
            var tt = tutorialText.GetComponent<TutorialText>();
            tt.Init(text, text2);
        });
        return obj;
    }

    /// <summary>
    /// Like ShowTutoText but without scaling; both text fields get the given alignment after the
    /// prefab loads.
    /// </summary>
    public static GameObject ShowTutoTextAlignment(Transform parent, string text, string text2, Vector3 localPosition, TMPro.TextAlignmentOptions textAlignment)
    {
        var obj = Battle.Utils.CreateObject(parent);
        Battle.Utils.AddAsync("Battle/Prefabs/TutorialText", obj.transform, (tutorialText) =>
        {
            tutorialText.transform.localPosition = localPosition;
            var tt = tutorialText.GetComponent<TutorialText>();
            tt.Init(text, text2);
            tt.text1.alignment = textAlignment;
            tt.text2.alignment = textAlignment;
        });
        return obj;
    }

    /// <summary>
    /// Unlike the async helpers, AddChild returns the instantiated box directly, so it is
    /// initialised immediately under the dialog root.
    /// </summary>
    public static GameObject TutorialMessageBox(Vector3 localPosition, string text, bool showButton, Action callback)
    {
        GameObject obj = Battle.Utils.AddChild("Battle/Prefabs/TutorialMessageBox", BaseRealScene.Instance.DialogRoot);
        TutorialMessageBox messageBox = obj.GetComponent<TutorialMessageBox>();
        messageBox.Init(localPosition, text, showButton, callback);
        return obj;
    }

    public static GameObject ShowTutoArrow(Transform parent, Vector3 localPosition)
    {
        return Battle.Utils.AddAsync("Battle/Prefabs/TutoArrow", parent, localPosition);
    }

    public static GameObject ShowTutoArrow(Transform parent, Vector3 localPosition, Vector3 euler)
    {
        return Battle.Utils.AddAsync("Battle/Prefabs/TutoArrow", parent, localPosition, Vector3.one, euler);
    }

    public static GameObject SkillInfoCircle(Transform parent)
    {
        return Battle.Utils.AddAsync("Battle/Prefabs/SkillInfoCircle", parent, Vector3.zero, Vector3.one * 1.055f);
    }

    public static GameObject SpecialSkillTutorial(Transform parent)
    {
        return Battle.Utils.AddAsync("Battle/Prefabs/SpecialSkillTutorial", parent, Vector3.zero);
    }

    /// <summary>
    /// Returns the one-based position of the battle's stage within its area, for example the third
    /// stage gives 3. A missing area or an unlisted stage gives 1, the same as the first stage.
    /// </summary>
    public static int StageNumber(BattleControl battle)
    {
        var indexStage = 0;
        if (battle.model.Area != null)
        {
            for (int i = 0; i < battle.model.Area.StageList.Count; i++)
            {
                var areaStage = battle.model.Area.StageList[i];
                if (battle.model.stage.Id == areaStage.Id)
                {
                    indexStage = i;
                    break;
                }
            }
        }

        return indexStage + 1;
    }

    public static int StageNumber(Battle.Battle model)
    {
        var indexStage = 0;
        if (model.Area != null)
        {
            for (int i = 0; i < model.Area.StageList.Count; i++)
            {
                var areaStage = model.Area.StageList[i];
                if (model.stage.Id == areaStage.Id)
                {
                    indexStage = i;
                    break;
                }
            }
        }

        return indexStage + 1;
    }

    /// <summary>
    /// Compares the numeric area id and the one-based stage order. It returns false whenever the
    /// user area, user stage or either master record is missing.
    /// </summary>
    public static bool IsStage(BattleViewModel battleViewModel, long areaId, long stageOrder)
    {
        if (battleViewModel.userArea != null && battleViewModel.userArea.MasterArea != null &&
            battleViewModel.userStage != null && battleViewModel.userStage.MasterStage != null)
        {
            MasterArea masterArea = battleViewModel.userArea.MasterArea;
            MasterStage masterStage = battleViewModel.userStage.MasterStage;
            return GetAreaId(masterArea) == areaId && GetStageOrder(masterArea, masterStage) == stageOrder;
        }

        return false;
    }

    /// <summary>
    /// Only the user objects are null-checked here, so their MasterArea and MasterStage must be
    /// present.
    /// </summary>
    public static bool IsStage(UserArea userArea, UserStage userStage, long areaId, long stageOrder)
    {
        if (userArea != null && userStage != null)
        {
            return GetAreaId(userArea.MasterArea) == areaId && GetStageOrder(userArea.MasterArea, userStage.MasterStage) == stageOrder;
        }

        return false;
    }

    /// <summary>
    /// Same one-based lookup as StageNumber; an unlisted stage reads as order 1.
    /// </summary>
    public static int GetStageOrder(MasterArea area, MasterStage stage)
    {
        var indexStage = 0;
        for (int i = 0; i < area.StageList.Count; i++)
        {
            var areaStage = area.StageList[i];
            if (stage.Id == areaStage.Id)
            {
                indexStage = i;
                break;
            }
        }

        return indexStage + 1;
    }

    /// <summary>
    /// A non-numeric or non-positive area id gives 0, as does a missing area.
    /// </summary>
    public static long GetAreaId(BattleViewModel battleViewModel)
    {
        if (battleViewModel.userArea != null && battleViewModel.userArea.MasterArea != null)
        {
            long areaId = 0;
            if (long.TryParse(battleViewModel.userArea.MasterArea.Id, out areaId) && areaId > 0)
            {
                return areaId;
            }
        }

        return 0;
    }

    public static long GetAreaId(MasterArea area)
    {
        long areaId = 0;
        if (long.TryParse(area.Id, out areaId) && areaId > 0)
        {
            return areaId;
        }

        return 0;
    }

    /// <summary>
    /// TryParse leaves 0 on failure, but unlike GetAreaId a parsed negative id is returned as is.
    /// For example, "-3" gives -3 here and 0 from GetAreaId.
    /// </summary>
    public static long AreaId(BattleControl battle)
    {
        long id = 0;
        if (battle.model.Area != null)
        {
            long.TryParse(battle.model.Area.Id, out id);
        }

        return id;
    }

    public static long AreaId(Battle.Battle model)
    {
        long id = 0;
        if (model.Area != null)
        {
            long.TryParse(model.Area.Id, out id);
        }

        return id;
    }

    /// <summary>
    /// Sets the turn counter of each of the team's characters to 0 and refreshes its display;
    /// controls without a character are skipped.
    /// </summary>
    public static void ResetTurnNum(BattleControl battle, TeamEnum team)
    {
        var characters = TeamExt.Characters(battle.teams, team, true, false);
        foreach (var c in characters)
        {
            if (c.character != null)
            {
                c.character.CurrentTurnNum = 0;
                c.UpdateTurnNum();
            }
        }
    }

    /// <summary>
    /// Adds a roulette item of the given type only when the team has none yet, so repeated calls
    /// don't stack items.
    /// </summary>
    public static void AddItemIfNot(Battle.Battle model, TeamEnum teamEnum, ItemTypeEnum itemType)
    {
        var team = TeamExt.TeamOf(model, teamEnum);
        RouletteItemResult item = null;
        for (int i = 0; i < team.RouletteItems.Count; i++)
        {
            if (team.RouletteItems[i].Item == itemType)
            {
                item = team.RouletteItems[i];
                break;
            }
        }

        if (item == null)
        {
            BattleLogic.AddRouletteItem(model, team.RouletteItems, itemType);
        }
    }

    /// <summary>
    /// Rotates the selector by -90 degrees per index once loaded, for example index 2 gives -180,
    /// one quarter turn per gauge segment.
    /// </summary>
    public static GameObject SelectGauge(Transform parent, int index)
    {
        var obj = Battle.Utils.CreateObject(parent);
        Battle.Utils.AddAsync("Battle/Prefabs/GaugeSelect", obj.transform, (o) =>
        {
            o.transform.localEulerAngles = new Vector3(0, 0, -index * 90);
        });
        return obj;
    }

    public static void ShowGaugeCircle(Transform parent)
    {
        Battle.Utils.AddAsync("Battle/Prefabs/GaugeCircle", parent, Vector3.zero);
    }

    /// <summary>
    /// Uses the live battle; false when there is none.
    /// </summary>
    public static bool IsStage(long area, long stage)
    {
        var battle = Ref.Battle();
        if (battle != null)
        {
            return AreaId(battle) == area && StageNumber(battle) == stage;
        }
        return false;
    }

    public static bool IsStage(Battle.Battle model, long area, long stage)
    {
        return AreaId(model) == area && StageNumber(model) == stage;
    }

    /// <summary>
    /// Changes only the first character whose code starts with the prefix.
    /// </summary>
    public static void SetTurn(BattleControl battle, string charCode, int turn)
    {
        var characters = TeamExt.Characters(battle.teams, TeamEnum.None, true, false);
        foreach (var c in characters)
        {
            if (c.character != null && c.character.code.StartsWith(charCode))
            {
                c.character.CurrentTurnNum = turn;
                c.UpdateTurnNum();
                break;
            }
        }
    }

    /// <summary>
    /// Marks the six slots of one quarter of a 24-slot gauge, then merges in the team's current
    /// fills. For example, index 1 sets slots 6 to 11. Index must be 0 to 3, or the write runs past
    /// the array, and coopFilled needs at least 24 entries.
    /// </summary>
    public static List<bool> GenFills(Team team, int index)
    {
        var result = new bool[24];
        var amplify = 6;
        var firstIndex = index * amplify;
        for (int i = 0; i < amplify; i++)
        {
            result[firstIndex + i] = true;
        }

        for (int i = 0; i < result.Length; i++)
        {
            if (team.coopFilled[i])
            {
                result[i] = true;
            }
        }

        return result.ToList();
    }

    public static List<bool> GenFullFills()
    {
        var result = new bool[24];
        for (int i = 0; i < result.Length; i++)
        {
            result[i] = true;
        }

        return result.ToList();
    }

    /// <summary>
    /// Shared by Focus and UnFocus. These hold the pre-focus enabled state of every button and the
    /// arrow created. A second Focus overwrites both, so the earlier saved states are lost unless
    /// UnFocus ran in between.
    /// </summary>
    private static Dictionary<Button, bool> buttonStates;
    private static GameObject pointer;

    /// <summary>
    /// Disables every Button found in the scene, recording its prior enabled state. It then
    /// re-enables only the button of the TutorialFocus with the given name, attaches the click
    /// action and puts an arrow on it at the given position and rotation. The menu raycaster is
    /// also turned on so the one enabled button can receive clicks.
    /// </summary>
    public static Dictionary<Button, bool> Focus(string focusName, Vector3 p, Vector3 euler, Action action = null)
    {
        buttonStates = new Dictionary<Button, bool>();
        var allButtons = GameObject.FindObjectsOfType<Button>();
        foreach (var b in allButtons)
        {
            if (!buttonStates.ContainsKey(b))
            {
                buttonStates.Add(b, b.enabled);
            }

            b.enabled = false;
        }

        var focuses = GameObject.FindObjectsOfType<TutorialFocus>();
        foreach (var f in focuses)
        {
            if (f.name == focusName)
            {
                var button = f.button;
                if (button != null)
                {
                    button.enabled = true;
                    f.onClickAction = action;
                }

                pointer = Battle.Utils.AddAsync("Battle/Prefabs/TutoArrow", f.transform, Vector3.zero);
                pointer.transform.localPosition = p;
                pointer.transform.localEulerAngles = euler;
                EnableMenuButtonRaycast(true);
            }
        }

        return buttonStates;
    }

    /// <summary>
    /// Restores each recorded button to its saved enabled state, skipping buttons destroyed since
    /// Focus, and destroys the arrow.
    /// </summary>
    public static void UnFocus()
    {
        if (buttonStates != null && buttonStates.Count > 0)
        {
            foreach (var b in buttonStates)
            {
                var button = b.Key;
                if (button != null)
                    button.enabled = b.Value;
            }
        }

        if (pointer != null)
        {
            GameUtil.DestroyObj(pointer, false);
        }
    }

    /// <summary>
    /// Turns fever on for the first team in the model and fills its gauge to the maximum.
    /// </summary>
    public static void CheatFever(BattleControl battle)
    {
        var team = battle.model.teams[0];
        team.isFever = true;
        team.feverGauge = team.feverGaugeMax;
    }

    public static CharacterControl CurrentCharControl()
    {
        var battle = Ref.Battle();
        return TeamExt.CharacterByCode(battle.teams, battle.model.curTurn.character.code, TeamEnum.None, true, true);
    }

    public static GameObject ShowSkillLight(Transform parent)
    {
        return Battle.Utils.AddAsync("Battle/Prefabs/SkillLight", parent, Vector3.zero);
    }

    public static void ShowBadStatusDialog(StatusTypeEnum statusType, bool showRoulette, Action callback)
    {
        var dialog = Battle.Utils.AddChild("Battle/Prefabs/TutorialBadStatusDialog", Ref.Battle().transform);
        var controller = dialog.GetComponent<TutorialBadStatusDialog>();
        controller.Show(statusType, showRoulette, callback);
    }

    public static GameObject ShowTutoArrowBadStatus(Transform parent, Vector3 localPosition)
    {
        return Battle.Utils.AddAsync("Battle/Prefabs/TutoArrowBadStatus", parent, localPosition);
    }

    /// <summary>
    /// Maps a status to its stage tutorial step. Any status not listed, including poison, maps to
    /// BAD_POISONED.
    /// </summary>
    public static StageTutorialEnum StatusMapping(StatusTypeEnum statusType)
    {
        StageTutorialEnum result = StageTutorialEnum.BAD_POISONED;
        switch (statusType)
        {
            case StatusTypeEnum.PARALYSED:
                result = StageTutorialEnum.BAD_PARALYSED;
                break;
            case StatusTypeEnum.FREEZED:
                result = StageTutorialEnum.BAD_FREEZED;
                break;
            case StatusTypeEnum.SLEEP:
                result = StageTutorialEnum.BAD_SLEEP;
                break;
            case StatusTypeEnum.BURNED:
                result = StageTutorialEnum.BAD_BURNED;
                break;
            case StatusTypeEnum.DARKNESS:
                result = StageTutorialEnum.BAD_DARKNESS;
                break;
            case StatusTypeEnum.CHAOTIC:
                result = StageTutorialEnum.BAD_CHAOTIC;
                break;
            case StatusTypeEnum.SLIP:
                result = StageTutorialEnum.BAD_SLIP;
                break;
            case StatusTypeEnum.MERO_MERO:
                result = StageTutorialEnum.BAD_MERO_MERO;
                break;
        }

        return result;
    }

    /// <summary>
    /// Returns the first character whose code starts with the given prefix, or null when none does.
    /// </summary>
    public static Character CharacterStartWithCode(string code)
    {
        Character result = null;
        var characters = Ref.Battle().model.Characters(TeamEnum.None, true, false);
        foreach (var chr in characters)
        {
            var chrCode = chr.code;
            if (chrCode.StartsWith(code))
            {
                result = chr;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Backed by an int preference defaulting to 0. Writes go through ThreadUtil.ForceRun, unlike
    /// reads.
    /// </summary>
    public static int SpecialSkillSubStep
    {
        get
        {
            return SF.Get<UserPreferenceService>()
                .GetInt(TutorialService.SPECIAL_SKILL_SUB_STEP, 0);
        }
        set
        {
            ThreadUtil.ForceRun(() =>
            {
                SF.Get<UserPreferenceService>().SetInt(TutorialService.SPECIAL_SKILL_SUB_STEP, value);
            });
        }
    }

    public static void AsyncFinishStep(TutorialFinishStep step)
    {
        ThreadUtil.ForceRun(() => { SetFinishStep(step); });
    }

    /// <summary>
    /// Returns the first boss on team B, or null when it has none.
    /// </summary>
    public static CharacterControl GetBoss()
    {
        CharacterControl result = null;
        foreach (var charControl in Ref.Battle().teams[(int)TeamEnum.TeamB].characters)
        {
            if (charControl.character != null && charControl.character.IsBoss)
            {
                result = charControl;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Single battles persist every recorded stage step. Multi battles persist only ALARM, and
    /// other battle types persist nothing.
    /// </summary>
    public static void EndGame(bool win)
    {
        PowerManager.Instance.DisableCheck();

        var model = Ref.Battle().model;

        if (model.BattleInfo == BattleType.SINGLE)
        {
            FinishList(model);
        }
        else if (model.BattleInfo == BattleType.MULTI)
        {
            var steps = model.TutorialSteps;
            if (steps != null && steps.Contains(StageTutorialEnum.ALARM))
            {
                SetFinishStage(StageTutorialEnum.ALARM, true);
            }
        }
    }

    public static void ShowDialogSwitchRoulette(int type, Action callback)
    {
        var dialog = ObjectLoader.Create("Battle/Prefabs/DialogSwitchRoulette", BaseRealScene.Instance.DialogRoot);
        var controller = dialog.GetComponent<DialogSwitchRoulette>();
        controller.Init(type, callback);
    }

    /// <summary>
    /// Collects the skills on the monster family's roulette points plus its first special skill.
    /// Ids with no MasterSkill row are skipped, and duplicates are kept.
    /// </summary>
    private static List<MasterSkill> MasterSkillFromMonster(string monsterId)
    {
        var skills = new List<MasterSkill>();
        var monster = CRUDFactory.GetCRUDByModel<MasterMonster>().FindById(monsterId);
        var roulettePoints = monster.MasterMonsterFamily.RoulettePointList;
        var crudSkill = CRUDFactory.GetCRUDByModel<MasterSkill>();

        foreach (var roulettePoint in roulettePoints)
        {
            var skill = crudSkill.FindById(roulettePoint.SkillId);
            if (skill != null)
            {
                skills.Add(skill);
            }
        }

        if (monster.GetSpecialSkill(0) != null)
        {
            skills.Add(monster.GetSpecialSkill(0));
        }

        return skills;
    }

    private static List<MasterSkill> MasterSkillFromEnemy(string enemyId)
    {
        var skills = new List<MasterSkill>();
        var crudSkill = CRUDFactory.GetCRUDByModel<MasterSkill>();
        var roulettePoints = CRUDFactory.GetCRUDByModel<MasterEnemy>().FindById(enemyId).RoulettePointList;

        foreach (var roulettePoint in roulettePoints)
        {
            var skill = crudSkill.FindById(roulettePoint.SkillId);
            if (skill != null)
            {
                skills.Add(skill);
            }
        }


        return skills;
    }

    /// <summary>
    /// Skills of every tutorial monster and every enemy of stage 99999; may hold duplicates, which
    /// callers remove by id.
    /// </summary>
    private static List<MasterSkill> MasterSkillFromMonsterAndEnemy()
    {
        var skills = new List<MasterSkill>();
        var monsterList = GetListMonster();
        foreach (var m in monsterList)
        {
            skills.AddRange(MasterSkillFromMonster(m.Id));
        }

        var enemyList = GetAllEnemy();
        foreach (var e in enemyList)
        {
            skills.AddRange(MasterSkillFromEnemy(e.Id));
        }

        return skills;
    }

    /// <summary>
    /// Four fixed monsters plus all gacha monsters. FindById results are added without a null
    /// check.
    /// </summary>
    private static List<MasterMonster> GetListMonster()
    {
        List<MasterMonster> query = new List<MasterMonster>();

        CRUD<MasterMonster> cMonster = CRUDFactory.GetCRUDByModel<MasterMonster>();
        query.Add(cMonster.FindById("61"));
        query.Add(cMonster.FindById("65"));
        query.Add(cMonster.FindById("69"));
        query.Add(cMonster.FindById("308"));
        query.AddRange(MonsterFromGacha());

        return query;
    }

    /// <summary>
    /// Keep list for MasterMonster: the tutorial monsters, drop monsters, monsters shown on
    /// after-battle tips, and the monster behind each enemy.
    /// </summary>
    private static List<MasterMonster> GetListMasterMonster()
    {
        List<MasterMonster> query = new List<MasterMonster>();
        query.AddRange(GetListMonster());
        query.AddRange(GetListDropMonster());


        var tipList = GetListTipAfterBattle();
        foreach (var tip in tipList)
        {
            if (tip.MasterMonster != null)
            {
                query.Add(tip.MasterMonster);
            }
        }

        var enemyList = GetAllEnemy();
        foreach (var e in enemyList)
        {
            if (e.MasterMonster != null)
            {
                query.Add(e.MasterMonster);
            }
        }

        return query;
    }

    /// <summary>
    /// Each reward's monster id is looked up, and rewards with no matching monster row are left
    /// out. The jewel, material and ticket helpers below follow the same pattern.
    /// </summary>
    private static List<MasterMonster> GetListDropMonster()
    {
        var dropList = GetListDropReward();
        var result = new List<MasterMonster>();

        foreach (var drop in dropList)
        {
            var m = CRUDFactory.GetCRUDByModel<MasterMonster>().FindById(drop.MonsterId);
            if (m != null)
            {
                result.Add(m);
            }
        }

        return result;
    }

    private static List<MasterSkillJewel> GetListDropJewel()
    {
        var dropList = GetListDropReward();
        var result = new List<MasterSkillJewel>();

        foreach (var drop in dropList)
        {
            var m = CRUDFactory.GetCRUDByModel<MasterSkillJewel>().FindById(drop.JewelId);
            if (m != null)
            {
                result.Add(m);
            }
        }

        return result;
    }

    private static List<MasterMaterial> GetListDropMaterial()
    {
        var dropList = GetListDropReward();
        var result = new List<MasterMaterial>();

        foreach (var drop in dropList)
        {
            var m = CRUDFactory.GetCRUDByModel<MasterMaterial>().FindById(drop.MaterialId);
            if (m != null)
            {
                result.Add(m);
            }
        }

        return result;
    }

    private static List<MasterQuestTicket> GetListDropTicket()
    {
        var dropList = GetListDropReward();
        var result = new List<MasterQuestTicket>();

        foreach (var drop in dropList)
        {
            var m = CRUDFactory.GetCRUDByModel<MasterQuestTicket>().FindById(drop.TicketId);
            if (m != null)
            {
                result.Add(m);
            }
        }

        return result;
    }

    /// <summary>
    /// Every first, second and third reward of each enemy team in stage 99999.
    /// </summary>
    private static List<Reward> GetListDropReward()
    {
        var result = new List<Reward>();
        var teamEnemies = CRUDFactory.GetCRUDByModel<MasterStage>().FindById("99999").MasterTeamEnemyList;
        foreach (var teamEnemy in teamEnemies)
        {
            result.AddRange(teamEnemy.RewardFirstList);
            result.AddRange(teamEnemy.RewardSecondList);
            result.AddRange(teamEnemy.RewardThirdList);
        }

        return result;
    }

    /// <summary>
    /// Every non-null first, second and third enemy of each enemy team in stage 99999.
    /// </summary>
    private static List<MasterEnemy> GetAllEnemy()
    {
        var result = new List<MasterEnemy>();
        var teamEnemies = CRUDFactory.GetCRUDByModel<MasterStage>().FindById("99999").MasterTeamEnemyList;
        foreach (var teamEnemy in teamEnemies)
        {
            if (teamEnemy.EnemyFirst != null)
            {
                result.Add(teamEnemy.EnemyFirst);
            }

            if (teamEnemy.EnemySecond != null)
            {
                result.Add(teamEnemy.EnemySecond);
            }

            if (teamEnemy.EnemyThird != null)
            {
                result.Add(teamEnemy.EnemyThird);
            }
        }

        return result;
    }

    /// <summary>
    /// Removes, through the CRUD layer, every MasterSkill whose id is not used by the tutorial
    /// monsters or enemies.
    /// </summary>
    public static void DeleteAllOtherMasterSkill()
    {
        var keptSkills = MasterSkillFromMonsterAndEnemy();
        var except = new Dictionary<string, MasterSkill>();
        foreach (var skill in keptSkills)
        {
            if (!except.ContainsKey(skill.Id))
            {
                except.Add(skill.Id, skill);
            }
        }

        var crud = CRUDFactory.GetCRUDByModel<MasterSkill>();
        var masterSkillList = crud.GetListAll();
        foreach (var skill in masterSkillList)
        {
            if (!except.ContainsKey(skill.Id))
            {
                crud.Delete(skill.Id);
            }
        }
    }

    /// <summary>
    /// For each box of gacha 99999, adds each monster plus its evolution and fusion targets. It
    /// also adds both monsters of any recommended background priority entry. Entries can be null;
    /// DeleteAllExceptList skips them.
    /// </summary>
    private static List<MasterMonster> MonsterFromGacha()
    {
        var monsterList = new List<MasterMonster>();
        var gacha = CRUDFactory.GetCRUDByModel<MasterGacha>().FindById("99999");
        foreach (var gachaBox in gacha.GachaBoxList)
        {
            var masterBox = CRUDFactory.GetCRUDByModel<MasterGachaBox>().FindById(gachaBox.Id);
            if (masterBox != null)
            {
                var gachaMonsters = masterBox.MonsterList;
                if (gachaMonsters != null)
                {
                    foreach (var gachaMonster in gachaMonsters)
                    {
                        var crudMonster = CRUDFactory.GetCRUDByModel<MasterMonster>();
                        var mMonster = crudMonster.FindById(gachaMonster.Id);
                        monsterList.Add(mMonster);
                        monsterList.Add(crudMonster.FindById(mMonster.EvolutionObj.MonsterId));
                        monsterList.Add(crudMonster.FindById(mMonster.FusionObj.MonsterId));
                    }
                }
            }
        }

        if (gacha.MasterGachaBackground != null)
        {
            foreach (var priorityGachaBackground in gacha.MasterGachaBackground.PriorityList)
            {
                if (priorityGachaBackground.LoopType == GameDefine.GACHA_RECOMMEND)
                {
                    monsterList.Add(priorityGachaBackground.OriginalMonster);
                    monsterList.Add(priorityGachaBackground.MasterMonster);
                }
            }
        }

        return monsterList;
    }

    /// <summary>
    /// Effects of all kept skills plus those of summon monster 13, which GetResourcePart2 also
    /// preloads.
    /// </summary>
    public static List<MasterSkillEffect> GetListSkillEffect()
    {
        var result = new List<MasterSkillEffect>();
        var skills = MasterSkillFromMonsterAndEnemy();
        foreach (var skill in skills)
        {
            result.AddRange(skill.ListMasterSkillEffect);
        }

        var summon = CRUDFactory.GetCRUDByModel<MasterSummonMonster>().FindById("13");
        result.AddRange(summon.ListMasterSkillEffect);
        return result;
    }

    /// <summary>
    /// Works on stored rows through StorageManager rather than the CRUD layer. Any stored effect id
    /// not in the keep set is deleted.
    /// </summary>
    public static void DeleteAllOtherSkillEffect()
    {
        var masterList = GetListSkillEffect();
        var exceptDict = new Dictionary<string, MasterSkillEffect>();
        foreach (var e in masterList)
        {
            if (!exceptDict.ContainsKey(e.Id))
            {
                exceptDict.Add(e.Id, e);
            }
        }

        var diskDict = StorageManager.GetAllResourcesString(typeof(MasterSkillEffect).Name, false);
        foreach (var row in diskDict)
        {
            String id = row.Key;
            if (!exceptDict.ContainsKey(id))
            {
                StorageManager.DeleteResource(typeof(MasterSkillEffect).Name, id, false);
            }
        }
    }

    /// <summary>
    /// Deletes every row of T except the one with the given id, through the CRUD layer.
    /// </summary>
    public static void DeleteAllExcept<T>(string exceptId) where T : class, JsonSerializer, new()
    {
        CRUD<T> cMod = CRUDFactory.GetCRUDByModel<T>();
        List<T> lstDrop = cMod.GetListAll();
        foreach (T a in lstDrop)
        {
            String id = a.GetId();
            if (id != exceptId)
            {
                cMod.Delete(id);
            }
        }
    }

    /// <summary>
    /// Builds a keep set from the items' ids, skipping nulls and duplicates. It then deletes every
    /// stored row of T whose key is not in the set, with the type name as the table key. An empty
    /// list therefore deletes every row of T.
    /// </summary>
    public static void DeleteAllExceptList<T>(List<T> exceptList) where T : JsonSerializer
    {
        var except = new Dictionary<string, T>();
        foreach (var e in exceptList)
        {
            if (e != null && !except.ContainsKey(e.GetId()))
            {
                except.Add(e.GetId(), e);
            }
        }

        var diskDict = StorageManager.GetAllResourcesString(typeof(T).Name, false);
        foreach (var row in diskDict)
        {
            String id = row.Key;
            if (!except.ContainsKey(id))
            {
                StorageManager.DeleteResource(typeof(T).Name, id, false);
            }
        }
    }

    public static void DeleteAllOtherMasterEnemy()
    {
        var exceptList = GetAllEnemy();
        DeleteAllExceptList(exceptList);
    }

    public static void DeleteAllOtherTeamEnemy()
    {
        var exceptList = CRUDFactory.GetCRUDByModel<MasterStage>().FindById("99999").MasterTeamEnemyList;
        DeleteAllExceptList(exceptList);
    }

    public static void DeleteAllOtherMasterMonster()
    {
        var exceptList = GetListMasterMonster();
        DeleteAllExceptList(exceptList);
    }

    public static void DeleteAll<T>() where T : JsonSerializer
    {
        StorageManager.DeleteAllResource(typeof(T).Name, false);
    }

    public static void DeleteRow<T>(string id) where T : JsonSerializer
    {
        StorageManager.DeleteResource(typeof(T).Name, id, false);
    }

    public static Dictionary<string, string> GetAll<T>() where T : JsonSerializer
    {
        return StorageManager.GetAllResourcesString(typeof(T).Name, false);
    }

    /// <summary>
    /// Keeps the resources of missions 1 to 5, the three tutorial parts and the animation of every
    /// monster still stored. Every other MasterResource row is deleted. CreateTutorialDb runs this
    /// before pruning MasterMonster, so the animations come from the full monster table.
    /// </summary>
    public static void DeleteAllOtherResource()
    {
        List<MasterResource> tutorialResources = null;
        var it1To5 = new ResourceMission1To5();
        var masterResList = it1To5.GetAllResource();
        masterResList.AddRange(GetResourcePart1());
        masterResList.AddRange(GetResourcePart2());
        masterResList.AddRange(GetResourcePart3());
        var monsterList = CRUDFactory.GetCRUDByModel<MasterMonster>().GetListAll();
        var res = new ResourceMission1To5();
        foreach (var m in monsterList)
        {
            masterResList.Add(m.AnimationId);
        }

        tutorialResources = SyncViewModel.GetListResourceFromIds(masterResList);
        if (tutorialResources == null)
        {
            Debug.LogError("tutorialResources null");
        }

        var exceptDict = tutorialResources.ToDictionary(s => s.Id, s => s);
        var diskDict = GetAll<MasterResource>();


        foreach (var row in diskDict)
        {
            if (!exceptDict.ContainsKey(row.Key))
            {
                DeleteRow<MasterResource>(row.Key);
            }
        }
    }

    private static List<MasterMonsterFamily> GetListMonsterFamily()
    {
        var monsterList = GetListMonster();
        var result = new List<MasterMonsterFamily>();
        foreach (var m in monsterList)
        {
            if (m.MasterMonsterFamily != null)
            {
                result.Add(m.MasterMonsterFamily);
            }
        }

        return result;
    }

    /// <summary>
    /// First passive skill of each tutorial monster plus every passive of the stage 99999 enemies.
    /// </summary>
    private static List<MasterPassiveSkill> GetListPassiveSkill()
    {
        var result = new List<MasterPassiveSkill>();
        var monsterList = GetListMonster();
        foreach (var m in monsterList)
        {
            if (m.GetPassiveSkill(0) != null)
            {
                result.Add(m.GetPassiveSkill(0));
            }
        }

        var enemyList = GetAllEnemy();
        foreach (var e in enemyList)
        {
            result.AddRange(e.ListMasterPassive);
        }

        return result;
    }

    private static List<MasterGachaBox> GetListGachaBox()
    {
        var result = new List<MasterGachaBox>();
        var gacha = CRUDFactory.GetCRUDByModel<MasterGacha>().FindById("99999");
        foreach (var gachaBox in gacha.GachaBoxList)
        {
            var masterBox = CRUDFactory.GetCRUDByModel<MasterGachaBox>().FindById(gachaBox.Id);
            if (masterBox != null)
            {
                result.Add(masterBox);
            }
        }

        return result;
    }

    private static List<MasterGachaBackground> GetListGachaBackground()
    {
        var result = new List<MasterGachaBackground>();
        var gacha = CRUDFactory.GetCRUDByModel<MasterGacha>().FindById("99999");
        if (gacha.MasterGachaBackground != null)
        {
            result.Add(gacha.MasterGachaBackground);
        }

        return result;
    }

    private static List<MasterPassiveEffect> GetListPassiveEffect()
    {
        var result = new List<MasterPassiveEffect>();
        var passiveSkills = GetListPassiveSkill();
        foreach (var passiveSkill in passiveSkills)
        {
            result.AddRange(passiveSkill.ListMasterPassiveEffect);
        }

        return result;
    }

    private static List<MasterSkillCondition> GetListSkillCondition()
    {
        var result = new List<MasterSkillCondition>();
        var skillEffects = GetListSkillEffect();
        foreach (var skillEffect in skillEffects)
        {
            result.AddRange(skillEffect.ListSkillCondition);
        }

        var passiveEffects = GetListPassiveEffect();
        foreach (var passiveEffect in passiveEffects)
        {
            result.AddRange(passiveEffect.ListSkillCondition);
        }

        return result;
    }

    /// <summary>
    /// Stage 99999's normal, boss and boss-down music, plus co-op and gacha music; unmatched ids
    /// yield nulls, which DeleteAllExceptList ignores.
    /// </summary>
    private static List<MasterBackgroundSound> GetListBackgroundSound()
    {
        var result = new List<MasterBackgroundSound>();
        var cBackgroundSound = CRUDFactory.GetCRUDByModel<MasterBackgroundSound>();
        var stage = CRUDFactory.GetCRUDByModel<MasterStage>().FindById("99999");
        var setting = CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne();
        result.Add(cBackgroundSound.FindById(stage.BackgroundSoundId));
        result.Add(cBackgroundSound.FindById(stage.BossBgSoundId));
        result.Add(cBackgroundSound.FindById(stage.BossDownBgSoundId));
        result.Add(cBackgroundSound.FindById(setting.BgSoundCoopId));
        result.Add(cBackgroundSound.FindById(setting.BgSoundGachaId));
        return result;
    }

    private static List<MasterStateEffect> GetListStateEffect()
    {
        var result = new List<MasterStateEffect>();
        var skillEffects = GetListSkillEffect();
        foreach (var skillEffect in skillEffects)
        {
            result.Add(skillEffect.MasterAddStateEffect);
        }

        var passiveEffects = GetListPassiveEffect();
        foreach (var passiveEffect in passiveEffects)
        {
            result.Add(passiveEffect.MasterStateEffect);
        }

        return result;
    }

    private static List<MasterMonsterClass> GetListMonsterClass()
    {
        var result = new List<MasterMonsterClass>();
        var monsters = GetListMasterMonster();
        foreach (var monster in monsters)
        {
            result.Add(monster.MonsterClass);
        }

        return result;
    }

    private static List<MasterTip> GetListTipAfterBattle()
    {
        return SF.Get<TipsService>().GetListTip(TipTypeEnum.AFTER_TUTORIAL_IMAGE, false);
    }

    /// <summary>
    /// Runs only when no master_backup file exists in the persistent data path; otherwise it just
    /// logs. The pruning runs inside one StorageHelper transaction: whole tables are cleared, and
    /// the rest are cut down to what the tutorial references.
    /// </summary>
    public static void CreateTutorialDb()
    {
        var source = PathHelper.PersistentDataPath + "/" + StorageManager.getDBName();
        var targetBackup = "master_backup";
        var destination = PathHelper.PersistentDataPath + "/" + targetBackup;
        if (!File.Exists(destination))
        {
            StorageHelper.Begin(false);
            var commonRes = SF.Get<MasterAppSettingService>().GetConfig<CommonResource>();
            var oldFont = commonRes.DefaultFontId;
            var defaultFontId = "13017";
            // Set before DeleteAllOtherResource runs, because its keep list asks for the default
            // font through GetResourcePart1.
            commonRes.DefaultFontId = defaultFontId;

            DeleteAllOtherResource();
            DeleteAll<MasterLoginBonus>();
            DeleteAll<MasterUserFilter>();
            DeleteAll<MasterOneTimeShopGroup>();
            DeleteAll<MasterRebirth>();
            DeleteAllExceptList(GetListDropTicket());
            DeleteAll<MasterPassBonus>();
            DeleteAll<MasterMissionGroup>();
            DeleteAll<MasterMedalExchange>();
            DeleteAllExceptList(GetListDropMaterial());
            DeleteAll<MasterMaterialPattern>();
            DeleteAll<MasterItemExchange>();
            DeleteAll<MasterAreaCampaign>();
            DeleteAll<MasterGameReward>();
            DeleteAll<MasterStamp>();
            DeleteAllExceptList(GetListDropJewel());
            DeleteAll<MasterShougou>();
            DeleteAll<MasterSerialCode>();
            DeleteAll<MasterOneTimeShop>();
            DeleteAll<MasterMonsterItem>();
            DeleteAll<MasterLoginBonusStamp>();
            DeleteAll<MasterGuerrillaQuest>();
            DeleteAll<MasterDiamondPackage>();
            DeleteAll<MasterBanner>();
            DeleteAll<MasterBannerItem>();
            DeleteAll<MasterMission>();
            DeleteAll<MasterMonsterPattern>();
            DeleteAll<MasterNews>();
            DeleteAll<MasterPage>();
            DeleteAll<MasterSpecialReward>();
            DeleteAllExceptList(GetListTipAfterBattle());

            // Keep lists are computed from stage 99999, gacha 99999, summon 13 and fixed monster
            // ids. Those ids are themselves in the keep sets, so steps later in the sequence can
            // still build their lists after earlier tables have been trimmed.
            DeleteAllOtherSkillEffect();
            DeleteAllOtherMasterSkill();
            DeleteAllOtherTeamEnemy();
            DeleteAllOtherMasterEnemy();
            DeleteAllOtherMasterMonster();
            DeleteAllExcept<MasterStage>("99999");
            DeleteAllExcept<MasterArea>("99999");
            DeleteAllExceptList(GetListMonsterFamily());
            DeleteAllExceptList(GetListPassiveEffect());
            DeleteAllExceptList(GetListPassiveSkill());
            DeleteAllExceptList(GetListGachaBox());
            DeleteAllExcept<MasterGacha>("99999");
            DeleteAllExceptList(GetListGachaBackground());

            DeleteAllExcept<MasterSummonMonster>("13");
            DeleteAllExceptList(GetListSkillCondition());

            DeleteAllExceptList(GetListBackgroundSound());
            DeleteAllExceptList(GetListStateEffect());
            DeleteAllExceptList(GetListMonsterClass());

            StorageHelper.Commit(false);
            Debug.Log("Success");
        }
        else
        {
            Debug.Log("Backup Existed: " + targetBackup);
        }
    }

    /// <summary>
    /// Clears every stage tutorial flag. It then resets the last stage of user area 2 to NEW with
    /// its first-clear, single and no-continue rewards unclaimed, so that stage can be replayed.
    /// That area's stage list must not be empty, or the index -1 throws.
    /// </summary>
    public static void ResetStageTutorial()
    {
        foreach (StageTutorialEnum eType in System.Enum.GetValues(typeof(StageTutorialEnum)))
        {
            SetFinishStage(eType, false);
        }

        CRUD<UserArea> CUserArea = CRUDFactory.GetCRUDByModel<UserArea>();
        CRUD<UserStage> CUserStage = CRUDFactory.GetCRUDByModel<UserStage>();

        var area1001 = CUserArea.FindById("2");
        if (area1001 != null)
        {
            var stage1003 = area1001.UserStageList[area1001.UserStageList.Count - 1];
            stage1003.StatusType = QuestStatusTypeEnum.NEW;
            stage1003.IsReceivedFirstClear = false;
            stage1003.IsReceivedSingle = false;
            stage1003.IsReceivedNoContinue = false;
            CUserStage.Update(stage1003);
        }
    }

    /// <summary>
    /// True on area 2 stage 1 while the target-enemy step is unfinished.
    /// </summary>
    public static bool IsTutorialStage_2_1(UserArea userArea, UserStage userStage)
    {
        if (IsStage(userArea, userStage, 2, 1) && !IsFinish(StageTutorialEnum.TARGET_ENEMY))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True on area 2 stage 2 while the clock-item step is unfinished.
    /// </summary>
    public static bool IsTutorialStage_2_2(UserArea userArea, UserStage userStage)
    {
        if (IsStage(userArea, userStage, 2, 2) && !IsFinish(StageTutorialEnum.ITEM_CLOCK))
        {
            return true;
        }

        return false;
    }


    /// <summary>
    /// For single or checkpoint battles, returns true on stages 1-3, 2-1, 2-2 and 2-3 while the
    /// matching stage tutorial is still pending. The first three check only persisted flags; 2-3
    /// uses IsFinish, which also sees steps recorded in the current battle.
    /// </summary>
    public static bool OnlyFirstCheckPoint(Battle.Battle model)
    {
        if (model.BattleInfo == BattleType.SINGLE || model.BattleInfo == BattleType.CHECK_POINT)
        {
            if (IsStage(model, 1, 3))
            {
                if (CanTutorialSpecialSkill_1_3())
                    return true;
            }

            if (IsStage(model, 2, 1))
            {
                if (CanTutorialStage_2_1())
                    return true;
            }

            if (IsStage(model, 2, 2))
            {
                if (CanTutorialStage_2_2())
                    return true;
            }

            if (IsStage(model, 2, 3))
            {
                if (!IsFinish(StageTutorialEnum.FEVER))
                {
                    return true;
                }
            }
        }

        return false;
    }
    
    /// <summary>
    /// Pending only while stage 1-3 is uncleared and its flag is not yet stored.
    /// </summary>
    public static bool CanTutorialSpecialSkill_1_3()
    {
        if (!BattleService.IsClearStage(1, 3) && !GetStageValue(StageTutorialEnum.STAGE_1_3))
        {
            return true;
        }

        return false;
    }

    public static bool CanTutorialStage_2_1()
    {
        if (!GetStageValue(StageTutorialEnum.TARGET_ENEMY))
        {
            return true;
        }

        return false;
    }

    public static bool CanTutorialStage_2_2()
    {
        if (!GetStageValue(StageTutorialEnum.ITEM_CLOCK))
        {
            return true;
        }

        return false;
    }
}
