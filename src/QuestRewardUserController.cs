/*
 * Runs the player-rank half of the quest reward screen, exposing bound properties that raise
 * NotifyProperty on every set. BeforeShow takes the old user info from the main view model and the
 * new info from the service, then places the exp slider at the old fraction. AfterShow, when the
 * reward scene is shown, updates the header gold and starts CheckBoxStatus. That method tweens the
 * slider with LeanTween, and TweenValorSlider recounts remaining and total exp on each update. At
 * a full bar the rank rolls over and another tween starts until the new rank is reached.
 * OnTabScreen skips the animation, then dismisses the rank-up panel, then hands over to the
 * monster rewards or leaves the scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AppData;
using UnityEngine;
using UnityEngine.UI;

public class QuestRewardUserController : ModuleContext
{
    #region data

    private UserInfoService userInfoService = SF.Get<UserInfoService>();

    public Slider ExpController;

    public SceneQuestRewardViewModel mainController;

    [SerializeField]
    AppData.UserInfo _oldUserInfo = new AppData.UserInfo();

    [SerializeField]
    AppData.UserInfo _newUserInfo = new AppData.UserInfo();

    [SerializeField]
    bool _showUserStats;

    [SerializeField]
    bool _showMonsterReward;

    [SerializeField]
    string _rankText = string.Empty;

    [SerializeField]
    string _staminaText = string.Empty;

    [SerializeField]
    string _friendText = string.Empty;

    [SerializeField]
    long _totalExp = 0;

    [SerializeField]
    string _remainExp = string.Empty;

    [SerializeField]
    string _totalGold = string.Empty;

    [SerializeField]
    int _tempRank = 0;

    [SerializeField]
    bool _showStamina;

    [SerializeField]
    bool _showFriendMax;

    [SerializeField]
    bool _showTeamMax;

    [SerializeField]
    bool _isHaveNewbieBonus;

    [SerializeField]
    int _settingBonus;

    /// <summary>
    /// True while tween updates should change the slider and counters. EndAnimation clears it, so a
    /// tween still running afterwards has no effect.
    /// </summary>
    bool isAnimating = false;
    /// <summary>
    /// True until the first EndAnimation, which separates the skip stage of OnTabScreen from the
    /// stages after it.
    /// </summary>
    bool isShowAnim = false;
    /// <summary>
    /// Remaining exp seen at the previous tween update, used to work out how much exp each update
    /// consumed.
    /// </summary>
    long preExp = 0;
    public AttachSound SoundSE60;
    /// <summary>
    /// Set three seconds after the rank-up panel appears. Until then, taps cannot dismiss the
    /// panel.
    /// </summary>
    bool IsAnimRankUpDone = false;

    public AppData.UserInfo OldUserInfo
    {
        get { return _oldUserInfo; }
        set { _oldUserInfo = value; NotifyProperty("OldUserInfo", value); }
    }

    public AppData.UserInfo NewUserInfo
    {
        get { return _newUserInfo; }
        set { _newUserInfo = value; NotifyProperty("NewUserInfo", value); }
    }

    public bool ShowUserStats
    {
        get { return _showUserStats; }
        set { _showUserStats = value; NotifyProperty("ShowUserStats", value); }
    }

    public bool ShowMonsterReward
    {
        get { return _showMonsterReward; }
        set { _showMonsterReward = value; NotifyProperty("ShowMonsterReward", value); }
    }

    public string RankText
    {
        get { return _rankText; }
        set { _rankText = value; NotifyProperty("RankText", value); }
    }

    public string StaminaText
    {
        get { return _staminaText; }
        set { _staminaText = value; NotifyProperty("StaminaText", value); }
    }

    public string FriendText
    {
        get { return _friendText; }
        set { _friendText = value; NotifyProperty("FriendText", value); }
    }

    public long TotalExp
    {
        get { return _totalExp; }
        set { _totalExp = value; NotifyProperty("TotalExp", value); }
    }

    public string RemainExp
    {
        get { return _remainExp; }
        set { _remainExp = value; NotifyProperty("RemainExp", value); }
    }

    public string TotalGold
    {
        get { return _totalGold; }
        set { _totalGold = value; NotifyProperty("TotalGold", value); }
    }

    public int TempRank
    {
        get { return _tempRank; }
        set { _tempRank = value; NotifyProperty("TempRank", value); }
    }

    public bool ShowStamina
    {
        get { return _showStamina; }
        set { _showStamina = value; NotifyProperty("ShowStamina", value); }
    }

    public bool ShowFriendMax
    {
        get { return _showFriendMax; }
        set { _showFriendMax = value; NotifyProperty("ShowFriendMax", value); }
    }

    public bool ShowTeamMax
    {
        get { return _showTeamMax; }
        set { _showTeamMax = value; NotifyProperty("ShowTeamMax", value); }
    }

    public bool IsHaveNewbieBonus
    {
        get { return _isHaveNewbieBonus; }
        set 
        { 
            _isHaveNewbieBonus = value;
            // A true value loads the bonus condition from the single app-setting record, leaving
            // SettingBonus unchanged if there is none. A false value sets it to 0.
            if (value)
            {
                //キレ玉ぼーな数を取得
                MasterAppSetting appSetting = CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne();

                if (appSetting != null)
                {
                    SettingBonus = appSetting.UserRankBonusCondition;
                }

            }
            else
            {
                SettingBonus = 0;
            }

            NotifyProperty("IsHaveNewbieBonus", value);
        }
    }

    public int SettingBonus
    {
        get { return _settingBonus; }
        set { _settingBonus = value; NotifyProperty("SettingBonus", value); }
    }

    #endregion data

    #region implements

    public override void BeforeShow()
    {
        base.BeforeShow();
        OldUserInfo = mainController.OldUserInfo;
        NewUserInfo = userInfoService.FindOne();
        isAnimating = true;
        isShowAnim = true;
        IsAnimRankUpDone = false;

        TempRank = OldUserInfo.Rank;
        TotalGold = mainController.result.TotalGold.ToString();
        TotalExp = mainController.result.TotalUserExp;
        // Slider starts at the old exp fraction; for example Exp 250 of NextExp 1000 gives 0.25.
        ExpController.value = (float)OldUserInfo.Exp / (float)OldUserInfo.NextExp;
        IsHaveNewbieBonus = mainController.result.IsNewbieBonus;
        if ((OldUserInfo.NextExp - OldUserInfo.Exp) > 0)
        {
            // Remaining exp is measured against the LEVEL_STEP entry for the rank and truncated.
            // With a step of 1000 and a value of 0.25 this gives 1000 - 250 = 750, which also
            // seeds preExp.
            int result = GameDefine.LEVEL_STEP[TempRank] - (int)(ExpController.value * GameDefine.LEVEL_STEP[TempRank]);

            RemainExp = result.ToString();
            preExp = result;
        }
        else
        {
            // No exp left to the next rank. preExp becomes a full step only when the rank is
            // inside the LEVEL_STEP table.
            RemainExp = "0";
            if (TempRank < GameDefine.LEVEL_STEP.Length)
            {
                preExp = GameDefine.LEVEL_STEP[TempRank];
            }
        }
    }

    public override void AfterShow()
    {
        base.AfterShow();

        // The header is touched only while this reward scene is current and shown.
        if (SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_QUEST_REWARD && SceneManager.Instance.CurrentState.Context.Status == ContextStatus.SHOW)
        {
            SceneManager.Instance.HeaderViewModel.isChangeHeaderData = true;
            SceneManager.Instance.HeaderViewModel.ChangeShowGold(mainController.result.TotalGold);
            CheckBoxStatus();
        }
    }

    public void CheckBoxStatus()
    {
        // The sound plays only if user exp was earned, and no tween starts for a rank outside the
        // LEVEL_STEP table.
        if (mainController.result.TotalUserExp > 0)
        {
            PlaySFX60();
        }
        if (TempRank < GameDefine.LEVEL_STEP.Length)
        {

            if (TempRank == NewUserInfo.Rank)
            {
                // Duration is 1 minus the current fill, so a fuller bar moves faster; from 0.25 it
                // takes 0.75 s. On the final rank it stops at the new exp fraction.
                LeanTween.value(gameObject, ExpController.value, (float)NewUserInfo.Exp / (float)NewUserInfo.NextExp,1f - ExpController.value).setOnUpdate(TweenValorSlider);
            }
            else
            {
                // Below the final rank the bar fills to 1.0, which TweenValorSlider treats as a
                // rank up.
                LeanTween.value(gameObject, ExpController.value, 1.0f,1f - ExpController.value).setOnUpdate(TweenValorSlider);
            }
        }
    }

    public void TweenValorSlider(float val)
    {
       if (isAnimating)
        {
            ExpController.value = val;
            // Remaining exp at this fill; a negative result is shown as its absolute value.
            int result = GameDefine.LEVEL_STEP[TempRank] - (int)(ExpController.value * GameDefine.LEVEL_STEP[TempRank]);

            //残り経験値
            if (result >= 0)
            {
                RemainExp = result.ToString();
            }
            else
            {
                RemainExp = (Mathf.Abs(result)).ToString();
            }


            // A drop of preExp below result means the bar restarted after a rank up, so a full
            // step is added to keep the consumed amount positive.
            if (preExp - result < 0)
            {
                preExp += GameDefine.LEVEL_STEP[TempRank];
            }
            //合計経験値
            if ((TotalExp - (preExp - result)) > 0)
            {
                TotalExp -= (preExp - result);
            }
            else
            {
                TotalExp = (long)Mathf.Abs(TotalExp - (preExp - result));
            }

            preExp = result;

            SceneManager.Instance.HeaderViewModel.ChangeExpData((int)(ExpController.value * GameDefine.LEVEL_STEP[TempRank]), GameDefine.LEVEL_STEP[TempRank], TempRank);

            // A full bar resets to empty and raises the shown rank by one. It then chains another
            // tween, or ends once the new rank is reached, and plays the rank-up sound if a sound
            // manager exists.
            if (ExpController.value == 1.0f)
            {
                ExpController.value = 0f;
                TempRank += 1;

                if (TempRank != NewUserInfo.Rank)
                {
                    CheckBoxStatus();
                }
                else
                {
                    EndAnimation();
                }
                if (SoundManager._Instance != null)
                {
                    SoundManager._Instance.PlaySFX(SoundTypeEnum.PLAYER_RANK_UP);
                }
            }
            // On the final rank the animation ends once the slider matches the new exp fraction to
            // two decimal places.
            if(TempRank >= NewUserInfo.Rank)
            {
                if (Math.Round(ExpController.value, 2) >= Math.Round((float)NewUserInfo.Exp / (float)NewUserInfo.NextExp, 2))
                {
                    EndAnimation();
                }
            }
        }
    }

    /// <summary>
    /// First tap skips the animation. A second tap, at least three seconds after the rank-up panel
    /// appears, hides it and tweens the bar on the new rank. A tap with no panel showing moves on
    /// to the monster rewards or leaves the scene.
    /// </summary>
    public void OnTabScreen()
    {
        if (isShowAnim)
        {
            EndAnimation();
        }
        else
        {
            if (ShowUserStats)
            {
                if (IsAnimRankUpDone)
                {
                    isAnimating = true;
                    ShowUserStats = false;
                    CheckBoxStatus();
                }
            }
            else
            {
                mainController.ShowUserReward = false;

                // Monster rewards follow when old monster data exists. Otherwise multi battles
                // with several players go to the multi good-job scene, and every other case
                // returns to My Page.
                if (mainController.listOldMonster.Count > 0)
                {
                    mainController.ShowMonsterReward = true;
                }
                else if (mainController.model.BattleInfo == Battle.BattleType.MULTI)
                {
                    if (mainController.playerDtos.Count > 1)
                    {   
                        SceneManager.Instance.SwitchState(ContextEnum.SCENE_GOOD_JOB_MULTI,
                            mainController.lstPlayer,
                            mainController.playerDtos,
                            mainController.result.FirstMeetDict);
                    }
                    else
                    {
                        SceneManager.Instance.ClearCacheAfterBattle();
                        SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
                    }
                }
                else
                {
                    SceneManager.Instance.ClearCacheAfterBattle();
                    SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
                }

                // Hands the new user info to the header only when the reward scene is still
                // current and shown, for example when the monster panel is opened instead of
                // leaving.
                if (SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_QUEST_REWARD && SceneManager.Instance.CurrentState.Context.Status == ContextStatus.SHOW)
                {
                    SceneManager.Instance.HeaderViewModel.isChangeHeaderData = true;
                    SceneManager.Instance.HeaderViewModel.OnUserInfoChange(NewUserInfo);
                }
                StopSFX60();
            }
        }
    }

    /// <summary>
    /// Snaps the display to the final state and blocks further tween updates. The first call, with
    /// isShowAnim true, also opens the rank-up panel when the rank rose. Later calls only set the
    /// bar and remaining exp.
    /// </summary>
    public void EndAnimation()
    {
        StopSFX60();
        isAnimating = false;
        TempRank = NewUserInfo.Rank;
        if (isShowAnim)
        {
            // On a rank up each panel row is shown only for a stat that increased. Texts read as
            // "old → new", and the three-second timer gates dismissing the panel.
            if (NewUserInfo.Rank > OldUserInfo.Rank)
            {
                ExpController.value = 0f;
                ShowUserStats = true;
                StartCoroutine(WaitForAnimDone());

                if(OldUserInfo.StaminaMax < NewUserInfo.StaminaMax)
                {
                    ShowStamina = true;
                }
                else
                {
                    ShowStamina = false;
                }

                if (OldUserInfo.FriendMax < NewUserInfo.FriendMax)
                {
                    ShowFriendMax = true;
                }
                else
                {
                    ShowFriendMax = false;
                }

                if (OldUserInfo.TeamQuantity < NewUserInfo.TeamQuantity)
                {
                    ShowTeamMax = true;
                }
                else
                {
                    ShowTeamMax = false;
                }

                RankText = OldUserInfo.Rank + " → " + NewUserInfo.Rank;
                StaminaText = OldUserInfo.StaminaMax + " → " + NewUserInfo.StaminaMax;
                FriendText = OldUserInfo.FriendMax + " → " + NewUserInfo.FriendMax;
                TotalExp = NewUserInfo.Exp;
                TempRank = NewUserInfo.Rank;
                RemainExp = "0";

                // ランクアップとスタミナの最大値が上がって現在のスタミナが最大値でない場合
                if ((int)NewUserInfo.Stamina < NewUserInfo.StaminaMax)
                {
                    SceneManager.Instance.HeaderViewModel.UpdateMaxStaminaUI();
                }

            }
            else
            {
                // Without a rank up the bar goes straight to the new fraction and the remaining
                // exp is NextExp minus Exp. The header is updated only when that difference is
                // positive.
                ShowUserStats = false;
                TotalExp = 0;
                ExpController.value = (float)NewUserInfo.Exp / (float)NewUserInfo.NextExp;
                if ((NewUserInfo.NextExp - NewUserInfo.Exp) > 0)
                {
                    RemainExp = (NewUserInfo.NextExp - NewUserInfo.Exp).ToString();
                    SceneManager.Instance.HeaderViewModel.ChangeExpData((int)NewUserInfo.Exp, NewUserInfo.NextExp, NewUserInfo.Rank);
                }
                else
                {
                    RemainExp = "0";
                }
            }
        }
        else
        {
            ExpController.value = (float)NewUserInfo.Exp / (float)NewUserInfo.NextExp;
            if ((NewUserInfo.NextExp - NewUserInfo.Exp) > 0)
            {
                RemainExp = (NewUserInfo.NextExp - NewUserInfo.Exp).ToString();
                SceneManager.Instance.HeaderViewModel.ChangeExpData((int)NewUserInfo.Exp, NewUserInfo.NextExp, NewUserInfo.Rank);
            }
            else
            {
                RemainExp = "0";
            }
            TotalExp = 0;
        }
        // Later taps and calls now use the non-first paths.
        isShowAnim = false;
    }

    IEnumerator WaitForAnimDone()
    {
        yield return new WaitForSeconds(3f);
        IsAnimRankUpDone = true;
    }

    public override void BeforeHide()
    {
        base.BeforeHide();
    }

    /// <summary>
    /// Both sound helpers do nothing when no sound is assigned, and they switch this object's
    /// AudioSource on or off together with the sound.
    /// </summary>
    void PlaySFX60() {
        if (SoundSE60 != null) {
            GetComponent<AudioSource>().enabled = true;
            SoundSE60.Play();
        }

    }

    void StopSFX60() {
        if (SoundSE60 != null) {
            SoundSE60.Stop();
            GetComponent<AudioSource>().enabled = false;
        }

    }
    #endregion implements
}
