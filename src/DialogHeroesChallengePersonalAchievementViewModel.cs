/*
 * Runs a dialog that shows one player's Heroes Challenge results for two seasons. PassParams
 * clears all text and child views, shows the loading overlay and stores the player as
 * UserInfoCommon. It marks IsMySelf when that player is the local user, then requests the player's
 * achievements from HeroesChallengeService. GetResult or OnErr then calls ReadyShow, which flips
 * IsReadyShow and hides the overlay. GetResult fills the upper section from the first entry and
 * the lower one from the second, putting each area's rank, score and team in the row for its
 * attribute. AlphaExpire pulses AlPhaValue while the dialog is visible.
 */
using Foundation.Databinding.View;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.UI;


public class DialogHeroesChallengePersonalAchievementViewModel : DialogContext
{
    private bool _isMySelf;
    private bool _isCurrentSession;
    /// <summary>
    /// Bound player. It is set only when PassParams receives one, so a later call with no argument
    /// leaves it as it was.
    /// </summary>
    private AppData.UserInfoCommon _userInfoCommon;

    private string _personalRanking;
    private string _personScore;
    private string _currentSession;
    /// <summary>
    /// Back PersonalHightRanking and PersonalHightScore, which GetResult fills from the second
    /// result entry.
    /// </summary>
    private string _personalGlobalRanking;
    private string _personalGlobalScore;

    /// <summary>
    /// Per-area rows in fire, water, tree, light, dark order. GetResult indexes 0 to 4 directly, so
    /// each list needs at least five entries.
    /// </summary>
    public List<BattleHistoryView> listCurrentSession;
    public List<BattleHistoryView> listAchievement;
    public GuildRankingAchievementView currentGuildRankingAchievement;
    public GuildRankingAchievementView achievementGuildRankingAchievement;
    public Scrollbar scrollbar;

    /// <summary>
    /// Argument from the latest PassParams. It is reset to null first, so a missing argument never
    /// reuses the previous player for a request.
    /// </summary>
    private AppData.UserInfoCommon userInfo;

    private bool _isReadyShow;

    public bool IsMySelf
    {
        get { return _isMySelf; }
        set
        {
            _isMySelf = value;
            NotifyProperty("IsMySelf", value);
        }
    }

    public bool IsCurrentSession
    {
        get { return _isCurrentSession; }
        set
        {
            _isCurrentSession = value;
            NotifyProperty("IsCurrentSession", value);
        }
    }

    public AppData.UserInfoCommon UserInfoCommon
    {
        get { return _userInfoCommon; }
        set
        {
            _userInfoCommon = value;
            NotifyProperty("UserInfoCommon", value);
        }
    }

    public string PersonalRanking
    {
        get { return _personalRanking; }
        set
        {
            _personalRanking = value;
            NotifyProperty("PersonalRanking", _personalRanking);
        }
    }

    public string PersonalScore
    {
        get { return _personScore; }
        set
        {
            _personScore = value;
            NotifyProperty("PersonalScore", _personScore);
        }
    }
    public string CurrentSession
    {
        get { return _currentSession; }
        set
        {
            _currentSession = value;
            NotifyProperty("CurrentSession", _currentSession);
        }
    }
    public string PersonalHightRanking
    {
        get { return _personalGlobalRanking; }
        set
        {
            _personalGlobalRanking = value;
            NotifyProperty("PersonalHightRanking", _personalGlobalRanking);
        }
    }

    public string PersonalHightScore
    {
        get { return _personalGlobalScore; }
        set
        {
            _personalGlobalScore = value;
            NotifyProperty("PersonalHightScore", _personalGlobalScore);
        }
    }

    public override bool IsReadyShow
    {
        get
        {
            return _isReadyShow;
        }
    }

    /// <summary>
    /// Clearing and the loading overlay come before the request, so values from a previous opening
    /// do not remain. Every path ends in ReadyShow, either here or through GetResult or OnErr.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        _isReadyShow = false;
        SceneManager.Instance.ShowLoading(true, true);

        ResetData();

        IsMySelf = false;
        IsCurrentSession = false;

        userInfo = null;
        // Only a single argument is read. It is cast directly, so any other type throws
        // InvalidCastException.
        if (args != null && args.Length == 1)
        {
            userInfo = (AppData.UserInfoCommon)args[0];
        }

        if (userInfo != null)
        {
            UserInfoCommon = userInfo;
            AppData.UserInfo user = SF.Get<UserInfoService>().FindOne();
            // Compares the local user's id from UserInfoService with the viewed player's id. With
            // no local user, IsMySelf stays false.
            if (user != null && user.Id == UserInfoCommon.Id)
            {
                IsMySelf = true;
            }

            SF.Get<HeroesChallengeService>().GetUserAchievement(UserInfoCommon.Id,
                        GetResult,
                        OnErr);
        }
        else
        {
            ReadyShow();
        }
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        // Started by name so that AfterHide can stop it using the same name.
        StartCoroutine("AlphaExpire");
    }

    public override void AfterHide()
    {
        base.AfterHide();
        StopCoroutine("AlphaExpire");
        // Sets the scrollbar back to value 1, so the next opening does not start at the previous
        // scroll position.
        scrollbar.value = 1;
    }

    /// <summary>
    /// Unlike the guild dialog's reset, this one also resets the dialog's own text: the season
    /// label placeholder, NONE_FIELD ranks and 0 scores. An empty or failed result therefore still
    /// shows consistent placeholders. The child views get empty names, zero values, no team and
    /// NONE, which leaves their icons unchanged.
    /// </summary>
    public void ResetData()
    {
        CurrentSession = string.Format(GameDefine.HEROES_CHALLENGE, GameDefine.NONE_FIELD);

        PersonalRanking = GameDefine.NONE_FIELD + "<size=20>位";
        PersonalScore = 0 + "Pt";
        PersonalHightRanking = GameDefine.NONE_FIELD + "<size=20>位";
        PersonalHightScore = 0 + "Pt";


        currentGuildRankingAchievement.UpdateData(string.Empty, 0, 0, 0);
        achievementGuildRankingAchievement.UpdateData(string.Empty, 0, 0, 0);

        for (int i = 0; i < listCurrentSession.Count; i++)
        {
            listCurrentSession[i].UpdateData(0, 0, null, AttributeTypeEnum.NONE);
        }
        for (int i = 0; i < listAchievement.Count; i++)
        {
            listAchievement[i].UpdateData(0, 0, null, AttributeTypeEnum.NONE);
        }
    }

    /// <summary>
    /// Final step of every load path. Until it runs, IsReadyShow reports false and the overlay
    /// stays up.
    /// </summary>
    public void ReadyShow()
    {
        _isReadyShow = true;
        SceneManager.Instance.HideLoading();
    }
    
    public void OnClickClose()
    {
        // Reports result code 0 through DialogCallBack.
        DialogCallBack(0);
    }

    /// <summary>
    /// list[0] fills the upper section and list[1], if present, fills the lower one; later entries
    /// are ignored. With a null or empty list nothing is changed, so the ResetData placeholders
    /// remain.
    /// </summary>
    public void GetResult(List<AppData.UserHeroChallengeAchievement> list)
    {
        if (list != null && list.Count > 0)
        {
            // Any nonzero rank is printed and only 0 becomes NONE_FIELD. The child views also
            // treat negative ranks as none. For example, rank 12 and score 3400 give "12" plus the
            // ranking suffix and "3400Pt".
            PersonalRanking = (list[0].PersonalGlobalRank != 0 ? list[0].PersonalGlobalRank.ToString() : GameDefine.NONE_FIELD) + "<size=20>位";
            PersonalScore = list[0].PersonalGlobalScore + "Pt";
          
            // The fourth argument is the player's rank inside the guild, which the view shows as
            // RankingInGuid.
            currentGuildRankingAchievement.UpdateData(list[0].GuildInfo.GuildName, list[0].GuildRank, list[0].GuildScore, list[0].PersonalGuildRank);

            // When no current season is known, IsCurrentSession keeps the false set in PassParams.
            AppData.MasterHeroesChallenge currentMaster = SF.Get<HeroesChallengeService>().GetCurrentSeason();
            if (currentMaster != null)
            {
                IsCurrentSession = currentMaster.Id == list[0].SeasonId;
            }

            // The label uses the season title when the challenge is known locally. Otherwise it
            // falls back to the generic format with SeasonId.
            AppData.UserHeroesChallenge user = SF.Get<HeroesChallengeService>().FindById(list[0].SeasonId);
            if (user != null && user.MasterHeroesChallenge != null)
            {
                CurrentSession = string.Format(GameDefine.HEROES_CHALLENGE_NAME, user.MasterHeroesChallenge.Title);
            }
            else
            {
                CurrentSession = string.Format(GameDefine.HEROES_CHALLENGE, list[0].SeasonId);
            }

            // Each area entry goes to the row for its attribute: FIRE 0, WATER 1, TREE 2, LIGHT 3,
            // DARK 4. Entries without a UserArea, or with any other attribute, are skipped, and a
            // repeated attribute overwrites the earlier row. LstUserMonster is passed as the team,
            // so a row shows monsters only when that list holds exactly four.
            if (list[0].PersonalGlobalDetailList != null && list[0].PersonalGlobalDetailList.Count > 0)
            {
                for (int i = 0; i < list[0].PersonalGlobalDetailList.Count; i++)
                {
                    AppData.RankingDetailArea userHeroChallengeAchievementScore = list[0].PersonalGlobalDetailList[i];
                    if (userHeroChallengeAchievementScore.UserArea != null)
                    {
                        switch (userHeroChallengeAchievementScore.UserArea.AreaAttribute)
                        {
                            case AttributeTypeEnum.FIRE:
                                listCurrentSession[0].UpdateData(userHeroChallengeAchievementScore.Ranking,
                                                                userHeroChallengeAchievementScore.Score,
                                                                userHeroChallengeAchievementScore.LstUserMonster,
                                                                AttributeTypeEnum.NONE);
                                break;
                            case AttributeTypeEnum.WATER:
                                listCurrentSession[1].UpdateData(userHeroChallengeAchievementScore.Ranking,
                                                                userHeroChallengeAchievementScore.Score,
                                                                userHeroChallengeAchievementScore.LstUserMonster,
                                                                AttributeTypeEnum.NONE);
                                break;
                            case AttributeTypeEnum.TREE:
                                listCurrentSession[2].UpdateData(userHeroChallengeAchievementScore.Ranking,
                                                                userHeroChallengeAchievementScore.Score,
                                                                userHeroChallengeAchievementScore.LstUserMonster,
                                                                AttributeTypeEnum.NONE);
                                break;
                            case AttributeTypeEnum.LIGHT:
                                listCurrentSession[3].UpdateData(userHeroChallengeAchievementScore.Ranking,
                                                                userHeroChallengeAchievementScore.Score,
                                                                userHeroChallengeAchievementScore.LstUserMonster,
                                                                AttributeTypeEnum.NONE);
                                break;
                            case AttributeTypeEnum.DARK:
                                listCurrentSession[4].UpdateData(userHeroChallengeAchievementScore.Ranking,
                                                                userHeroChallengeAchievementScore.Score,
                                                                userHeroChallengeAchievementScore.LstUserMonster,
                                                                AttributeTypeEnum.NONE);
                                break;
                        }
                    }
                }
            }

            // The lower section repeats the same steps for list[1]. It leaves IsCurrentSession and
            // the season label alone.
            if (list.Count > 1)
            {
                PersonalHightRanking = (list[1].PersonalGlobalRank != 0 ? list[1].PersonalGlobalRank.ToString() : GameDefine.NONE_FIELD) + "<size=20>位";
                PersonalHightScore = list[1].PersonalGlobalScore + "Pt";
                // The fourth argument is again the player's rank inside that season's guild.
                achievementGuildRankingAchievement.UpdateData(list[1].GuildInfo.GuildName, list[1].GuildRank, list[1].GuildScore, list[1].PersonalGuildRank);
                if (list[1].PersonalGlobalDetailList != null && list[1].PersonalGlobalDetailList.Count > 0)
                {
                    for (int i = 0; i < list[1].PersonalGlobalDetailList.Count; i++)
                    {
                        AppData.RankingDetailArea userHeroChallengeAchievementScore = list[1].PersonalGlobalDetailList[i];
                        if (userHeroChallengeAchievementScore.UserArea != null)
                        {
                            switch (userHeroChallengeAchievementScore.UserArea.AreaAttribute)
                            {
                                case AttributeTypeEnum.FIRE:
                                    listAchievement[0].UpdateData(userHeroChallengeAchievementScore.Ranking,
                                                                    userHeroChallengeAchievementScore.Score,
                                                                    userHeroChallengeAchievementScore.LstUserMonster,
                                                                    AttributeTypeEnum.NONE);
                                    break;
                                case AttributeTypeEnum.WATER:
                                    listAchievement[1].UpdateData(userHeroChallengeAchievementScore.Ranking,
                                                                    userHeroChallengeAchievementScore.Score,
                                                                    userHeroChallengeAchievementScore.LstUserMonster,
                                                                    AttributeTypeEnum.NONE);
                                    break;
                                case AttributeTypeEnum.TREE:
                                    listAchievement[2].UpdateData(userHeroChallengeAchievementScore.Ranking,
                                                                    userHeroChallengeAchievementScore.Score,
                                                                    userHeroChallengeAchievementScore.LstUserMonster,
                                                                    AttributeTypeEnum.NONE);
                                    break;
                                case AttributeTypeEnum.LIGHT:
                                    listAchievement[3].UpdateData(userHeroChallengeAchievementScore.Ranking,
                                                                    userHeroChallengeAchievementScore.Score,
                                                                    userHeroChallengeAchievementScore.LstUserMonster,
                                                                    AttributeTypeEnum.NONE);
                                    break;
                                case AttributeTypeEnum.DARK:
                                    listAchievement[4].UpdateData(userHeroChallengeAchievementScore.Ranking,
                                                                    userHeroChallengeAchievementScore.Score,
                                                                    userHeroChallengeAchievementScore.LstUserMonster,
                                                                    AttributeTypeEnum.NONE);
                                    break;
                            }
                        }
                    }
                }
            }
        }
        // Runs on both the empty and the non-empty path, so the loading overlay is hidden either
        // way.
        ReadyShow();
    }

    public void OnErr(int err, string errMess)
    {
        // Error details are ignored. The dialog shows the reset placeholders.
        ReadyShow();
    }

    /// <summary>
    /// Pulse value driven by AlphaExpire and published through NotifyProperty to bound elements.
    /// </summary>
    private float _alPhaValue;
    public float AlPhaValue
    {
        get { return _alPhaValue; }
        set
        {
            _alPhaValue = value;
            NotifyProperty("AlPhaValue", value);
        }
    }

    /// <summary>
    /// One cycle tweens 0 to 1 over 0.6 s and waits 1.3 s. It then tweens 1 to 0 over 0.6 s, waits
    /// 0.5 s, and restarts itself by name. The loop therefore repeats every 1.8 s until AfterHide
    /// stops it.
    /// </summary>
    private IEnumerator AlphaExpire()
    {
        LeanTween.value(gameObject, 0, 1, 0.6f).setOnUpdate(UpdateValue);
        yield return new WaitForSeconds(1.3f);
        LeanTween.value(gameObject, 1, 0, 0.6f).setOnUpdate(UpdateValue); ;
        yield return new WaitForSeconds(0.5f);
        StartCoroutine("AlphaExpire");
    }

    /// <summary>
    /// LeanTween update callback. It pushes each interpolated value through the property so that
    /// bindings are notified.
    /// </summary>
    void UpdateValue(float val)
    {
        AlPhaValue = val;
    }
}
