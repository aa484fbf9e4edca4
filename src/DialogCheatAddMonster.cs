/*
 * Offers a text-input debug dialog that applies one of many direct edits to the player's stored
 * data or to server test endpoints. PassParams receives the action kind, plus the arena field for
 * arena edits, and sets the prompt label. OnYesBtnClick then splits the typed text on spaces,
 * commas and periods and branches on the stored kind. Most branches load a record through
 * CRUDFactory or an SF service, overwrite fields and write it back, some inside a StorageHelper
 * Begin/Commit pair and some followed by UserDataSyncService.SyncForLogic. The arena, good-job and
 * guild check-in branches instead send an API request and report the outcome in a message dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using AppData;

public class DialogCheatAddMonster : DialogContext
{
    /// <summary>
    /// Picks the branch OnYesBtnClick runs. It arrives as the first PassParams argument.
    /// </summary>
    public enum TypeCheat
    {
        ADD_MONSTER,
        ADD_SKILL,
        ADD_USER_MULTI,
        ADD_RECORD_HISTORY,
        ADD_DIAMOND_BY_INPUT,
        SET_HELPER_POINT,
        SET_APP_VERSION,
        CLEAR_AREA,
        RESET_AREA,
        CHEAT_ARENA_INFO,
        CHEAT_VERSION_INFO,
        CHEAT_GOLD,
        CHEAT_RANK,
        CHEAT_LAST_LOGIN,
        CHEAT_GOOD_JOB,
        CHEAT_GUILD_CHECKIN,
        CHEAT_STAMINA,
        CHEAT_RESHOW_BADGE_COLLECTION,
        CHEAT_REMOVE_MONSTER_COLLECTED,
        CHEAT_REMOVE_MONSTER_LIMIT_COLLECTED,
        SHOW_MONSTER_IN_FAMILY,
        CHEAT_TOTAL_LOGIN,
        CHEAT_RESET_SERIES,
        CHEAT_RESET_COLLECTION_ALL,
        CHEAT_REGISTER_DATE,
        CHEAT_TICKET,
        CHEAT_WIN_TRAINING,
        CHEAT_HEROES_CHALLENGE_MEDAL,
        CHEAT_RESET_MEDICINE,
        CHEAT_HEROES_CHALLENGE_END_SEASON,
        CHEAT_HEROES_CHALLENGE_RESET_DATA,
        CHEAT_EXTEND_MONSTER_BOX,
        CHEAT_EXTEND_SKILL_BOX,
        GACHA_MONSTER_GUARANTEE_POINT,
        GACHA_SKILL_GUARANTEE_POINT,
        CREATE_SPECIAL_REWARD,
        CHEAT_INPUT_MATERIAL,
    }

    /// <summary>
    /// Chooses the one arena field that CheatArenaInfo fills from each typed number. NONE leaves
    /// every numeric field at -1.
    /// </summary>
    public enum ArenaCheatType
    {
        NONE,
        WIN,
        LOSE,
        PLAY,
        HIGHEST_DMG,
        POINT
    }

    /// <summary>
    /// Prompt label, set by PassParams.
    /// </summary>
    public UnityEngine.UI.Text preText;
    /// <summary>
    /// Input field read on confirm. Most branches use its split tokens, but SET_APP_VERSION,
    /// CHEAT_VERSION_INFO and CHEAT_STAMINA read the whole string.
    /// </summary>
    public UnityEngine.UI.Text text;

    /// <summary>
    /// Both fields stay at their zero members, ADD_MONSTER and NONE, until PassParams receives
    /// arguments, so PassParams must run before the confirm button is pressed.
    /// </summary>
    TypeCheat type = 0;
    ArenaCheatType arenaType = 0;
    /// <summary>
    /// args[0] must be a boxed TypeCheat, or a value of its underlying int type, and args[1]
    /// likewise for ArenaCheatType. Any other boxed type throws on the cast.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // With null or empty args, the label keeps its previous text and type keeps its previous
        // value.
        if (args != null && args.Length > 0)
        {
            type = (TypeCheat)args[0];
            if (args.Length > 1)
            {
                arenaType = (ArenaCheatType)args[1];
            }

            // Only the app-version branch gets the long prompt. Every other kind gets the generic
            // one.
            if (type == TypeCheat.CHEAT_VERSION_INFO)
            {
                preText.text = "USE THIS IN MY PAGE WHEN TUTORIAL ONLY\n\nEnter version carefully pls :\n It's should be: \n1.0.0\n1.1.0\n1.2.0\n1.3.0\n1.3.2\n1.3.3\n1.4.0\n2.0.0\n";
            }
            else
            {
                preText.text = "Enter Text ....";
            }
        }
    }
    /// <summary>
    /// Runs DialogCallBack(0) first, then the branch for the stored type. A parse exception in a
    /// branch therefore happens after the callback has already fired.
    /// </summary>
    public void OnYesBtnClick()
    {
        DialogCallBack(0);
        // Split keeps empty entries and always returns at least one element. "A, B" gives "A", "",
        // "B", and empty input gives one empty string. Splitting on '.' also breaks version
        // strings and decimals apart, which is why some branches read text.text directly.
        string[] stringList = text.text.Split(new char[] { ' ', ',', '.' });


        // Each token is looked up as a master monster id, and unknown ids and empty tokens are
        // skipped. A user monster is created per token, so "M1 M2 M1" makes three. All of them are
        // saved in one call after the loop.
        if (type == TypeCheat.ADD_MONSTER)
        {
            CRUD<MasterMonster> cRUDMasterMonster = CRUDFactory.GetCRUDByModel<MasterMonster>();
            List<UserMonster> userMonsterList = new List<UserMonster>();
            foreach (string strInfo in stringList)
            {
                MasterMonster monsterMaster = cRUDMasterMonster.FindById(strInfo);
                if (monsterMaster != null)
                {
                    userMonsterList.Add(MonsterService.CreateNewUserMonster(monsterMaster));
                }
            }
            MonsterService.SaveNewUserMonsterFromList(userMonsterList);
        }
        else if (type == TypeCheat.ADD_SKILL)
        {
            // Works the same way as the monster branch, but for skill jewels: one new user jewel
            // per known id token, saved together after the loop.
            CRUD<MasterSkillJewel> cRUDMasterSkill = CRUDFactory.GetCRUDByModel<MasterSkillJewel>();
            List<UserSkillJewel> userSkillList = new List<UserSkillJewel>();
            foreach (string strInfo in stringList)
            {
                MasterSkillJewel skillMaster = cRUDMasterSkill.FindById(strInfo);
                if (skillMaster != null)
                {
                    userSkillList.Add(UserSkillJewelService.CreateNewUserSkillJewel(skillMaster));
                }
            }
            UserSkillJewelService.SaveNewUserSkillJewelFromList(userSkillList);

        }
        else if (type == TypeCheat.ADD_USER_MULTI)
        {
            // Only the first token is used. It is the target total of stored UserMulti rows, not
            // an increment, and non-numeric text throws in int.Parse.
            if (!string.IsNullOrEmpty(stringList[0]))
            {
                AddUserMulti(int.Parse(stringList[0]));
            }
        }
        else if (type == TypeCheat.ADD_RECORD_HISTORY)
        {
            // Passes the raw first token, which is an empty string when the input starts with a
            // separator.
            AddRecordTicketHistory(stringList[0]);
        }
        else if (type == TypeCheat.ADD_DIAMOND_BY_INPUT)
        {
            CRUD<AppData.UserInfo> userInfoCrud = CRUDFactory.GetCRUDByModel<AppData.UserInfo>();
            AppData.UserInfo userInfo = SF.Get<UserInfoService>().FindOne();
            // Adds the signed input to the current free diamonds, so a negative number subtracts.
            // The cast to long makes the sum long arithmetic before it is stored.
            userInfo.SetDiamondFree((long)userInfo.DiamondFree + (int.Parse(stringList[0])));
            userInfoCrud.Update(userInfo);
        }
        else if (type == TypeCheat.CHEAT_TOTAL_LOGIN)
        {
            if (!string.IsNullOrEmpty(stringList[0]))
            {
                CRUD<AppData.UserInfo> userInfoCrud = CRUDFactory.GetCRUDByModel<AppData.UserInfo>();
                AppData.UserInfo userInfo = SF.Get<UserInfoService>().FindOne();
                // The login total is overwritten, not added to. After the save, the two
                // SHOW_APEAL_POPUP preference ints are reset to 0.
                userInfo.TotalLogin = int.Parse(stringList[0]);
                userInfoCrud.Update(userInfo);

                SF.Get<UserPreferenceService>().SetInt(GameDefine.SHOW_APEAL_POPUP_SPECIALSHOP, 0);
                SF.Get<UserPreferenceService>().SetInt(GameDefine.SHOW_APEAL_POPUP_LOGIN, 0);
            }
        }
        else if (type == TypeCheat.SET_HELPER_POINT)
        {
            CRUD<AppData.UserInfo> userInfoCrud = CRUDFactory.GetCRUDByModel<AppData.UserInfo>();
            AppData.UserInfo userInfo = SF.Get<UserInfoService>().FindOne();
            // Overwrites the helper point with the parsed number; it does not add to it.
            userInfo.HelperPoint = int.Parse(stringList[0]);
            userInfoCrud.Update(userInfo);
        }
        else if (type == TypeCheat.SET_APP_VERSION)
        {
            // Reads the whole input, because the '.' split above would break a version like
            // "1.3.2" into three tokens.
            string version = text.text;
            // Passing only requires every dot-separated part to parse as an integer. See
            // CheckValidAppverion.
            bool isValidVersion = CheckValidAppverion(version);
            if (isValidVersion)
            {
                AppData.UserInfo userInfo = CRUDFactory.GetCRUDByModel<UserInfo>().FindOne();
                userInfo.AppVersion = version;
                CRUDFactory.GetCRUDByModel<AppData.UserInfo>().Update(userInfo);

                // When the lock feature is not applied, every stored stage with IsLocked set is
                // unlocked and saved one by one.
                if (!VersionControl.IsApplyLockFeature)
                {
                    var lsStageLocked = CRUDFactory.GetCRUDByModel<UserStage>().GetListAll().Where(s => s.IsLocked);
                    foreach (var userStage in lsStageLocked)
                    {
                        userStage.IsLocked = false;
                        CRUDFactory.GetCRUDByModel<UserStage>().Update(userStage);
                    }

                    var lsAreaLocked = CRUDFactory.GetCRUDByModel<UserArea>().GetListAll().Where(s => s.IsLocked);
                    foreach (var userArea in lsAreaLocked)
                    {
                        CRUDFactory.GetCRUDByModel<UserArea>().Update(userArea);
                    }
                }
            }
            else
            {
                // For an invalid version, nothing is written and a forced message is shown
                // instead.
                SceneManager.Instance.ShowForceMessageDialog(string.Empty, "App-version invalid");
            }
        }
        else if (type == TypeCheat.CLEAR_AREA)
        {
            // Each token is an area id, and unknown ids are skipped. The area and every stage in
            // its UserStageList are marked COMPLETED and saved. The timestamp is read separately
            // for each record, so the stored times can differ slightly.
            CRUD<AppData.UserArea> crud = CRUDFactory.GetCRUDByModel<UserArea>();
            CRUD<AppData.UserStage> crudStage = CRUDFactory.GetCRUDByModel<UserStage>();
            foreach (string strInfo in stringList)
            {
                AppData.UserArea area = crud.FindById(strInfo);

                if (area != null)
                {
                    area.StatusType = QuestStatusTypeEnum.COMPLETED;
                    area.CompletedDate = TimeHelper.CurrentTimeStamp();
                    crud.Update(area);

                    foreach (UserStage stage in area.UserStageList)
                    {
                        stage.StatusType = QuestStatusTypeEnum.COMPLETED;
                        stage.CompletedDate = TimeHelper.CurrentTimeStamp();
                        crudStage.Update(stage);
                    }
                }
            }
        }
        else if (type == TypeCheat.RESET_AREA)
        {
            // Sets the area and its stages back to NEW. On each stage it also clears the
            // first-clear, single and no-continue received flags. CompletedDate is left untouched.
            CRUD<AppData.UserArea> crud = CRUDFactory.GetCRUDByModel<UserArea>();
            CRUD<AppData.UserStage> crudStage = CRUDFactory.GetCRUDByModel<UserStage>();
            foreach (string strInfo in stringList)
            {
                AppData.UserArea area = crud.FindById(strInfo);

                if (area != null)
                {
                    area.StatusType = QuestStatusTypeEnum.NEW;
                    crud.Update(area);

                    foreach (UserStage stage in area.UserStageList)
                    {
                        stage.StatusType = QuestStatusTypeEnum.NEW;
                        stage.IsReceivedFirstClear = false;
                        stage.IsReceivedSingle = false;
                        stage.IsReceivedNoContinue = false;
                        crudStage.Update(stage);
                    }
                }
            }
        }
        else if (type == TypeCheat.CHEAT_ARENA_INFO)
        {
            // Sends one API request per token, each using the same arenaType. A non-numeric or
            // empty token throws partway through the loop, after the requests for earlier tokens
            // have already been issued.
            foreach (string strInfo in stringList)
            {
                CheatArenaInfo(arenaType, int.Parse(strInfo));
            }
        }
        else if (type == TypeCheat.CHEAT_VERSION_INFO)
        {
            // Uses the whole input. An empty string skips the service call and shows the FAIL
            // message.
            if (!string.IsNullOrEmpty(text.text))
            {
                SF.Get<UserInfoService>().CheatForOldVersion(text.text);
                SceneManager.Instance.ShowSystemMessageDialog("Cheat user version to ---" + text.text + "---", "Success");
            }
            else
            {
                SceneManager.Instance.ShowSystemMessageDialog("Cheat user version to ---" + text.text + "---", "FAIL");
            }
        }
        else if (type == TypeCheat.CHEAT_GOLD || type == TypeCheat.CHEAT_RANK || type == TypeCheat.CHEAT_LAST_LOGIN
            || type == TypeCheat.CHEAT_HEROES_CHALLENGE_MEDAL || type == TypeCheat.CHEAT_RESET_MEDICINE)
        {
            // Five kinds share this path. Only the first token is parsed, and AddCheatUserInfo
            // chooses and clamps the field by type.
            if (stringList.Length > 0)
            {
                AddCheatUserInfo(type, int.Parse(stringList[0]));
            }
        }
        else if (type == TypeCheat.CHEAT_GOOD_JOB)
        {
            if (stringList.Length > 0)
            {
                // The parsed number is sent to the server. No local data is changed here.
                AddCheatGoodJob(int.Parse(stringList[0]));
            }
        }
        else if (type == TypeCheat.CHEAT_GUILD_CHECKIN)
        {
            // Needs two tokens: the yesterday check-in value, then a flag where 0 means joined
            // today. With only one token, nothing happens.
            if (stringList.Length > 1)
            {
                AddCheatGuildCheckIn(int.Parse(stringList[0]), int.Parse(stringList[1]));
            }
        }
        else if (type == TypeCheat.CHEAT_STAMINA)
        {
            AppData.UserInfo userInfo = SF.Get<UserInfoService>().FindOne();
            // The whole input is parsed. Any parse failure sets stamina to 0 instead of throwing,
            // and the save runs either way.
            try
            {
                userInfo.Stamina = int.Parse(text.text);
            }
            catch
            {
                userInfo.Stamina = 0;
            }
            SF.Get<UserInfoService>().UpdateUserInfo(userInfo);
        }
        else if (type == TypeCheat.CHEAT_RESHOW_BADGE_COLLECTION)
        {
            // Begin/Commit groups the updates for all tokens. Each token is a collection reward
            // id. For each one found, its three already-shown lists are emptied and the record is
            // saved.
            StorageHelper.Begin();
            foreach (string strInfo in stringList)
            {
                AppData.UserCollectionReward userCol = SF.Get<CollectionRewardService>().GetUserCollectionReward(strInfo);
                if (userCol != null)
                {
                    userCol.ListBadgeNewAlreadyShow.Clear();
                    userCol.ListBadgeLimitAlreadyShow.Clear();
                    userCol.ListFamilyLimitAnimAlreadyShow.Clear();
                    SF.Get<CollectionRewardService>().Update(userCol);
                }
            }
            StorageHelper.Commit();
        }
        else if (type == TypeCheat.CHEAT_REMOVE_MONSTER_COLLECTED)
        {
            // false resets every tracking field of each listed monster collection. The next branch
            // passes true, which resets only the limit fields.
            CheatDataMonsterCollection(stringList, false);
        }
        else if (type == TypeCheat.CHEAT_REMOVE_MONSTER_LIMIT_COLLECTED)
        {
            CheatDataMonsterCollection(stringList, true);
        }
        else if (type == TypeCheat.SHOW_MONSTER_IN_FAMILY)
        {
            // Each token is a family id. One dialog is shown per family that has monsters.
            ShowMonsterInFamily(stringList);
        }
        else if (type == TypeCheat.CHEAT_RESET_SERIES)
        {
            // false resets reward and family records only. The next branch passes true, which also
            // zeroes the monster collections in those families.
            CheatResetSeries(stringList, false);
        }
        else if (type == TypeCheat.CHEAT_RESET_COLLECTION_ALL)
        {
            CheatResetSeries(stringList, true);
        }
        else if (type == TypeCheat.CHEAT_REGISTER_DATE)
        {
            // The first token is stored as RegisterDate exactly as typed, with no unit conversion.
            // long.Parse throws on empty input before any record is read.
            long millisecondRegisterDateTime = long.Parse(stringList[0]);
            UserInfo userInfo = SF.Get<UserInfoService>().FindOne();
            if (userInfo != null)
            {
                userInfo.RegisterDate = millisecondRegisterDateTime;
                SF.Get<UserInfoService>().UpdateUserInfo(userInfo);
                UserDataSyncService.SyncForLogic(DataLogicType.CHEAT_USER_INFO);
            }
        }
        else if (type == TypeCheat.CHEAT_TICKET)
        {
            // First token is the ticket id and the optional second is the quantity. See AddTicket
            // for the defaults.
            AddTicket(stringList);
        }
        else if (type == TypeCheat.CHEAT_INPUT_MATERIAL)
        {
            // Same token layout as tickets: a material id, then an optional quantity.
            CheatMaterial(stringList);
        }
        else if (type == TypeCheat.CHEAT_WIN_TRAINING)
        {
            if (stringList.Length > 0)
            {
                // The first token is taken as the win value for the training arena.
                SF.Get<TrainingArenaService>().CheatWin(PrimitiveHelper.StringToInt(stringList[0]));
            }
        }
        else if (type == TypeCheat.CHEAT_HEROES_CHALLENGE_END_SEASON)
        {
            if (stringList.Length > 0)
            {
                // The first token is the heroes-challenge season id.
                CheatEndSeasonHeroesChallenge(stringList[0]);
            }
        }
        else if (type == TypeCheat.CHEAT_HEROES_CHALLENGE_RESET_DATA)
        {
            if(stringList.Length > 0)
            {
                // Deletes the stored UserHeroesChallenge record whose id is the first token.
                CRUDFactory.GetCRUDByModel<UserHeroesChallenge>().Delete(stringList[0], null, null);
            }
        }
        else if (type == TypeCheat.CHEAT_EXTEND_MONSTER_BOX)
        {
            if (stringList.Length > 0)
            {
                UserInfo userInfo = SF.Get<UserInfoService>().FindOne();
                int valInput = int.Parse(stringList[0]);
                MasterAppSetting appSetting = CRUDFactory.GetCRUDByModel<AppData.MasterAppSetting>().FindOne();
                // Accepts only values from 1 to MaxMonsterBox inclusive, and sets the size rather
                // than adding to it. With a maximum of 300, an input of 300 is stored while 0 or
                // 301 is silently ignored.
                if (userInfo != null && appSetting != null && valInput > 0 && valInput <= appSetting.MaxMonsterBox)
                {
                    userInfo.MonterBox = valInput;
                    SF.Get<UserInfoService>().UpdateUserInfo(userInfo);
                    UserDataSyncService.SyncForLogic(DataLogicType.CHEAT_USER_INFO);
                }
            }
        }
        else if (type == TypeCheat.CHEAT_EXTEND_SKILL_BOX)
        {
            if (stringList.Length > 0)
            {
                UserInfo userInfo = SF.Get<UserInfoService>().FindOne();
                int valInput = int.Parse(stringList[0]);
                MasterAppSetting appSetting = CRUDFactory.GetCRUDByModel<AppData.MasterAppSetting>().FindOne();
                // Same rule as the monster box: 1 to MaxSkillBox inclusive, otherwise nothing is
                // written or synced.
                if (userInfo != null && appSetting != null && valInput > 0 && valInput <= appSetting.MaxSkillBox)
                {
                    userInfo.SkillBox = valInput;
                    SF.Get<UserInfoService>().UpdateUserInfo(userInfo);
                    UserDataSyncService.SyncForLogic(DataLogicType.CHEAT_USER_INFO);
                }
            }
        }
        else if (type == TypeCheat.GACHA_MONSTER_GUARANTEE_POINT)
        {
            // Parsing happens before the user lookup, so bad input throws before anything is read
            // or written. The point is overwritten, not added.
            int pointCheat = int.Parse(stringList[0]);
            UserInfo userInfo = SF.Get<UserInfoService>().FindOne();
            if (userInfo != null)
            {
                userInfo.GachaMonsterGuaranteePoint = pointCheat;
                SF.Get<UserInfoService>().UpdateUserInfo(userInfo);
                UserDataSyncService.SyncForLogic(DataLogicType.CHEAT_USER_INFO);
            }
        }
        else if (type == TypeCheat.GACHA_SKILL_GUARANTEE_POINT)
        {
            // Same as the monster guarantee point, but for the skill gacha counter.
            int pointCheat = int.Parse(stringList[0]);
            UserInfo userInfo = SF.Get<UserInfoService>().FindOne();
            if (userInfo != null)
            {
                userInfo.GachaSkillGuaranteePoint = pointCheat;
                SF.Get<UserInfoService>().UpdateUserInfo(userInfo);
                UserDataSyncService.SyncForLogic(DataLogicType.CHEAT_USER_INFO);
            }
        }
        else if (type == TypeCheat.CREATE_SPECIAL_REWARD)
        {
            // Stores the first token under the special-reward preference key. ToString on a string
            // returns the same text.
            SF.Get<UserPreferenceService>().SetString(GameDefine.STAGE_SPECIAL_REWARD_ID, stringList[0].ToString());
        }
    }

    /// <summary>
    /// Returns true when every dot-separated part passes int.TryParse. Split always yields at least
    /// one part, so the outcome rests on those parses. "1.3.2" and "7" pass, while "1.3." fails on
    /// its empty last part and "1.x" fails too. With the default number style, a signed part such
    /// as "-1.2" also passes.
    /// </summary>
    private bool CheckValidAppverion(string appVersion)
    {
        string[] arrVersion = appVersion.Split('.');
        if (arrVersion.Length <= 0)
        {
            return false;
        }
        int parsedPart;
        foreach (var strPart in arrVersion)
        {
            if (!int.TryParse(strPart, out parsedPart))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Builds a full ranking payload where only the field chosen by arenaCheat carries value. Every
    /// other number is -1 and arena_class is empty. On HTTP 200, the same dictionary is applied to
    /// the local ranking of the current season.
    /// </summary>
    private void CheatArenaInfo(ArenaCheatType arenaCheat, int value)
    {
        int play = -1;
        int won = -1;
        int lost = -1;
        int highesdamage = -1;
        int arenaPoint = -1;

        switch (arenaCheat)
        {
            case ArenaCheatType.WIN:
                won = value;
                break;
            case ArenaCheatType.LOSE:
                lost = value;
                break;
            case ArenaCheatType.PLAY:
                play = value;
                break;
            case ArenaCheatType.HIGHEST_DMG:
                highesdamage = value;
                break;
            case ArenaCheatType.POINT:
                arenaPoint = value;
                break;
            default:
                break;
        }

        // For WIN with value 5, "win" is 5 and every other numeric key, season_id included, is -1.
        Dictionary<string, object> dict = new Dictionary<string, object>
            {
                {"season_id",-1},
                {"current_point",arenaPoint},
                {"play",play},
                {"win",won},
                {"lose",lost},
                {"lose_give_up",-1},
                {"lose_disconnect",-1},
                {"draw",-1},
                {"super_win",-1},
                {"max_damage",highesdamage},
                {"arena_class",string.Empty},
                {"num_of_user",-1}
            };

        APICheatArenaData _api = new APICheatArenaData(dict);
        // The completion handler checks StatusCode itself and shows the fail message for anything
        // but 200.
        _api.OnComplete = (string result) =>
        {
            if (_api.StatusCode != 200)
            {
                SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MESSAGE, null, new object[] { "CHEAT FAIL", string.Empty });
            }
            else
            {
                ArenaService _arenaService = SF.Get<ArenaService>();
                // If no current season is found, the local ranking is left unchanged but the
                // success message is still shown.
                AppData.MasterArenaSeason season = _arenaService.GetCurrentSeason(false);
                if (season != null)
                {
                    _arenaService.UpdateMyRanking(season.Id, dict);
                }
                SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MESSAGE, null, new object[] { "CHEAT SUCCESS", string.Empty });
            }
        };

        // The error handler shows the fail message only when the status differs from 200.
        _api.OnErrorGUI = (APIBase<string> api, string s) =>
            {
                if (_api.StatusCode != 200)
                {
                    SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MESSAGE, null, new object[] { "CHEAT FAIL", string.Empty });
                }
            };

        // The request is sent after both handlers are attached, so they are in place before any
        // response arrives.
        _api.Request();
    }

    /// <summary>
    /// Brings the stored UserMulti count to exactly numAdd. Missing rows are created when the count
    /// is below it, and rows are deleted when above it; a negative numAdd does nothing. With 3
    /// stored, 5 creates two rows and 1 deletes two.
    /// </summary>
    public void AddUserMulti(int numAdd)
    {
        CRUD<UserMulti> userMultiCrud = CRUDFactory.GetCRUDByModel<UserMulti>();
        AppData.UserInfo userInfo = CRUDFactory.GetCRUDByModel<UserInfo>().FindOne();
        if (numAdd >= 0)
        {
            int currentCount = userMultiCrud.GetAll().Count;
            List<UserMulti> lsUser = new List<UserMulti>();
            if (numAdd > currentCount)
            {
                for (int i = 0; i < numAdd - currentCount; i++)
                {
                    // Re-reads the stored ids on every pass, but lsUser is inserted only after the
                    // loop. Ids built earlier in this same call are not in storedIds.
                    var storedIds = userMultiCrud.GetAll().Values.Select(s => s.Id);
                    string userId = string.Empty;

                    if (storedIds.Count() <= 0)
                    {
                        // With nothing stored, the loop index is appended as text to the user's
                        // id, so "U" yields "U0", "U1" and so on.
                        userId = userInfo.Id + i;
                    }
                    else
                    {
                        // Otherwise the index is appended to the last stored id. A last id of "U1"
                        // gives "U10" on the first pass.
                        userId = storedIds.Last() + i;
                    }
                    // If that id is already stored, the index is appended once more, so "U10"
                    // becomes "U100".
                    if (storedIds.Contains(userId))
                    {
                        userId += i;
                    }

                    lsUser.Add(new UserMulti(userId));
                }
                // All rows built in the loop are inserted with a single call.
                userMultiCrud.InsertList(lsUser);
            }
            else if (numAdd < currentCount)
            {
                Dictionary<string, UserMulti>.ValueCollection storedUsers = userMultiCrud.GetAll().Values;
                // Removals happen inside one Begin/Commit pair, each taking the last element of
                // the value collection read above.
                StorageHelper.Begin();
                for (int i = 0; i < currentCount - numAdd; i++)
                {
                    userMultiCrud.Delete(storedUsers.LastOrDefault());
                }
                StorageHelper.Commit();
            }
        }
    }

    /// <summary>
    /// Loads the user, sets one field chosen by type with per-field bounds, then always saves and
    /// syncs, even for a type that matches no branch.
    /// </summary>
    public void AddCheatUserInfo(TypeCheat type, int number)
    {
        AppData.UserInfo userInfo = new UserInfo();
        userInfo = SF.Get<UserInfoService>().FindOne();
        if (type == TypeCheat.CHEAT_GOLD)
        {
            if (number <= 0)
            {
                userInfo.Gold = 0L;
            }
            else
            {
                userInfo.Gold = number;
            }

        }
        else if (type == TypeCheat.CHEAT_RANK)
        {
            // Rank is clamped to the range 1 to 600: 0 becomes 1, 750 becomes 600, and 42 stays
            // 42.
            if (number <= 0)
            {
                userInfo.Rank = 1;
            }
            else if (number > 600)
            {
                userInfo.Rank = 600;
            }
            else
            {
                userInfo.Rank = number;
            }

        }
        else if (type == TypeCheat.CHEAT_LAST_LOGIN)
        {
            if (number <= 0)
            {
                userInfo.LastPlayDate = 0L;
            }
            else
            {
                // The input is multiplied by 1000 before storing. The 1000L operand makes the
                // product long, so an input of 3,000,000 stores 3,000,000,000 without int
                // overflow.
                userInfo.LastPlayDate = number * 1000L;
            }

            SF.Get<LoginBonusStampService>().resetBug();
        }
        else if (type == TypeCheat.CHEAT_HEROES_CHALLENGE_MEDAL)
        {
            // Non-positive input stores 0 here, as it does for gold and the reset medicine.
            if (number <= 0)
            {
                userInfo.HeroesChallengeMedal = 0;
            }
            else
            {
                userInfo.HeroesChallengeMedal = number;
            }
        }
        else if (type == TypeCheat.CHEAT_RESET_MEDICINE)
        {
            if (number <= 0)
            {
                userInfo.HeroesChallengeResetMedicine = 0;
            }
            else
            {
                userInfo.HeroesChallengeResetMedicine = number;
            }
        }
        SF.Get<UserInfoService>().UpdateUserInfo(userInfo);
        UserDataSyncService.SyncForLogic(DataLogicType.CHEAT_USER_INFO);
    }

    /// <summary>
    /// Sends the value under the "goodjob" key and reports the HTTP outcome in a message dialog.
    /// Local data is not touched.
    /// </summary>
    private void AddCheatGoodJob(int value)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
                {"goodjob",value}
        };

        APICheatGoodJob _api = new APICheatGoodJob(parameters);
        _api.OnComplete = (string result) =>
        {
            if (_api.StatusCode != 200)
            {
                SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MESSAGE, null, new object[] { "CHEAT FAIL", string.Empty });
            }
            else
            {
                SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MESSAGE, null, new object[] { "CHEAT SUCCESS", string.Empty });
            }
        };

        _api.OnErrorGUI = (APIBase<string> api, string s) =>
        {
            if (_api.StatusCode != 200)
            {
                SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MESSAGE, null, new object[] { "CHEAT FAIL", string.Empty });
            }
        };

        _api.Request();
    }

    /// <summary>
    /// Does nothing, with no message, when the local data has no guild for the player. A valueBool
    /// of 0 sends join_today as true, and any other number sends false.
    /// </summary>
    private void AddCheatGuildCheckIn(int value, int valueBool)
    {
        UserGuild guild = SF.Get<GuildService>().GetMyGuildInData();
        if (guild != null)
        {
            bool joinToday = false;
            if (valueBool == 0)
            {
                joinToday = true;
            }

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                    {"guild_id",guild.GuildId},
                    {"yesterday_checkin",value},
                    {"join_today",joinToday}
            };

            APICheatCheckIn _api = new APICheatCheckIn(parameters);
            _api.OnComplete = (string result) =>
            {
                if (_api.StatusCode != 200)
                {
                    SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MESSAGE, null, new object[] { "CHEAT FAIL", string.Empty });
                }
                else
                {
                    SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MESSAGE, null, new object[] { "CHEAT SUCCESS", string.Empty });
                }
            };

            _api.OnErrorGUI = (APIBase<string> api, string s) =>
                      {
                          if (_api.StatusCode != 200)
                          {
                              SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MESSAGE, null, new object[] { "CHEAT FAIL", string.Empty });
                          }
                      };

            _api.Request();
        }
    }

    /// <summary>
    /// Builds one left-aligned list per family id and shows it in a big dialog. Each entry closes
    /// the current align tag and opens a new one. A family whose list is empty shows no dialog at
    /// all.
    /// </summary>
    public void ShowMonsterInFamily(string[] familyId)
    {
        foreach (string id in familyId)
        {
            string title = "FAMILY: " + id;
            string message = "<align=left>";
            List<AppData.MasterMonster> monsters = SF.Get<CollectionRewardService>().CacheListMonsterInFamily(id);
            if (monsters.Count > 0)
            {
                for (int i = 0; i < monsters.Count; i++)
                {
                    message += "Monster: " + monsters[i].Id + " - Name: " + monsters[i].Title + "</align>\n<align=left>";
                }
                SceneManager.Instance.ShowMessageDialogBig(title, message);
            }
        }
    }

    /// <summary>
    /// Each id names a UserMonsterCollection, and unknown ids are skipped. With isLimit, only
    /// OverLimitMaxTimes and FirstTimeLimit are cleared; otherwise all six tracking fields are
    /// zeroed. A sync call runs once for each record found.
    /// </summary>
    public void CheatDataMonsterCollection(string[] lstId, bool isLimit)
    {
        CRUD<UserMonsterCollection> crud = CRUDFactory.GetCRUDByModel<UserMonsterCollection>();
        foreach (string id in lstId)
        {
            UserMonsterCollection collection = crud.FindById(id);
            if (collection != null)
            {
                if (isLimit)
                {
                    collection.OverLimitMaxTimes = 0;
                    collection.FirstTimeLimit = 0L;
                    crud.Update(collection);
                }
                else
                {
                    collection.State = 0;
                    collection.UsedTimes = 0;
                    collection.HighestOverLimit = 0;
                    collection.OverLimitMaxTimes = 0;
                    collection.FirstTimeCollected = 0L;
                    collection.FirstTimeLimit = 0L;
                    crud.Update(collection);
                }
                UserDataSyncService.SyncForLogic(DataLogicType.CHEAT_COLLECTION_REWARD);
            }
        }
    }

    /// <summary>
    /// For each collection reward id, the stored record is replaced by a fresh object carrying only
    /// Id and Version, so every other field takes its constructor default. The same is done for
    /// each family that the reward lists. All writes share one Begin/Commit, and sync runs once
    /// after the commit.
    /// </summary>
    public void CheatResetSeries(string[] lstId, bool resetAll)
    {
        StorageHelper.Begin();

        CRUD<UserCollectionReward> crud = CRUDFactory.GetCRUDByModel<UserCollectionReward>();
        CRUD<UserCollectionFamily> crudFamily = CRUDFactory.GetCRUDByModel<UserCollectionFamily>();
        CRUD<UserMonsterCollection> crudMonster = CRUDFactory.GetCRUDByModel<UserMonsterCollection>();
        CollectionRewardService collectionService = SF.Get<CollectionRewardService>();
        foreach (string id in lstId)
        {
            UserCollectionReward data = crud.FindById(id);
            if (data != null)
            {
                UserCollectionReward temp = data;
                data = new UserCollectionReward();
                data.Id = temp.Id;
                data.Version = temp.Version;
                crud.Update(data);

                List<string> familyIds = data.MasterCollectionReward.ListFamily;
                for (int i = 0; i < familyIds.Count; i++)
                {
                    UserCollectionFamily family = collectionService.GetUserCollectionFamily(familyIds[i]);
                    if (family != null)
                    {
                        UserCollectionFamily tempFamily = family;
                        family = new UserCollectionFamily();
                        family.Id = tempFamily.Id;
                        family.Version = tempFamily.Version;
                        crudFamily.Update(family);
                    }

                    // resetAll runs for each listed family even when no user family record exists,
                    // zeroing the collection of every monster the family cache returns.
                    if (resetAll)
                    {
                        List<AppData.MasterMonster> monsters = collectionService.CacheListMonsterInFamily(familyIds[i]);
                        foreach (var item in monsters)
                        {
                            UserMonsterCollection col = crudMonster.FindById(item.Id);
                            if (col != null)
                            {
                                col.State = 0;
                                col.UsedTimes = 0;
                                col.HighestOverLimit = 0;
                                col.OverLimitMaxTimes = 0;
                                col.FirstTimeCollected = 0L;
                                col.FirstTimeLimit = 0L;
                                crudMonster.Update(col);
                            }
                        }
                    }
                }
            }
        }

        StorageHelper.Commit();
        UserDataSyncService.SyncForLogic(DataLogicType.CHEAT_COLLECTION_REWARD);
    }

    /// <summary>
    /// Sets the ticket count to a value rather than adding to it. A missing or non-positive count
    /// becomes 1: "T1" and "T1 0" give 1, while "T1 5" gives 5. An unknown master ticket id leaves
    /// everything unchanged.
    /// </summary>
    private void AddTicket(string[] ticketInfo)
    {

        string ticketId = ticketInfo[0];
        int number = 0;
        if (ticketInfo.Length > 1)
        {
            number = int.Parse(ticketInfo[1]);
        }

        if (number <= 0)
        {
            number = 1;
        }

        CRUD<UserQuestTicket> crud = CRUDFactory.GetCRUDByModel<UserQuestTicket>();
        MasterQuestTicket masterQuestTicket = SF.Get<TicketService>().FindMasterTicket(ticketId);
        if (masterQuestTicket != null)
        {
            UserQuestTicket userQuestTicket = SF.Get<TicketService>().FindById(ticketId);
            if (userQuestTicket != null)
            {
                userQuestTicket.Quantity = number;
            }
            else
            {
                userQuestTicket = new UserQuestTicket();
                userQuestTicket.Id = ticketId;
                userQuestTicket.Quantity = number;
            }
            // The same Update call is used whether the record was found or newly built.
            crud.Update(userQuestTicket);
            UserDataSyncService.SyncForLogic(DataLogicType.CHEAT_USER_TICKET);
        }
    }

    /// <summary>
    /// Follows the same rules as AddTicket, but for materials: the quantity is set, a missing or
    /// non-positive count becomes 1, and an unknown master id does nothing.
    /// </summary>
    private void CheatMaterial(string[] materialInfo)
    {

        string materialId = materialInfo[0];
        int number = 0;
        if (materialInfo.Length > 1)
        {
            number = int.Parse(materialInfo[1]);
        }

        if (number <= 0)
        {
            number = 1;
        }

        CRUD<UserMaterial> crud = CRUDFactory.GetCRUDByModel<UserMaterial>();
        MasterMaterial masterMaterial = SF.Get<MaterialService>().FindMasterMaterial(materialId);
        if (masterMaterial != null)
        {
            UserMaterial userMaterial = SF.Get<MaterialService>().FindById(materialId);
            if (userMaterial != null)
            {
                userMaterial.Quantity = number;
            }
            else
            {
                userMaterial = new UserMaterial();
                userMaterial.Id = materialId;
                userMaterial.Quantity = number;
            }
            crud.Update(userMaterial);
            UserDataSyncService.SyncForLogic(DataLogicType.CHEAT_USER_INFO);
        }
    }

    /// <summary>
    /// Loads the user record for the season, or builds one keyed by the season id. The record is
    /// changed only while its status is NONE; then it gets RECEIVED_REWARD, fixed reward ids and a
    /// fixed score, and is saved.
    /// </summary>
    private void CheatEndSeasonHeroesChallenge(string id)
    {
        UserHeroesChallenge userHero = SF.Get<HeroesChallengeService>().FindUserChallengeSeason(id, false);
        if (userHero == null)
        {
            userHero = new UserHeroesChallenge();
            userHero.Id = id;
            userHero.HeroesChallengeSeasonId = id;
        }

        // A record already in any other status is left alone, so a repeated call has no effect.
        if (userHero.StatusType != HeroesChallengeStatus.NONE)
        {
            return;
        }

        userHero.StatusType = HeroesChallengeStatus.RECEIVED_REWARD;
        userHero.HeroesChallengeSeasonId = id;
        userHero.GuildRankingRewardId = "2";
        userHero.PersonalRankingRewardId = "2";
        userHero.LastScoreReward = 10000;

        SF.Get<HeroesChallengeService>().Update(userHero);
    }

    /// <summary>
    /// Adds 100 tickets, one per day, over 100 consecutive past days, writing or extending a
    /// history entry for each day. If the master ticket is unknown, it returns before anything is
    /// written, and a newly built ticket record is never saved.
    /// </summary>
    public void AddRecordTicketHistory(string ticketId)
    {
        CRUD<UserQuestTicket> cRUDuserQuestTicket = CRUDFactory.GetCRUDByModel<UserQuestTicket>();
        CRUD<UserTicketHistory> cRUDuserTicketHistory = CRUDFactory.GetCRUDByModel<UserTicketHistory>();
        UserQuestTicket userQuestTicket = cRUDuserQuestTicket.FindById(ticketId);
        if (userQuestTicket == null)
        {
            userQuestTicket = new UserQuestTicket();
            userQuestTicket.Id = ticketId;
            userQuestTicket.Quantity = 0;
        }

        if (userQuestTicket.MasterQuestTicket == null)
        {
            return;
        }

        StorageHelper.Begin();
        for (int i = 0; i < 100; i++)
        {
            userQuestTicket.Quantity = userQuestTicket.Quantity + 1;
            cRUDuserQuestTicket.Update(userQuestTicket);

            // Whole day number from the current millisecond timestamp. If today is day D, pass 0
            // uses D-102 and pass 99 uses D-3.
            int totalCurrentDate = (int)(TimeHelper.CurrentTimeStamp() / TimeHelper.MILISECOND_IN_DAY) - 102 + i;
            int expireDate = 0;
            // When ExpireTime is 0 or less, the entry's expire date stays 0. Otherwise it is the
            // receive day plus ExpireTime, so day 100 with ExpireTime 7 gives 107.
            if (userQuestTicket.MasterQuestTicket.ExpireTime > 0)
            {
                expireDate = totalCurrentDate + userQuestTicket.MasterQuestTicket.ExpireTime;
            }
            // An entry already present in ListTicketHistory for that day has both counts raised by
            // one. Otherwise a new entry with counts of 1 is written.
            var userTicketHistory = userQuestTicket.ListTicketHistory.FirstOrDefault(s => s.ReceiveDate == totalCurrentDate);
            if (userTicketHistory == null)
            {
                UserTicketHistory history = new UserTicketHistory();
                history.TicketId = ticketId;
                history.Quantity = 1;
                history.DecreaseQuantity = 1;
                history.ReceiveDate = totalCurrentDate;
                history.ExpireDate = expireDate;
                cRUDuserTicketHistory.Update(history);
            }
            else
            {
                userTicketHistory.Quantity++;
                userTicketHistory.DecreaseQuantity++;
                userTicketHistory.ExpireDate = expireDate;
                cRUDuserTicketHistory.Update(userTicketHistory);
            }
        }
        StorageHelper.Commit();
        // The history check runs only after Commit, once all 100 passes are stored.
        SF.Get<TicketService>().CheckTicketHistoryNewDay();
    }
}
