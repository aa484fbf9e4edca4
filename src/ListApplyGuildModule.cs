/*
 * Shows the guilds the user has applied to, together with a count against the allowed limit.
 * OnApplyGuildTab sizes the scroll area, clears the observable list and reads the limit from guild
 * config. It then shows a loading overlay and asks GuildService for the list. On success, a
 * coroutine adds one guild per frame and hides the overlay when done, while RequestInfo shows
 * "count/limit". On failure, RequestInfo shows "0/limit" and the overlay is hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ListApplyGuildModule : BaseContext
{
    private GuildService guildService = SF.Get<GuildService>();
    private AppData.GuildConfig guildConfig = SF.Get<MasterAppSettingService>().GetConfig<AppData.GuildConfig>();
    //VIEW MODEL VAR
    public Foundation.Databinding.Model.ObservableCollection<AppData.UserGuild> lstApplyGuild = new Foundation.Databinding.Model.ObservableCollection<AppData.UserGuild>();
    public SceneNoneGuildViewModel mainController;
    public RectTransform scrollRectMain;

    private string _requestInfo = string.Empty;
    /// <summary>
    /// Limit on concurrent applications; it stays 1 when no guild config is available.
    /// </summary>
    private int RequestSetting = 1;
    private Vector2 sizeScrollMain = Vector2.zero;

    public string RequestInfo
    {
        get
        {
            return _requestInfo;
        }
        set
        {
            _requestInfo = value;
            NotifyProperty("RequestInfo", value);
        }
    }

    protected override void Awake()
    {
        base.Awake();
    }

    public void OnApplyGuildTab()
    {
        // Base size is 640 by 635; with a banner the height drops by BANNER_HEIGHT, so a banner
        // height of 100 would give 640 by 535.
        sizeScrollMain = new Vector2(640f, 635f);
        if (mainController != null && mainController.IsHaveBanner)
        {
            sizeScrollMain = new Vector2(sizeScrollMain.x, sizeScrollMain.y - mainController.BANNER_HEIGHT);
        }

        // InitData only appends, so clearing first keeps entries from an earlier visit from
        // showing twice.
        ResetTab();
        scrollRectMain.sizeDelta = sizeScrollMain;
        if (guildConfig != null)
        {
            RequestSetting = guildConfig.ApplyGuildConcurrentNum;
        }
        CallApiGuildRequesting();
    }

    private void CallApiGuildRequesting()
    {
        SceneManager.Instance.ShowLoading(true, true);
        guildService.ListGuildRequesting(StartInitData, GetListRequestingFail);
    }

    private void StartInitData(List<AppData.UserGuild> lstGuild)
    {
        StartCoroutine(InitData(lstGuild));
        // Set at once from the full result, before the coroutine has added any items; 3 guilds
        // with a limit of 5 gives "3/5".
        RequestInfo = string.Format("{0}/{1}", lstGuild.Count, RequestSetting);
    }

    private IEnumerator InitData(List<AppData.UserGuild> lstGuild)
    {
        for (int i = 0; i < lstGuild.Count; i++)
        {
            lstApplyGuild.Add(lstGuild[i]);
            // Yields one frame per item to spread the adds; an empty list skips the loop and hides
            // loading at once.
            yield return null;
        }
        SceneManager.Instance.HideLoading();
    }

    private void ResetTab()
    {
        lstApplyGuild.Clear();
    }

    private void GetListRequestingFail(int error, string msg)
    {
        RequestInfo = string.Format("{0}/{1}", 0, RequestSetting);

        SceneManager.Instance.HideLoading();
    }
}
