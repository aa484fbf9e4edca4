/*
 * Loads the UserGuild scout entries returned by GuildService.GetUserScout into listGuildScout for
 * data binding, and lets the user deny them all at once. BeforeShow starts the request. Either
 * callback then refills or clears the list, sets ShowDenyAllButton from whether any entries
 * arrived, marks the scene ready and hides the loading indicator. Deny-all shows a confirm dialog
 * first, then sends a copy of the list to GuildService.DenyScouts, and on success loads the list
 * again from the server.
 */
using System.Collections.Generic;
using Foundation.Databinding.Model;
using AppData;
using UnityEngine;

public class SceneListGuildScoutViewModel : SceneContext
{
    /// <summary>
    /// Returned by IsReadyShow; it is set true only by one of the two load callbacks, so the scene
    /// can wait for the list.
    /// </summary>
    private bool _isReadyShow = false;

    private bool _showDenyAllButton;

    public ObservableCollection<UserGuild> listGuildScout = new ObservableCollection<UserGuild>();
    private GuildService guildService = SF.Get<GuildService>();

    public override bool IsReadyShow
    {
        get { return _isReadyShow; }
    }

    public bool ShowDenyAllButton
    {
        get { return _showDenyAllButton; }
        set
        {
            _showDenyAllButton = value;
            NotifyProperty("ShowDenyAllButton", _showDenyAllButton);
        }
    }

    protected override FooterButtonType ActiveFooterButton
    {
        get { return FooterButtonType.HOME; }
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        LoadData();
        _isReadyShow = false;
    }

    public void LoadData(params object[] args)
    {
        Debug.Log("LoadData Guild");
        guildService.GetUserScout(OnGetGuildScoutComplete, OnGetGuildScoutError);
    }

    /// <summary>
    /// The list is cleared first, so a reload after deny-all replaces the old entries instead of
    /// appending to them.
    /// </summary>
    public void OnGetGuildScoutComplete(List<UserGuild> list)
    {
        listGuildScout.Clear();
        if (list.Count == 0)
        {
            ShowDenyAllButton = false;
        }
        else
        {
            ShowDenyAllButton = true;
            foreach (var userGuild in list)
            {
                listGuildScout.Add(userGuild);
            }
        }

        _isReadyShow = true;
        SceneManager.Instance.HideLoading();
    }

    public void OnGetGuildScoutError(int errorCode, string message)
    {
        SceneManager.Instance.HideLoading();
        listGuildScout.Clear();
        SceneManager.Instance.ShowApiError(errorCode);
        ShowDenyAllButton = false;
        _isReadyShow = true;
        Debug.Log("LoadData Guild Error");
    }

    public void OnClickDenyAllGuildScout()
    {
        // Matches the bound button state, so nothing is sent when the list came back empty or
        // failed to load.
        if (!ShowDenyAllButton) return;
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CONFIRM_CANCEL_DENY_SCOUT,
            DialogContext.CreateCallBacks(OnConfirmDenyAllClick), GameDefine.GUILD_DENY_ALL_GUILD_SCOUT);
    }

    public void OnConfirmDenyAllClick(params object[] args)
    {
        SceneManager.Instance.ShowLoading(true, true);
        // The observable collection is copied into a plain List for the service call.
        List<UserGuild> list = new List<UserGuild>();
        foreach (var userGuild in listGuildScout)
        {
            list.Add(userGuild);
        }

        guildService.DenyScouts(list, OnDenyAllSuccessCallback, OnDenyAllErrorCallback);
    }

    void OnDenyAllSuccessCallback()
    {
        LoadData();
    }

    /// <summary>
    /// Only the loading indicator is hidden here; the list keeps its entries, so deny-all can be
    /// tried again.
    /// </summary>
    void OnDenyAllErrorCallback(int errorCode, string message)
    {
        SceneManager.Instance.ShowApiError(errorCode);
        SceneManager.Instance.HideLoading();
    }
}
