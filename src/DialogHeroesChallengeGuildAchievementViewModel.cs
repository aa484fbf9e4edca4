/*
 * Runs a dialog that shows a guild's Heroes Challenge results for two seasons. PassParams clears
 * every child view and shows the loading overlay. When it gets a GuildInfoCommon with a guild id,
 * it asks HeroesChallengeService for that guild's achievements. GetResult or OnErr then calls
 * ReadyShow, which flips IsReadyShow and hides the overlay. GetResult fills the header text, the
 * upper summary and listCurrentSession from the first entry, and the lower summary and
 * listAchievement from the second. While the dialog is visible, AlphaExpire keeps pulsing
 * AlPhaValue between 0 and 1.
 */
using Foundation.Databinding.View;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class DialogHeroesChallengeGuildAchievementViewModel : DialogContext
{
    private bool _isMySelf;
    private bool _isCurrentSession;

    private string _guildName;
    private string _guildIconId;
    private string _guildMember;
    private string _guildRanking;
    private string _guildScore;
    private string _currentSession;

    /// <summary>
    /// Per-area rows in fire, water, tree, light, dark order. GetResult writes to indexes 0 to 4
    /// directly, so each list needs at least five entries. ResetData clears however many entries
    /// there are.
    /// </summary>
    public List<BattleHistoryView> listCurrentSession;
    public List<BattleHistoryView> listAchievement;
    /// <summary>
    /// Summary views filled from the first and the second result entry respectively.
    /// </summary>
    public GuildRankingAchievementView currentGuildRankingAchievement;
    public GuildRankingAchievementView achievementGuildRankingAchievement;
    public Scrollbar scrollbar;

    /// <summary>
    /// False from PassParams until ReadyShow runs, and exposed through IsReadyShow.
    /// </summary>
    private bool _isReadyShow;

    /// <summary>
    /// The guild passed to PassParams. Its id drives the request. GetResult falls back to its name,
    /// icon and member counts when the service returns no entries.
    /// </summary>
    private AppData.GuildInfoCommon GuildRankingInfo;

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

    public string GuildName
    {
        get { return _guildName; }
        set
        {
            _guildName = value;
            NotifyProperty("GuildName", value);
        }
    }

    public string GuildIconId
    {
        get { return _guildIconId; }
        set
        {
            _guildIconId = value;
            NotifyProperty("GuildIconId", value);
        }
    }

    public string GuildMember
    {
        get { return _guildMember; }
        set
        {
            _guildMember = value;
            NotifyProperty("GuildMember", _guildMember);
        }
    }

    public string GuildRanking
    {
        get { return _guildRanking; }
        set
        {
            _guildRanking = value;
            NotifyProperty("GuildRanking", _guildRanking);
        }
    }

    public string GuildScore
    {
        get { return _guildScore; }
        set
        {
            _guildScore = value;
            NotifyProperty("GuildScore", _guildScore);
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

    public override bool IsReadyShow
    {
        get
        {
            return _isReadyShow;
        }
    }

    /// <summary>
    /// The reset and the loading overlay come before the request, so values from a previous opening
    /// are cleared first. Every path ends in ReadyShow, either here or through GetResult or OnErr.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        GuildRankingInfo = null;
        _isReadyShow = false;
        SceneManager.Instance.ShowLoading(true, true);

        ResetData();

        IsMySelf = false;
        IsCurrentSession = false;

        // Placeholder season label until GetResult replaces it.
        CurrentSession = string.Format(GameDefine.HEROES_CHALLENGE, GameDefine.NONE_FIELD);


        // Only a single argument is read. It is cast directly, so any other type in args[0] throws
        // InvalidCastException.
        if (args != null && args.Length == 1)
        {
            GuildRankingInfo = (AppData.GuildInfoCommon)args[0];
        }

        // With no guild or an empty id, no request is made, and the dialog becomes ready showing
        // the reset placeholders.
        if (GuildRankingInfo != null && !string.IsNullOrEmpty(GuildRankingInfo.GuildId))
        {
            SF.Get<HeroesChallengeService>().GetGuildAchievement(GuildRankingInfo.GuildId,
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
    /// Passing empty names, zero ranks and scores, no team and NONE makes every child show
    /// NONE_FIELD ranks and names with a score of 0. NONE leaves the children's icons unchanged.
    /// </summary>
    public void ResetData()
    {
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
    /// list[0] fills the upper section and list[1], if present, fills the lower one; any later
    /// entries are ignored. A null or empty list falls back to the header data of GuildRankingInfo.
    /// That field is non-null here because the request is sent only when it is set.
    /// </summary>
    public void GetResult(List<AppData.GuildHeroChallengeAchievement> list)
    {
        if (list != null && list.Count > 0)
        {
            // The whole upper section depends on this guild info. When it is null, only the lower
            // section can be filled.
            AppData.GuildInfoCommon guildInfo = list[0].GuildInfo;
            if (guildInfo != null)
            {
                AppData.UserGuild userGuild = SF.Get<GuildService>().GetMyGuildInData();
                // IsMySelf becomes true only when the player's own guild id equals this guild's
                // id. Otherwise it keeps the false set in PassParams.
                if (userGuild != null && userGuild.Id == guildInfo.GuildId)
                {
                    IsMySelf = true;
                }

                AppData.MasterHeroesChallenge currentMaster = SF.Get<HeroesChallengeService>().GetCurrentSeason();
                if (currentMaster != null)
                {
                    // If no current season is found, IsCurrentSession keeps the false set in
                    // PassParams.
                    IsCurrentSession = currentMaster.Id == list[0].SeasonId;
                }

                // The label uses the season title when the challenge is known locally. Otherwise
                // it falls back to the generic format with SeasonId.
                AppData.UserHeroesChallenge user = SF.Get<HeroesChallengeService>().FindById(list[0].SeasonId);
                if (user != null && user.MasterHeroesChallenge != null)
                {
                    CurrentSession = string.Format(GameDefine.HEROES_CHALLENGE_NAME, user.MasterHeroesChallenge.Title);
                }
                else
                {
                    CurrentSession = string.Format(GameDefine.HEROES_CHALLENGE, list[0].SeasonId);
                }
                GuildName = guildInfo.GuildName;
                // A rank of 0 or less shows NONE_FIELD. The score is joined to "Pt" without the
                // size tag that the child views' unitScore carries. For example, rank 4 and a
                // summed score of 5200 give "4" plus the ranking suffix and "5200Pt".
                GuildRanking = (list[0].GuildRank > 0 ? list[0].GuildRank.ToString() : GameDefine.NONE_FIELD) + "<size=20>位";
                GuildScore = list[0].SumScoreGuild()+"Pt";
                GuildIconId = guildInfo.MarkIconId;
                GuildMember = string.Format(GameDefine.GUILD_MEMBER_FORMAT, guildInfo.CurrentNumMember, guildInfo.MaxMember);
               
                // The fourth argument, the rank inside the guild, is 0, so that field shows
                // NONE_FIELD in the guild view.
                currentGuildRankingAchievement.UpdateData(guildInfo.GuildName, list[0].GuildRank, list[0].SumScoreGuild(), 0);

                // Each detail entry goes to the row for its area attribute: FIRE 0, WATER 1, TREE
                // 2, LIGHT 3, DARK 4. Entries without a UserArea, or with any other attribute, are
                // skipped. A repeated attribute overwrites the earlier row. No team is passed, so
                // guild rows never show monsters, and NONE leaves each row's icon sprite
                // unchanged.
                if (list[0].GuildDetailList != null && list[0].GuildDetailList.Count > 0)
                {
                    for (int i = 0; i < list[0].GuildDetailList.Count; i++)
                    {
                        AppData.RankingDetailArea  userHeroChallengeAchievementScore = list[0].GuildDetailList[i];
                        if (userHeroChallengeAchievementScore.UserArea != null)
                        {
                            switch (userHeroChallengeAchievementScore.UserArea.AreaAttribute)
                            {
                                case AttributeTypeEnum.FIRE:
                                    listCurrentSession[0].UpdateData(userHeroChallengeAchievementScore.Ranking,
                                                                    userHeroChallengeAchievementScore.Score, null,
                                                                    AttributeTypeEnum.NONE);
                                    break;
                                case AttributeTypeEnum.WATER:
                                    listCurrentSession[1].UpdateData(userHeroChallengeAchievementScore.Ranking,
                                                                    userHeroChallengeAchievementScore.Score, null,
                                                                    AttributeTypeEnum.NONE);
                                    break;
                                case AttributeTypeEnum.TREE:
                                    listCurrentSession[2].UpdateData(userHeroChallengeAchievementScore.Ranking,
                                                                    userHeroChallengeAchievementScore.Score, null,
                                                                    AttributeTypeEnum.NONE);
                                    break;
                                case AttributeTypeEnum.LIGHT:
                                    listCurrentSession[3].UpdateData(userHeroChallengeAchievementScore.Ranking,
                                                                    userHeroChallengeAchievementScore.Score, null,
                                                                    AttributeTypeEnum.NONE);
                                    break;
                                case AttributeTypeEnum.DARK:
                                     listCurrentSession[4].UpdateData(userHeroChallengeAchievementScore.Ranking,
                                                                    userHeroChallengeAchievementScore.Score, null,
                                                                    AttributeTypeEnum.NONE);
                                    break;
                            }
                        }
                    }
                }
            }

            // The lower section repeats the upper one for list[1]. It sets no header text and no
            // flags, and it is filled even when list[0] had no guild info.
            if (list.Count > 1)
            {
                AppData.GuildInfoCommon guildInfo1 = list[1].GuildInfo;

                if (guildInfo1 != null)
                {
                    // The in-guild rank is again 0 here.
                    achievementGuildRankingAchievement.UpdateData(guildInfo1.GuildName, list[1].GuildRank, list[1].SumScoreGuild(), 0);

                    if (list[1].GuildDetailList != null && list[1].GuildDetailList.Count > 0)
                    {
                        for (int i = 0; i < list[1].GuildDetailList.Count; i++)
                        {
                            AppData.RankingDetailArea userHeroChallengeAchievementScore = list[1].GuildDetailList[i];
                            if (userHeroChallengeAchievementScore.UserArea != null)
                            {
                                switch (userHeroChallengeAchievementScore.UserArea.AreaAttribute)
                                {
                                    case AttributeTypeEnum.FIRE:
                                        listAchievement[0].UpdateData(userHeroChallengeAchievementScore.Ranking,
                                                                        userHeroChallengeAchievementScore.Score, null,
                                                                        AttributeTypeEnum.NONE);
                                        break;
                                    case AttributeTypeEnum.WATER:
                                        listAchievement[1].UpdateData(userHeroChallengeAchievementScore.Ranking,
                                                                        userHeroChallengeAchievementScore.Score, null,
                                                                        AttributeTypeEnum.NONE);
                                        break;
                                    case AttributeTypeEnum.TREE:
                                        listAchievement[2].UpdateData(userHeroChallengeAchievementScore.Ranking,
                                                                        userHeroChallengeAchievementScore.Score, null,
                                                                        AttributeTypeEnum.NONE);
                                        break;
                                    case AttributeTypeEnum.LIGHT:
                                        listAchievement[3].UpdateData(userHeroChallengeAchievementScore.Ranking,
                                                                        userHeroChallengeAchievementScore.Score, null,
                                                                        AttributeTypeEnum.NONE);
                                        break;
                                    case AttributeTypeEnum.DARK:
                                        listAchievement[4].UpdateData(userHeroChallengeAchievementScore.Ranking,
                                                                        userHeroChallengeAchievementScore.Score, null,
                                                                        AttributeTypeEnum.NONE);
                                        break;
                                }
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // Empty result: shows the guild from the arguments with no rank and a score of 0.
            GuildName = GuildRankingInfo.GuildName;
            GuildRanking = GameDefine.NONE_FIELD + "<size=20>位";
            GuildScore = 0 + "Pt";
            GuildIconId = GuildRankingInfo.MarkIconId;
            GuildMember = string.Format(GameDefine.GUILD_MEMBER_FORMAT, GuildRankingInfo.CurrentNumMember, GuildRankingInfo.MaxMember);
        }
        ReadyShow();
    }

    /// <summary>
    /// The error code and message are not used. The dialog simply becomes ready with the values set
    /// by ResetData and PassParams.
    /// </summary>
    public void OnErr(int err, string errMess)
    {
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
    /// 0.5 s, and starts a fresh copy of itself by name. Each cycle therefore takes 1.8 s and
    /// repeats until AfterHide stops it.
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
    /// LeanTween update callback. It routes each interpolated value through the property so that
    /// NotifyProperty fires on every tween update.
    /// </summary>
    void UpdateValue(float val)
    {
        AlPhaValue = val;
    }
}
