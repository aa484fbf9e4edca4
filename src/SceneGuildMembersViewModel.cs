/*
 * Shows the guild member list together with check-in counts. LoadData fetches the members from
 * GuildService, and LoadDataAction puts the signed-in user first, followed by the other members
 * sorted, adding one row per frame to listGuildMembers for binding. The scroll offset is kept in
 * localY across hides and restored after loading. IsReadyShow turns true when a load path ends.
 * Join requests returned with the members are not used.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Foundation.Databinding.Model;
using Foundation.Databinding.View;
using UnityEngine;
using UnityEngine.UI;


public class SceneGuildMembersViewModel : SceneContext
{

    #region Properties

    public ObservableCollection<AppData.UserGuildMember> listGuildMembers = new ObservableCollection<AppData.UserGuildMember>();

    string _content;
    public string Content
    {
        set
        {
            _content = value;
            NotifyProperty("Content", _content);
        }
        get
        {
            return _content;
        }
    }
    string _guildAmoMembers;
    public string GuildAmoMembers
    {
        set
        {
            _guildAmoMembers = value;
            NotifyProperty("GuildAmoMembers", _guildAmoMembers);
        }
        get
        {
            return _guildAmoMembers;
        }
    }

    public RectTransform scrollView;
    public ScrollRectThreshold ScrollRectThreshold;
    /// <summary>
    /// Saved vertical scroll offset; PassParams with any arguments resets it to 0.
    /// </summary>
    public float localY = 0;

    private AppData.UserGuild userGuild;
    /// <summary>
    /// The signed-in user's record from the last load, or null when not found. It is only reset
    /// when the member list is non-empty.
    /// </summary>
    public AppData.UserGuildMember myself;

    bool _isReadyShow;
    public override bool IsReadyShow
    {
        get
        {
            return _isReadyShow;
        }
    }


    #endregion

    #region Override

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        if (args != null)
        {
            if (args.Length > 0)
            {
                localY = 0;
            }
        }
    }

    public override void BeforeShow()
    {
        base.BeforeShow();

        _isReadyShow = false;
        LoadData();
    }

    /// <summary>
    /// Saves the scroll offset, records the view time through GuildService, and empties the rows so
    /// the next show rebuilds them.
    /// </summary>
    public override void AfterHide()
    {
        base.AfterHide();
        localY = scrollView.anchoredPosition.y;
        SF.Get<GuildService>().SetLastTimeSeeNewMember();
        listGuildMembers.Clear();
    }

    #endregion

    public void LoadData()
    {
        userGuild = SF.Get<GuildService>().GetMyGuildInData();

        if (userGuild != null)
        {
            // Fills the GUILD_CHECK_IN format with yesterday's and today's check-in counts.
            Content = string.Format(GameDefine.GUILD_CHECK_IN, userGuild.YesterdayCheckin, userGuild.TodayCheckin);
            SceneManager.Instance.ShowLoading(true, true);
            SF.Get<GuildService>().ListGuildMember(userGuild.GuildId, OnGetMembersComplete, OnGetMembersErr);
        }
        else
        {
            SceneManager.Instance.ShowMessageDialog(" ", GameDefine.KICK_GUILD_MESSAGE, (args) =>
            {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_NONE_GUILD);
            });
            _isReadyShow = true;
        }
    }

    private void OnGetMembersComplete(List<AppData.UserGuildMember> list, List<AppData.UserGuildMemberRequest> listRequest)
    {
        StartCoroutine(LoadDataAction(list, listRequest));
    }

    /// <summary>
    /// When the member list is null or empty, every step through the sorting is skipped, leaving
    /// the count text unchanged and the rows empty.
    /// </summary>
    IEnumerator LoadDataAction(List<AppData.UserGuildMember> list, List<AppData.UserGuildMemberRequest> listRequest)
    {
        listGuildMembers.Clear();
        if (list != null && list.Count > 0)
        {
            GuildAmoMembers = list.Count.ToString() + "/" + SF.Get<GuildService>().MaxGuildMemberUI(userGuild.IsNewbieGuild).ToString();
            myself = null;
            AppData.UserInfo userinfo = SF.Get<UserInfoService>().FindOne();
            if (userinfo != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].UserId == userinfo.Id)
                    {
                        myself = list[i];
                        break;
                    }
                }
            }

            if (myself != null)
            {
                // Removing the user from the received list before sorting keeps that user from
                // appearing twice.
                list.Remove(myself);
                yield return 0;
                listGuildMembers.Add(myself);
                yield return 0;
            }

            // Ascending GuildMemberNew, then the most recent LastPlayDate first, collected into a
            // new list.
            list = list.OrderBy(s => s.GuildMemberNew)
                       .ThenByDescending(s => s.UserInfo.LastPlayDate)
                       .ToList();
            yield return 0;

            if (list != null && list.Count > 0)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    listGuildMembers.Add(list[i]);
                    yield return 0;
                }
            }
            yield return 0;
        }

        if (ScrollRectThreshold != null)
        {
            ScrollRectThreshold.StopMovement();
        }
        yield return 0;
        // The saved offset is only restored when there are more than five rows; with five or
        // fewer, the list starts at the top.
        scrollView.anchoredPosition = new Vector2(0.0f, listGuildMembers.Count > 5 ? localY : 0.0f);
        SceneManager.Instance.HideLoading();
        _isReadyShow = true;
    }

    //Info
    public void OnClickInfo(GuildMemberViewModel GuildMemberViewModel)
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_MEMBER_INFO, GuildMemberViewModel.UserGuildMember.UserInfo, userGuild, GuildAmoMembers);
    }

    /// <summary>
    /// Shows the kick dialog only when the user is no longer in a guild; it always ends loading and
    /// marks the screen ready.
    /// </summary>
    private void OnGetMembersErr(int status, string meassge)
    {
        if (!SF.Get<GuildService>().IsInGuild())
            SceneManager.Instance.ShowMessageDialog(" ", GameDefine.KICK_GUILD_MESSAGE, (arg) =>
            {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_NONE_GUILD);
            });
        _isReadyShow = true;
        SceneManager.Instance.HideLoading();
    }


    // click check in reward
    public void OnClickCheckInReward()
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GUILD_CHECK_IN_REWARD, null);
    }
    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.HOME;
        }
    }
}
