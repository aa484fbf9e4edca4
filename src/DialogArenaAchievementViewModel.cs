/*
 * Shows a player's arena record for the current season, two earlier seasons and their best
 * ranking. PassParams reads an ArenaRanking and fills the profile and guild fields: from local
 * services when viewing yourself, and from the ranking's user info otherwise. It then requests
 * achievements for up to three recent seasons. The reply goes through OnGetUserAchievementComplete
 * into a coroutine that builds each ArenaAchievement a frame apart and sets the panel flags.
 * IsReadyShow holds the dialog back until that coroutine ends, or until PassParams returns without
 * a request, and a looping coroutine pulses AlPhaValue while the dialog is shown.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Arena;

public class DialogArenaAchievementViewModel : DialogContext
{
    #region Property
    /// <summary>
    /// Each property setter in this region stores the value and calls NotifyProperty with the
    /// property's own name, so bound views refresh. The four achievement slots are the current
    /// season, the previous one, the one before that, and the best record.
    /// </summary>
    Arena.ArenaAchievement _currentArenaAchievement;
    public Arena.ArenaAchievement CurrentArenaAchievement
    {
        get
        {
            return this._currentArenaAchievement;
        }
        set
        {
            this._currentArenaAchievement = value;
            NotifyProperty("CurrentArenaAchievement", value);
        }
    }
    Arena.ArenaAchievement _old1arenaAchievement;
    public Arena.ArenaAchievement Old1arenaAchievement
    {
        get
        {
            return this._old1arenaAchievement;
        }
        set
        {
            this._old1arenaAchievement = value;
            NotifyProperty("Old1arenaAchievement", value);
        }
    }
    Arena.ArenaAchievement _old2arenaAchievement;
    public Arena.ArenaAchievement Old2arenaAchievement
    {
        get
        {
            return this._old2arenaAchievement;
        }
        set
        {
            this._old2arenaAchievement = value;
            NotifyProperty("Old2arenaAchievement", value);
        }
    }
    Arena.ArenaAchievement _hightArenaAchievement;
    public Arena.ArenaAchievement HightArenaAchievement
    {
        get
        {
            return this._hightArenaAchievement;
        }
        set
        {
            this._hightArenaAchievement = value;
            NotifyProperty("HightArenaAchievement", value);
        }
    }

    bool _isMySelf;
    public bool IsMySelf
    {
        get
        {
            return this._isMySelf;
        }
        set
        {
            this._isMySelf = value;
            NotifyProperty("IsMySelf", value);
        }
    }

    bool _isCurrentSession;
    public bool IsCurrentSession
    {
        get
        {
            return this._isCurrentSession;
        }
        set
        {
            this._isCurrentSession = value;
            NotifyProperty("IsCurrentSession", value);
        }
    }

    AppData.UserInfoCommon _userInfoCommon;
    public AppData.UserInfoCommon UserInfoCommon
    {
        get
        {
            return this._userInfoCommon;
        }
        set
        {
            this._userInfoCommon = value;
            NotifyProperty("UserInfoCommon", value);
        }
    }

    /// <summary>
    /// This is driven from 0 to 1 and back by the AlphaExpire tweens, and binding pushes every
    /// tween step to the view.
    /// </summary>
    float _alPhaValue = 0;
    public float AlPhaValue
    {
        get
        {
            return this._alPhaValue;
        }
        set
        {
            this._alPhaValue = value;
            NotifyProperty("AlPhaValue", value);
        }
    }

    #endregion

    /// <summary>
    /// This is set to 1 on every PassParams, so each opening starts from the same scroll position.
    /// </summary>
    public Scrollbar scrollbar;

    #region BasicMethod

    public DialogArenaAchievementViewModel() : base()
    {
    }


    /// <summary>
    /// One cycle fades up for 0.6 s, waits 1.3 s from the start, fades down, then waits 0.5 s,
    /// about 1.8 s in all. It restarts itself by name so that StopCoroutine("AlphaExpire") in
    /// AfterHide can end the loop.
    /// </summary>
    IEnumerator AlphaExpire()
    {
        LeanTween.value(gameObject, 0, 1, 0.6f).setOnUpdate(UpdateValue);
        yield return new WaitForSeconds(1.3f);
        LeanTween.value(gameObject, 1, 0, 0.6f).setOnUpdate(UpdateValue);
        yield return new WaitForSeconds(0.5f);
        StartCoroutine("AlphaExpire");
    }

    void UpdateValue(float val)
    {
        AlPhaValue = val;
    }

    /// <summary>
    /// IsShowSub1 and IsShowSub2 turn on when the reply has a second or third entry. IsShowSub3
    /// turns on when there is a best record to show.
    /// </summary>
    bool _isShowSub1;
    public bool IsShowSub1
    {
        get
        {
            return this._isShowSub1;
        }
        set
        {
            this._isShowSub1 = value;
            NotifyProperty("IsShowSub1", value);
        }
    }
    bool _isShowSub2;
    public bool IsShowSub2
    {
        get
        {
            return this._isShowSub2;
        }
        set
        {
            this._isShowSub2 = value;
            NotifyProperty("IsShowSub2", value);
        }
    }
    bool _isShowSub3;
    public bool IsShowSub3
    {
        get
        {
            return this._isShowSub3;
        }
        set
        {
            this._isShowSub3 = value;
            NotifyProperty("IsShowSub3", value);
        }
    }

    /// <summary>
    /// For yourself this comes from UserInfoService, and for others from the ranking's user info.
    /// </summary>
    string _userIconClass;
    public string UserIconClass
    {
        get
        {
            return this._userIconClass;
        }
        set
        {
            this._userIconClass = value;
            NotifyProperty("UserIconClass", value);
        }
    }

    string _guildName;
    public string GuildName
    {
        get
        {
            return this._guildName;
        }
        set
        {
            this._guildName = value;
            NotifyProperty("GuildName", value);
        }
    }
    string _guildIconId;
    public string GuildIconId
    {
        get
        {
            return this._guildIconId;
        }
        set
        {
            this._guildIconId = value;
            NotifyProperty("GuildIconId", value);
        }
    }
    bool _sameGuild;
    public bool SameGuild
    {
        get
        {
            return this._sameGuild;
        }
        set
        {
            this._sameGuild = value;
            NotifyProperty("SameGuild", value);
        }
    }

    bool _isGuildMember;
    public bool IsGuildMember
    {
        get
        {
            return this._isGuildMember;
        }
        set
        {
            this._isGuildMember = value;
            NotifyProperty("IsGuildMember", value);
        }
    }

    /// <summary>
    /// Truyền dữ liệu vào trước khi hiển thị
    /// Không gọi global context
    /// </summary>
    /// <param name="args">Arguments.</param>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        scrollbar.value = 1;
        UserInfoCommon = null;
        // The best slot starts as a placeholder, built from a null season with sub 3. It keeps the
        // best-ranking title until the reply replaces it.
        HightArenaAchievement = new Arena.ArenaAchievement(null, 3);
        // Stays false until GetAchievementCompleteAction finishes. If the guard below fails, it
        // is set true at the end of this method.
        _isReadyShow = false;
        if (args != null && args.Length > 0)
        {
            // args[0] must be an AppData.ArenaRanking. Any other type makes this cast throw.
            AppData.ArenaRanking arenaRanking = (AppData.ArenaRanking)args[0];

            UserInfoCommon = arenaRanking.UserInfo;

            // IsMySelf is false when UserInfo is null.
            IsMySelf = UserInfoCommon != null && UserInfoCommon.Id == SF.Get<UserInfoService>().FindOne().Id;

            UserIconClass = UserInfoCommon != null ? UserInfoCommon.ClassIcon : null;

            if (IsMySelf)
            {
                // When viewing yourself, the class icon and guild come from local services rather
                // than the ranking data, and SameGuild is always false.
                UserIconClass = SF.Get<UserInfoService>().FindOne().ClassIconId;
                AppData.UserGuild userGuildInData = SF.Get<GuildService>().GetMyGuildInData();
                SameGuild = false;
                if (userGuildInData != null)
                {
                    IsGuildMember = true;
                    GuildName = userGuildInData.Name;
                    GuildIconId = userGuildInData.MarkIconId;
                }
                else
                {
                    IsGuildMember = false;
                }
            }
            else if (UserInfoCommon != null)
            {
                // Guild fields are copied from the ranking's user info as given. When UserInfo is
                // null, these fields keep the values from the last opening.
                GuildName = UserInfoCommon.GuildName;
                GuildIconId = UserInfoCommon.GuildIconId;
                SameGuild = UserInfoCommon.SameGuild;
                IsGuildMember = UserInfoCommon.IsGuildMember;

            }

            // The reply list is read by position: index 0 is the current season, and indexes 1 and
            // 2 are the earlier ones.
            List<AppData.MasterArenaSeason> listRecentSeason = SF.Get<ArenaService>().GetRecentSeasons(3);

            if (UserInfoCommon != null && listRecentSeason != null && listRecentSeason.Count > 0)
            {
                List<string> listSeasonId = new List<string>();
                for (int i = 0; i < listRecentSeason.Count; i++)
                {
                    listSeasonId.Add(listRecentSeason[i].GetId());
                }

                if (listRecentSeason != null && listRecentSeason.Count > 0)
                {
                    // The loading overlay stays up until GetAchievementCompleteAction calls
                    // HideLoading.
                    SceneManager.Instance.ShowLoading();
                    SF.Get<ArenaService>().GetUserAchievement(UserInfoCommon.Id, listSeasonId, OnGetUserAchievementComplete);
                }

                // Returning here skips the final ready flag, so readiness now depends on the
                // reply.
                return;
            }
        }
        _isReadyShow = true;
    }

    /// <summary>
    /// Placeholders for the three season slots. The current slot uses the isCurrent format, while
    /// the best slot and the IsShowSub flags are left as they were.
    /// </summary>
    void NullAllData()
    {
        CurrentArenaAchievement = new Arena.ArenaAchievement(null, 0, true);
        Old1arenaAchievement = new Arena.ArenaAchievement(null, 1);
        Old2arenaAchievement = new Arena.ArenaAchievement(null, 2);
    }

    override public void BeforeShow()
    {
        base.BeforeShow();

        // The pulse runs only between BeforeShow and AfterHide.
        StartCoroutine("AlphaExpire");
    }
    override public void AfterHide()
    {
        base.AfterHide();
        StopCoroutine("AlphaExpire");
    }


    public void OnGetUserAchievementComplete(List<AppData.ArenaRanking> listUserArenaSeason)
    {
        // The work runs as a coroutine so that building the panels is spread over several frames.
        StartCoroutine(GetAchievementCompleteAction(listUserArenaSeason));
    }

    IEnumerator GetAchievementCompleteAction(List<AppData.ArenaRanking> listUserArenaSeason)
    {
        // An empty or null reply fills the season slots with placeholders, waits one frame, then
        // marks the dialog ready and hides the loading overlay.
        if (listUserArenaSeason == null || listUserArenaSeason.Count == 0)
        {
            NullAllData();
            yield return null;
            _isReadyShow = true;
            SceneManager.Instance.HideLoading();
            yield break;
        }

        if (listUserArenaSeason != null && listUserArenaSeason.Count > 0)
        {
            // The first entry is built as the current panel, with sub 0 and the isCurrent format.
            this.CurrentArenaAchievement = new Arena.ArenaAchievement(listUserArenaSeason[0], 0, true);
            yield return null;
            if (CurrentArenaAchievement.UserArenaSeason != null)
            {
                AppData.MasterArenaSeason s = SF.Get<ArenaService>().GetCurrentSeason(false);
                yield return null;
                // This is true only if the server's current season id equals this record's season
                // id and the service reports battle time.
                IsCurrentSession = s != null && s.Id == CurrentArenaAchievement.UserArenaSeason.SeasonId &&
                    SF.Get<ArenaService>().GetArenaSeasonTime(false) == ArenaSeasonTime.BATTLE_TIME;
            }
            // The panel is rebuilt with the point taken from CurrentRankPoint; for example, 1520
            // becomes "1520Pt". This point replaces the "0Pt" that the constructor sets during
            // statistic time.
            this.CurrentArenaAchievement = new Arena.ArenaAchievement(listUserArenaSeason[0].CurrentRankPoint.ToString() + "Pt", CurrentArenaAchievement);
        }
        else
        {
            IsCurrentSession = false;
            this.CurrentArenaAchievement = new Arena.ArenaAchievement(null, 0, true);
            yield return null;
        }
        yield return null;
        if (listUserArenaSeason != null && listUserArenaSeason.Count > 1)
        {
            IsShowSub1 = true;
            this.Old1arenaAchievement = new Arena.ArenaAchievement(listUserArenaSeason[1], 1);
            yield return null;
        }
        else
        {
            IsShowSub1 = false;
        }
        yield return null;
        if (listUserArenaSeason != null && listUserArenaSeason.Count > 2)
        {
            IsShowSub2 = true;
            this.Old2arenaAchievement = new Arena.ArenaAchievement(listUserArenaSeason[2], 2);
            yield return null;
        }
        else
        {
            IsShowSub2 = false;
        }
        yield return null;

        // UserInfoCommon is not null here, because the request is only sent when it is set.
        AppData.UserArenaSeason BestAchievement = SF.Get<ArenaService>().GetBestAchievement(UserInfoCommon.Id);

        yield return null;
        // The best slot is shown for a positive best rank, or when at least two seasons came back.
        // In the second case BestAchievement may be null, which gives the placeholder row.
        if ((BestAchievement != null && BestAchievement.ArenaRank > 0) || (listUserArenaSeason != null && listUserArenaSeason.Count > 1))
        {
            IsShowSub3 = true;

            this.HightArenaAchievement = new Arena.ArenaAchievement(BestAchievement, 3);

            yield return null;
        }
        else
        {
            IsShowSub3 = false;
        }

        yield return null;
        // This is the only place the reply path marks the dialog ready, after every slot has been
        // set.
        _isReadyShow = true;
        SceneManager.Instance.HideLoading();
    }

    public void OnClickClose()
    {
        DialogCallBack((int)ArenaAchievementDialog.CLOSE);
    }

    /// <summary>
    /// Kiểm tra ready show
    /// Các dữ liệu cơ bản đã có
    /// </summary>
    bool _isReadyShow;
    /// <summary>
    /// The dialog system reads this to decide when the dialog may be shown.
    /// </summary>
    public override bool IsReadyShow
    {
        get
        {
            return _isReadyShow;
        }
    }

    #endregion
}
