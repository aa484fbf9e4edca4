/*
 * Runs the guild search tab. It sizes the result scroll area, takes a guild name from an input
 * dialog and calls GuildService.SearchGuild. Results are added to lstSearchResult one per frame,
 * and each guild the user has already requested is marked. Loading is shown before the request and
 * hidden once results finish adding or the search fails. SceneNoneGuildViewModel calls
 * OnSearchGuildTab whenever this tab is selected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AppData;

using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0162

using Foundation.Databinding.Model;

public class SearchGuildModule : BaseContext
{
    public InputField guildName;
    public int RequestApplyCount;
    public RectTransform scrollRectMain;
    public SceneNoneGuildViewModel mainController;
    GuildService guildService = SF.Get<GuildService>();
    public ObservableCollection<UserGuild> lstSearchResult = new ObservableCollection<UserGuild>();

    private Vector2 sizeScrollMain = Vector2.zero;

    protected override void Awake()
    {
        base.Awake();
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // The name field is cleared each time the module is enabled, so an old query is not shown
        // again.
        guildName.text = string.Empty;
    }

    public void OnSearchGuildTab()
    {
        // Base size is 640 by 435, shortened by the banner when the main scene shows one, e.g. 435
        // - 150 = 285.
        sizeScrollMain = new Vector2(640, 435);
        if(mainController != null && mainController.IsHaveBanner)
            sizeScrollMain = new Vector2(sizeScrollMain.x, sizeScrollMain.y - mainController.BANNER_HEIGHT);
        ResetTab();
        scrollRectMain.sizeDelta = sizeScrollMain;
    }

    private void StartInitData(List<UserGuild> lstGuild, int requestCount, List<string> listRequests)
    {
        // The request count comes from the search callback and is stored before the results are
        // added.
        RequestApplyCount = requestCount;
        StartCoroutine(InitData(lstGuild, listRequests));
    }

    /// <summary>
    /// One guild is added per frame instead of all in one frame; IsRequestGuild is true when the
    /// guild id appears in listRequests.
    /// </summary>
    IEnumerator InitData(List<UserGuild> lstGuild, List<string> listRequests)
    {
        for (int i = 0; i < lstGuild.Count; i++)
        {
            lstGuild[i].IsRequestGuild = listRequests.Contains(lstGuild[i].GuildId);

            lstSearchResult.Add(lstGuild[i]);
            yield return null;
        }

        // An empty result shows the no-result message before loading is hidden.
        if (lstGuild.Count <= 0)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE, null, " ", GameDefine.SEARCH_GUILD_NO_RESULT);
        }

        SceneManager.Instance.HideLoading();
    }

    private void ResetTab()
    {
        lstSearchResult.Clear();
        RequestApplyCount = 0;
    }

    public void InputGuildName(params object[] args)
    {
        guildName.text = args[0].ToString();
    }

    public void OnClickSearch()
    {
        lstSearchResult.Clear();

        // The results are cleared first; an empty name then stops here, so no request is sent and
        // no loading is shown.
        if (!string.IsNullOrEmpty(guildName.text))
        {
            SceneManager.Instance.ShowLoading(true, true);
            guildService.SearchGuild(guildName.text, StartInitData, OnGetSearchGuildFail);
        }
    }

    public void OnClickInputGuildName()
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_INPUT_GUILD,
            DialogContext.CreateCallBacks(InputGuildName), true);
    }

    /// <summary>
    /// A failed request shows the same no-result message as an empty result.
    /// </summary>
    void OnGetSearchGuildFail(int statusCode, string message)
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE, null, " ",
            GameDefine.SEARCH_GUILD_NO_RESULT);
        SceneManager.Instance.HideLoading();
    }
}
