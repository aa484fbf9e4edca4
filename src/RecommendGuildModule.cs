using System;
using System.Collections;
using System.Collections.Generic;
using AppData;

using UnityEngine;

using Foundation.Databinding.Model;

/// <summary>
/// Recommend tab: asks the server for guilds to join and lists them, with the number of join
/// requests the player has already sent.
/// </summary>
public class RecommendGuildModule : BaseContext
{
    /// <summary>
    /// How many recommended guilds one request asks for.
    /// </summary>
    private const int RECOMMEND_SIZE = 20;

    public int RequestApplyCount;
    public RectTransform scrollRectMain;
    public SceneNoneGuildViewModel mainController;
    GuildService guildService = SF.Get<GuildService>();
    public ObservableCollection<UserGuild> lstRecommend = new ObservableCollection<UserGuild>();

    private Vector2 sizeScrollMain = Vector2.zero;

    protected override void Awake()
    {
        base.Awake();
    }

    public void OnRecommendTab()
    {
        // Same layout as the search tab: 640x435, less the banner when there is one.
        sizeScrollMain = new Vector2(640, 435);
        if (mainController != null && mainController.IsHaveBanner)
            sizeScrollMain = new Vector2(sizeScrollMain.x, sizeScrollMain.y - mainController.BANNER_HEIGHT);
        ResetTab();
        if (scrollRectMain != null)
        {
            scrollRectMain.sizeDelta = sizeScrollMain;
        }

        SceneManager.Instance.ShowLoading(true, true);
        guildService.GetRecommendGuild(0, RECOMMEND_SIZE, StartInitData, OnGetRecommendGuildFail);
    }

    private void StartInitData(List<UserGuild> lstGuild, int requestCount)
    {
        RequestApplyCount = requestCount;
        StartCoroutine(InitData(lstGuild));
    }

    /// <summary>
    /// Adds one guild per frame, like the search tab; HideLoading waits for the last one.
    /// </summary>
    IEnumerator InitData(List<UserGuild> lstGuild)
    {
        for (int i = 0; i < lstGuild.Count; i++)
        {
            lstRecommend.Add(lstGuild[i]);
            yield return null;
        }

        SceneManager.Instance.HideLoading();
    }

    private void ResetTab()
    {
        lstRecommend.Clear();
        RequestApplyCount = 0;
    }

    void OnGetRecommendGuildFail(int statusCode, string message)
    {
        SceneManager.Instance.HideLoading();
    }
}
