/*
 * Loads the users returned by GuildService.GetGuildScout into listUserScout for binding, and
 * cancels all of them at once after a confirm dialog. BeforeShow clears the ready flag and starts
 * the request. Either callback refills or clears the list, sets ShowDenyAllButton from whether any
 * entries arrived, marks the scene ready and hides loading. After a bulk cancel succeeds, LoadData
 * refreshes the list. Each UserScoutItemController row calls the same LoadData after cancelling a
 * single user.
 */
using System.Collections.Generic;
using Foundation.Databinding.Model;
using AppData;

public class SceneListUserScoutViewModel : SceneContext
{
    private bool _isReadyShow = false;

    private bool _showDenyAllButton;

    public ObservableCollection<UserInfoCommon> listUserScout = new ObservableCollection<UserInfoCommon>();

    private GuildService guildService = SF.Get<GuildService>();

    protected override FooterButtonType ActiveFooterButton
    {
        get { return FooterButtonType.HOME; }
    }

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

    public override void BeforeShow()
    {
        base.BeforeShow();
        // The flag is cleared before LoadData, so IsReadyShow reads false until a callback sets it
        // again.
        _isReadyShow = false;
        LoadData();
    }

    /// <summary>
    /// The args are ignored, which lets LoadData serve as a plain refresh for this class and for
    /// the item rows.
    /// </summary>
    public void LoadData(params object[] args)
    {
        UnityEngine.Debug.Log("Load data");
        guildService.GetGuildScout(OnLoadListUserScoutListComplete, OnLoadListUserScoutError);
    }

    /// <summary>
    /// The list is cleared before refilling, so a refresh after a cancel replaces the rows instead
    /// of adding duplicates.
    /// </summary>
    private void OnLoadListUserScoutListComplete(List<UserInfoCommon> list)
    {
        listUserScout.Clear();
        if (list.Count == 0)
        {
            ShowDenyAllButton = false;
        }
        else
        {
            foreach (var user in list)
            {
                listUserScout.Add(user);
            }

            ShowDenyAllButton = true;
        }

        UnityEngine.Debug.Log("Load data complete");
        _isReadyShow = true;
        SceneManager.Instance.HideLoading();
    }

    /// <summary>
    /// On error the list is emptied and the button hidden, and the scene is still marked ready so
    /// it can show.
    /// </summary>
    private void OnLoadListUserScoutError(int errorCode, string message)
    {
        SceneManager.Instance.ShowApiError(errorCode);
        SceneManager.Instance.HideLoading();
        listUserScout.Clear();
        ShowDenyAllButton = false;
        _isReadyShow = true;
        UnityEngine.Debug.Log(string.Format("On load list user scout error: {0}__{1}", errorCode, message));
    }

    public void OnClickCancelAllScout()
    {
        // Matches the bound button state, so no dialog opens when there is nothing to cancel.
        if (!ShowDenyAllButton) return;
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CONFIRM_CANCEL_DENY_SCOUT,
            DialogContext.CreateCallBacks(OnConfirmCancelAllClick), GameDefine.GUILD_CANCEL_ALL_USER_SCOUT);
    }

    public void OnConfirmCancelAllClick(params object[] args)
    {
        SceneManager.Instance.ShowLoading(true, true);
        // The bound collection is copied into a plain List for CancelScoutUsers.
        List<UserInfoCommon> list = new List<UserInfoCommon>();
        foreach (var userInfoCommon in listUserScout)
        {
            list.Add(userInfoCommon);
        }

        guildService.CancelScoutUsers(list, OnCancelAllSuccessCallback, OnCancelAllErrorCallback);
    }

    void OnCancelAllSuccessCallback()
    {
        LoadData();
    }

    /// <summary>
    /// The list is left unchanged on failure, so the cancel can be tried again.
    /// </summary>
    void OnCancelAllErrorCallback(int errorCode, string message)
    {
        SceneManager.Instance.ShowApiError(errorCode);
        SceneManager.Instance.HideLoading();
    }
}
