/*
 * Guild menu for players without a guild. On each showing it asks GuildService for scout offers
 * and raises IsHasScoutRequest when there are any. Two click handlers open the guild setting scene
 * and the scout list scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Databinding.Model;
using Foundation.Databinding.Components;
using UnityEngine;

public class SceneGuildMenuNonMemberViewModel : SceneContext
{
    #region Members

    private bool _isHasScoutRequest;
    #endregion
    #region Properties

    public SceneGuildMenuNonMemberViewModel()
    {

    } 
    #endregion
    protected override FooterButtonType ActiveFooterButton
    {
        get { return FooterButtonType.HOME; }
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        // Cleared first, so it stays false if the service returns an empty list. No error handler
        // is passed to the request.
        IsHasScoutRequest = false;
        SF.Get<GuildService>().GetUserScout(delegate(List<AppData.UserGuild> list)
        {
            if (list.Count > 0)
            {
                Debug.Log(list.Count);
                IsHasScoutRequest = true;
            }
        }, null);
    }
    /// <summary>
    /// Raised only by the BeforeShow callback, and each change is notified to bound views.
    /// </summary>
    public bool IsHasScoutRequest
    {
        get { return _isHasScoutRequest; }
        set { _isHasScoutRequest = value; NotifyProperty("IsHasScoutRequest", _isHasScoutRequest); }
    }
    
    /// <summary>
    /// Onclick create gudild button
    /// </summary>
    public void OnClickGuildSetting()
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_SETTING_NON_MEMBER);
    }

    public void OnClickScoutList()
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_LIST_GUILD_SCOUT);
    }
}
