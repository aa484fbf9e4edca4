/*
 * Offline variant of the arena scene view model. It overrides SceneGachiViewModel's hooks for
 * season, reward, ranking, help, penalty and bonus, pointing them at ArenaOfflineService, offline
 * config and offline scenes. IsHaveEvent caches the current offline season in currentGachiEvent.
 * When there is no season, it shows the finished message and reports that there is no event. Some
 * hooks are empty overrides, so those steps do nothing here.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using AppData;
using static CommonObj;

public class SceneGachiOfflineViewModel : SceneGachiViewModel {

    /// <summary>
    /// Fetched once when the object is created; CheckRealTimePenalty, CheckPenalty and
    /// getPenatyStatus look the service up again instead.
    /// </summary>
    private ArenaOfflineService arenaOfflineService = SF.Get<ArenaOfflineService>();

    public SceneGachiOfflineViewModel() {}

    public override void setUserArenaSeason() {
        currentUser = arenaOfflineService.GetCurrentUserSeason();
    }
    public override MasterArenaSeason getMasterArenaSeason() {
        return arenaOfflineService.GetCurrentSeason();
    }

    /// <summary>
    /// Also caches currentGachiEvent, which IsBackToBattleAndNoEvent and OnArenaDameLimitClick read
    /// later.
    /// </summary>
    protected override bool IsHaveEvent() {
        currentGachiEvent = getMasterArenaSeason();
        if (currentGachiEvent == null) {
            SceneManager.Instance.ShowMessageDialog(string.Empty, GameDefine.ARENA_OFFLINE_IS_FINISH_MSG, OnCloseDialogFinishMessage);
            return false;
        }
        return true;
    }
    
    protected override bool IsBackToBattleAndNoEvent() {
        // With no last state, the ?. yields null, the comparison fails and the method returns
        // false.
        if (SceneManager.Instance.GetLastState()?.ContextEnum == ContextEnum.SCENE_BATTLE && currentGachiEvent == null) {
            SceneManager.Instance.ShowMessageDialog(string.Empty, GameDefine.ARENA_OFFLINE_IS_FINISH_MSG, OnCloseDialogFinishMessage);
            return true;
        }
        return false;
    }
    public override void reciveReward(params object[] args) {
        // args[0] must be a boxed int, or the unboxing cast throws.
        arenaOfflineService.ReceivePointReward((int)args[0]);
    }
    public override void OnPointHistoryClick() {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_ARENA_POINT_HISTORY_OFFLINE);
    }
    public override void OnSwitchRanking() {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_ARENA_RANKING_OFFLINE);
    }
    public override ArenaConfig getArenaConfig() {
        return SF.Get<MasterAppSettingService>().GetConfig<ArenaOfflineConfig>();
    }
    public override void checkAndClickHelp() {
        // The help opens by itself only while the first-show preference is false; an unset
        // preference also reads as false.
        if (!SF.Get<UserPreferenceService>().GetBool(GameDefine.HELP_ARENA_OFFLINE_FIRST_SHOW, false)) {
            OnHelpBtnClick();
        }
    }
    public override void OnHelpBtnClick() {
        // The page address is built from the server base, the help page id and the WebParam query
        // string.
        string url = SettingHelper.SERVER_URL + "/web/page?id=" + GameDefine.HELP_ARENA_MODE_OFFLINE + "&" + SettingHelper.WebParam();
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_WEB_VIEW, null, HelpViewModel.WebStaticType.HelpArenaModeOffline, url);
    }
    public override AlertStatus getPenatyStatus() {
        return SF.Get<ArenaOfflineService>().CheckAlert();
    }
    public override void OnArenaDameLimitClick() {
        // Both the team and the season are needed; the message is filled with the season title and
        // its total damage limit.
        if (CurTeam == null || currentGachiEvent == null)
            return;
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ARENA_TOTAL_DAME_LIMIT, null, CurTeam, string.Format(GameDefine.TEXT_TOTAL_ARENA_OFFLINE_DAME_LIMIT_DETAIL, currentGachiEvent.Title, currentGachiEvent.TotalDamageLimit));
    }

    public override void CheckPointReward() {
        var listReward = arenaOfflineService.CheckPointReward();
        if (listReward != null && currentUser != null) {
            // Shows one dialog per reward entry, each with that entry's value and the user's
            // current arena point; nothing is shown without a current user.
            foreach (var dic in listReward) {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_POINT_REWARD_ARENA, DialogContext.CreateCallBacks(reciveReward), dic.Value, currentUser.ArenaPoint);
            }
        }
    }
    public override void CheckChangeStatus() {
        // Saved so the check below can tell whether CheckTittleArena flipped _isInBattleTime; if
        // that call never ran, both values are equal and no message appears.
        bool preInBattleTime = _isInBattleTime;
        ArenaSeasonTime preSeasonTime = seasonTime;
        seasonTime = arenaOfflineService.GetArenaSeasonTime();
        // The title refreshes on any change of season time, and on every check during battle time.
        if (seasonTime != preSeasonTime || seasonTime == ArenaSeasonTime.BATTLE_TIME) {
            CheckTittleArena(true);
        }
        if (seasonTime == ArenaSeasonTime.BATTLE_TIME && preInBattleTime != _isInBattleTime) {
            ShowMessageChangeStatus();
        }
    }

    public override void loadTextBonus() {
        BlockBonus = false;
        // Stops any running blink before rebuilding the list, so an old cycle cannot keep stepping
        // through the cleared texts.
        StopCoroutine("Blink");
        texts.Clear();
        currentText = 0;
        text.color = new Color(255, 255, 255, 255);
        if (seasonTime == ArenaSeasonTime.BATTLE_TIME && _isInBattleTime) {
            // With no current user the streak bonus counts as 0 and is not listed.
            int winContinousBonus = currentUser != null ? arenaOfflineService.IsWinContinuous(currentUser) : 0;
            if (winContinousBonus > 0)
            {
                texts.Add(string.Format(GameDefine.TITLE_BONUS_ARENA_STREAKS_WIN, currentUser.WinContinues, winContinousBonus));
            }
            
            float remain = arenaOfflineService.RemainLimitBonus();
            tempTimeBonus = remain;
            if (tempTimeBonus > 0)
            {
                texts.Add(string.Format(GameDefine.TITLE_BONUS_ARENA_IN_BONUS_TIME, getArenaConfig().BonusTime));
            }
        }

        // Example: a streak bonus of 2 plus remaining bonus time gives two texts and starts Blink.
        // With neither, NONE_FIELD is shown alone and BlockBonus is set.
        if (texts.Count == 0)
        {
            texts.Add(GameDefine.NONE_FIELD);
            BlockBonus = true;
        }
        text.text = texts[0];
        if (texts.Count > 1) {
            StartCoroutine("Blink");
        }
    }

    protected override void CheckRealTimePenalty() {
        AlertStatus = SF.Get<ArenaOfflineService>().CheckAlert();
        if (AlertStatus == AlertStatus.BANNED) {
            // The remaining time comes from ArenaService; when none is left, the check repeats
            // after 1 instead.
            var remain = SF.Get<ArenaService>().RemainPenaltyTime();
            if (remain > 0) {
                repeatTime = remain;
                // Stopping before starting keeps at most one name-started instance of the check
                // running.
                StopCoroutine("CheckRealTimePenaltyAction");
                StartCoroutine("CheckRealTimePenaltyAction");
            }
            else {
                repeatTime = 1;
                StopCoroutine("CheckRealTimePenaltyAction");
                StartCoroutine("CheckRealTimePenaltyAction");
            }
        }
        else {
            StopCoroutine("CheckRealTimePenaltyAction");
        }
    }
    public override void OnSwitchReward() {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_REWARD_ARENA);
    }
    public override bool isArenaOfflineSeason() {
        // Passed to the penalty dialog in CheckPenalty.
        return true;
    }
    public override void CheckPenalty() {
        AlertStatus = SF.Get<ArenaOfflineService>().CheckAlert();
        // A dialog appears only for a ban whose dialog hasn't been shown yet, or for an alert
        // whose warning hasn't been shown yet.
        if ((AlertStatus == AlertStatus.BANNED && !CommonLogicManager.Instance.IsShowBannedPenlty) || 
            (AlertStatus == AlertStatus.ALERT && !CommonLogicManager.Instance.IsShowWarningPenlty)) {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ARENA_PENALTY, null, AlertStatus, isArenaOfflineSeason());
        }
    }

    public override bool isValidTeam(UserTeam userTeam) {
        return arenaOfflineService.isValidTeam(userTeam);
    }

    public override void playBGM() {
        SoundManager._Instance.PlayBgmGachiOffline();
    }

    /// <summary>
    /// First-join, playoff result, title text, playoff reward items and last-day checks are empty
    /// here, so offline mode skips them.
    /// </summary>
    public override void checkShowPopupFirstJoin() {}

    public override void checkShowPopupPlayOffResult() {}

    public override void changeTitleText(bool showAfterBg = false) {}

    protected override void CreateRewarArenaPointItemPlayOff(ItemNum item, int index, List<UserGift> listReward, int stateReward, bool showFull = false) {}

    public override void checkLastDay(params object[] args) {}

}
