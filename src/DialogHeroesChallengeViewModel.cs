/*
 * Builds the Heroes Challenge info dialog: a start-battle banner from the master config, a banner
 * for the current area, and one ItemTimeView per scheduled area, instantiated under root.
 * BeforeShow recreates the item list from HeroesChallengeService data and sets flags that bindings
 * read through NotifyProperty-backed properties. AfterShow records the current area and a flag in
 * MypageViewModel's static fields, and AfterHide destroys the items and evicts both banner
 * textures from TextureManager. ClearCacheItem runs on both show and hide, so items from an
 * earlier showing do not accumulate.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogHeroesChallengeViewModel : DialogContext
{
    private string _imageBanner;
    private string _imageBannerCurrentSession;
    private bool _isShowBanner;
    private bool _isShowAreaBanner;
    private bool _isNoSession;
    private bool _isStartSession;
    /// <summary>
    /// Holds the instances created in BeforeShow; ClearCacheItem destroys them and replaces the
    /// list.
    /// </summary>
    public List<ItemTimeView> listItemTimeView;
    public Transform root;
    /// <summary>
    /// Prefab cloned once for each schedule entry that has AreaInfo.
    /// </summary>
    public ItemTimeView ItemTimeView;

    public DialogHeroesChallengeViewModel()
    {
    }

    public string ImageBanner
    {
        get { return _imageBanner; }
        set
        {
            _imageBanner = value;
            NotifyProperty("ImageBanner", _imageBanner);
        }
    }

    public string ImageBannerCurrentSession
    {
        get { return _imageBannerCurrentSession; }
        set
        {
            _imageBannerCurrentSession = value;
            NotifyProperty("ImageBannerCurrentSession", _imageBannerCurrentSession);
        }
    }

    public bool IsShowBanner
    {
        get { return _isShowBanner; }
        set
        {
            _isShowBanner = value;
            NotifyProperty("IsShowBanner", _isShowBanner);
        }
    }

    public bool IsShowAreaBanner
    {
        get { return _isShowAreaBanner; }
        set
        {
            _isShowAreaBanner = value;
            NotifyProperty("IsShowAreaBanner", _isShowAreaBanner);
        }
    }

    public bool IsNoSession
    {
        get { return _isNoSession; }
        set
        {
            _isNoSession = value;
            NotifyProperty("IsNoSession", _isNoSession);
        }
    }

    public bool IsStartSession
    {
        get { return _isStartSession; }
        set
        {
            _isStartSession = value;
            NotifyProperty("IsStartSession", _isStartSession);
        }
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        ClearCacheItem();
        AppData.HeroesChallengeConfig config = SF.Get<MasterAppSettingService>().GetConfig<AppData.HeroesChallengeConfig>();
        // Both banners are cleared first, so an id from a previous showing does not stay bound
        // when the config or area data is missing.
        ImageBannerCurrentSession = string.Empty;
        ImageBanner = string.Empty;
        if (config != null)
        {
            ArenaSeasonTime arenaSeasonTime = SF.Get<HeroesChallengeService>().GetHeroesChallengeSeasonTime();
            // True only during BATTLE_TIME; it is forced back to false below when the schedule
            // holds a single entry without an area.
            IsStartSession = arenaSeasonTime == ArenaSeasonTime.BATTLE_TIME;
            ImageBanner = config.ImagePopupStartBattleId;
            IsShowBanner = !string.IsNullOrEmpty(ImageBanner);
        }
        List<AppData.TimeListInfo> datas = SF.Get<HeroesChallengeService>().GetListAreaTime();
        if (datas != null && datas.Count > 0)
        {
            // A single entry without AreaInfo means there is no scheduled session. A null or empty
            // list also sets IsNoSession in the else branch, but there IsStartSession keeps the
            // value computed from the season time.
            if (datas.Count == 1 && datas[0].AreaInfo == null)
            {
                IsNoSession = true;
                IsStartSession = false;
                IsShowAreaBanner = false;

            }
            else
            {
                IsNoSession = false;
                for (int i = 0; i < datas.Count; i++)
                {
                    if (datas[i].AreaInfo != null)
                    {
                        // Only the first entry, when it has AreaInfo, picks the current-session
                        // banner: its area id is looked up in the current season's AreaList, and
                        // the last matching ImageId wins.
                        if (i == 0)
                        {
                            AppData.MasterHeroesChallenge curentSeasonGuildRaking = SF.Get<HeroesChallengeService>().GetCurrentSeason();
                            if (curentSeasonGuildRaking != null)
                            {
                                foreach (var item in curentSeasonGuildRaking.AreaList)
                                {
                                    if (item.Id.Equals(datas[i].AreaInfo.Id))
                                    {
                                        ImageBannerCurrentSession = item.ImageId;
                                    }
                                }
                            }
                        }
                        // Entries without AreaInfo are skipped, so there can be fewer views than
                        // schedule entries.
                        ItemTimeView star = (ItemTimeView)Instantiate(ItemTimeView);
                        star.UpdateData(datas[i]);
                        // Passing false for worldPositionStays lets the clone take its layout from
                        // root instead of keeping the prefab's world position.
                        star.transform.SetParent(root, false);
                        listItemTimeView.Add(star);
                    }
                }
                // An empty ImageId or one equal to "0" hides the area banner even though an area
                // matched.
                IsShowAreaBanner = !string.IsNullOrEmpty(ImageBannerCurrentSession) && !ImageBannerCurrentSession.Equals("0");
            }
        }
        else
        {
            IsNoSession = true;
            IsShowAreaBanner = false;
        }
    }

    public override void AfterShow()
    {
        base.AfterShow();
        AppData.UserArea currentAreaInSeason = SF.Get<HeroesChallengeService>().GetCurrentAreaInSeason();
        if (currentAreaInSeason != null && currentAreaInSeason.MasterArea != null)
        {
            // curentStage is updated only when the area has master data, while isShowHC is set in
            // every case.
            MypageViewModel.curentStage = currentAreaInSeason.Id;
        }
        MypageViewModel.isShowHC = true;
    }

    public override void AfterHide()
    {
        base.AfterHide();
        ClearCacheItem();

        // Evicts the cached textures for the banner ids set in BeforeShow; empty ids are skipped.
        if (!string.IsNullOrEmpty(ImageBanner))
        {
            TextureManager.Instance.ClearCacheById(ImageBanner);
        }
        if (!string.IsNullOrEmpty(ImageBannerCurrentSession))
        {
            TextureManager.Instance.ClearCacheById(ImageBannerCurrentSession);
        }

    }

    /// <summary>
    /// Destroys every tracked view with DestroyImmediate so the objects leave root at once, then
    /// starts a fresh list; a null list is simply replaced.
    /// </summary>
    private void ClearCacheItem()
    {
        if (listItemTimeView != null && listItemTimeView.Count > 0)
        {
            for (int i = 0; i < listItemTimeView.Count; i++)
            {
                DestroyImmediate(listItemTimeView[i].gameObject);
            }
        }
        listItemTimeView = new List<ItemTimeView>();
    }

    public void OnClickClose()
    {
        DialogCallBack((int)CommonButtonCallBack.CLOSE);
    }

    /// <summary>
    /// Closes the dialog with CANCEL before switching scene. A player with no guild goes to
    /// SCENE_NONE_GUILD, a guild with no current season goes to SCENE_GUILD_TOP, and otherwise the
    /// target is SCENE_GUILD_SCORE_BATTLE. The guild check comes first, so a player without a guild
    /// never reaches the season test.
    /// </summary>
    public void OnClickMoveToHeroesChallengeTop()
    {
        DialogCallBack((int)CommonButtonCallBack.CANCEL);
        AppData.MasterHeroesChallenge mhc = SF.Get<HeroesChallengeService>().GetCurrentSeason();
        AppData.UserGuild myGuildModel = SF.Get<GuildService>().GetMyGuildInData();
        if (myGuildModel == null)
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_NONE_GUILD);
        }
        else if (mhc == null)
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_TOP);
        }
        else
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_SCORE_BATTLE);
        }
    }
}
