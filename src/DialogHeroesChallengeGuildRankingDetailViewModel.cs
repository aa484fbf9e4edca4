/*
 * Shows a guild's per-member ranking for the current Heroes Challenge season in a horizontally
 * scrolled list, and pulses a bound horizontal offset while the dialog is visible. BeforeShow
 * starts the LocalXExpire loop, marks the dialog not ready, shows the loading overlay and calls
 * LoadGuildRanking, which asks HeroesChallengeService for the detail ranking of the current season
 * and the player's guild. A successful result goes through InitPersonalRanking, which flattens
 * each PersonalRanking into a text-only GuildRakingDetailData row and hands the list to
 * ScrollGuildDetailRanking. Every path, including a failed request or a missing season or guild,
 * ends in ReadyShow, which sets IsReadyShow and hides the overlay; AfterHide stops the offset
 * loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DialogHeroesChallengeGuildRankingDetailViewModel : DialogContext
{
    public ScrollGuildDetailRanking ScrollGuildDetailRanking;
    /// <summary>
    /// Backs IsReadyShow; it is false from BeforeShow until ReadyShow runs after the ranking
    /// request settles.
    /// </summary>
    private bool _isReadyShow;
    /// <summary>
    /// Current value of the 0 to 20 tween driven by LocalXExpire, exposed to bindings through
    /// LocalXValue.
    /// </summary>
    private float _localXValue;
    public DialogHeroesChallengeGuildRankingDetailViewModel()
    {
    }

    public override bool IsReadyShow
    {
        get
        {
            return _isReadyShow;
        }
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
    }
    public override void BeforeShow()
    {
        base.BeforeShow();
        // Started by name so that AfterHide can stop it with StopCoroutine("LocalXExpire"); each
        // pass starts its successor under the same name.
        StartCoroutine("LocalXExpire");
        // Reset before loading so the dialog reports not ready until ReadyShow; the overlay shown
        // next is hidden only by ReadyShow.
        _isReadyShow = false;
        SceneManager.Instance.ShowLoading(true, true);
        LoadGuildRanking();
    }
    public override void AfterHide()
    {
        base.AfterHide();
         StopCoroutine("LocalXExpire");
    }

    public void OnClickClose()
    {
        DialogCallBack((int)CommonButtonCallBack.CLOSE);
    }

    public void LoadGuildRanking()
    {
        AppData.UserHeroesChallenge currentSeasonData = SF.Get<HeroesChallengeService>().GetCurrentUserSeason();
        AppData.UserGuild myData = SF.Get<GuildService>().GetMyGuildInData();
        // Without a current season or a guild there is nothing to request, so the dialog is
        // released at once and the scroller is not initialized.
        if (currentSeasonData != null && myData != null)
        {
            SF.Get<HeroesChallengeService>().GetGuildDetailRanking(currentSeasonData.Id, myData.Id,
                (List<AppData.PersonalRanking> res) =>
                {
                    InitPersonalRanking(res, true);
                },
                (err, msg) =>
                {
                    // On a request error the list is not rebuilt; only the ready flag and the
                    // overlay are released.
                    ReadyShow();
                });
        }
        else
        {
          ReadyShow();
        }
    }

    /// <summary>
    /// Builds one row per ranking entry in the order received, then initializes the scroller,
    /// scrolls back to the first row and marks the dialog ready. A null UserInfo leaves Icon and
    /// Name null, and a null Leader gives an empty Icon, which the cell view treats as no image.
    /// </summary>
    public void InitPersonalRanking(List<AppData.PersonalRanking> lstResult, bool isAddTop)
    {
        List<GuildRakingDetailData> data = new List<GuildRakingDetailData>();
        for (int i = 0; i < lstResult.Count; i++)
        {
            GuildRakingDetailData item = new GuildRakingDetailData();

            item.Ranking = lstResult[i].CurrentRank.ToString();
            if (lstResult[i].UserInfo != null) {
                item.Icon = lstResult[i].UserInfo.Leader != null ? lstResult[i].UserInfo.Leader.ThumbnailImageId.ToString() : string.Empty;
                item.Name = lstResult[i].UserInfo.Nickname;
            }
            item.GlobalRanking = lstResult[i].GlobalRanking.ToString();
            item.RankingStaus = GetStatus(lstResult[i].OldRank, lstResult[i].CurrentRank);
            item.TotalPoint = lstResult[i].CurrentScore.ToString();
            // Area scores start at "0" from the row constructor; each detail area fills the slot
            // of its attribute, so a later entry with the same attribute overwrites an earlier
            // one, and attributes outside these five are ignored.
            if (lstResult[i].PersonalDetailAreaList != null && lstResult[i].PersonalDetailAreaList.Count > 0)
            {
                for (int j = 0; j < lstResult[i].PersonalDetailAreaList.Count; j++)
                {
                    AppData.RankingDetailArea rankingDetailArea = lstResult[i].PersonalDetailAreaList[j];
                    if (rankingDetailArea.UserArea != null)
                    {
                        switch (rankingDetailArea.UserArea.AreaAttribute)
                        {
                            case AttributeTypeEnum.FIRE:
                                item.FirePoint = rankingDetailArea.Score.ToString();
                                break;
                            case AttributeTypeEnum.WATER:
                                item.WaterPoint = rankingDetailArea.Score.ToString();
                                break;
                            case AttributeTypeEnum.TREE:
                                item.TreePoint = rankingDetailArea.Score.ToString();
                                break;
                            case AttributeTypeEnum.LIGHT:
                                item.LightPoint = rankingDetailArea.Score.ToString();
                                break;
                            case AttributeTypeEnum.DARK:
                                item.DarkPoint = rankingDetailArea.Score.ToString();
                                break;
                        }
                    }
                }
            }
            data.Add(item);
        }
        ScrollGuildDetailRanking.Init(data);
        ScrollGuildDetailRanking.JumpToIndex(0);
        ReadyShow();
    }


    private void ReadyShow()
    {
        _isReadyShow = true;
        SceneManager.Instance.HideLoading();
    }

    public void ScrollPersonalRankingValueChange(bool isAddTop)
    {
    }

    public float LocalXValue
    {
        get { return _localXValue; }
        set
        {
            _localXValue = value;
            NotifyProperty("LocalXValue", value);
        }
    }
    /// <summary>
    /// Tweens LocalXValue from 0 to 20 and back over half a second each way, then starts a new copy
    /// of itself, so the motion repeats every second until stopped by name.
    /// </summary>
    private IEnumerator LocalXExpire()
    {
        LeanTween.value(gameObject, 0f, 20f, 0.5f).setOnUpdate(UpdateValue);
        yield return new WaitForSeconds(0.5f);
        LeanTween.value(gameObject, 20f, 0f, 0.5f).setOnUpdate(UpdateValue);
        yield return new WaitForSeconds(0.5f);
        StartCoroutine("LocalXExpire");
    }

    private void UpdateValue(float val)
    {
        LocalXValue = val;
    }

    /// <summary>
    /// Treats a smaller number as a better place. An old rank of 0 counts as unranked: 0 then 5
    /// gives UP, and 0 then 0 gives NONE. Otherwise 7 then 3 gives UP, 3 then 7 gives DOWN, and
    /// equal ranks give NONE.
    /// </summary>
    public RankingStatus GetStatus(int oldRank, int newRank)
    {
        RankingStatus status = RankingStatus.NONE;
        if (oldRank == 0)
        {
            if (newRank > 0)
            {
                status = RankingStatus.UP;
            }
        }
        else
        {
            if (oldRank > newRank)
            {
                status = RankingStatus.UP;
            }
            else if (oldRank < newRank)
            {
                status = RankingStatus.DOWN;
            }
        }
        return status;
    }
}

/// <summary>
/// Display row for one guild member, with every value already converted to text for
/// ItemHCGuildRakingDetailView.
/// </summary>
public class GuildRakingDetailData
{
    public string Ranking;
    public string GlobalRanking;
    public RankingStatus RankingStaus;
    public string Icon;
    public string Name;
    public string TotalPoint;
    public string FirePoint;
    public string WaterPoint;
    public string TreePoint;
    public string DarkPoint;
    public string LightPoint;

    /// <summary>
    /// Score fields default to "0", which the cell view renders as a dash placeholder, so
    /// attributes with no detail area show the dash.
    /// </summary>
    public GuildRakingDetailData()
    {
        TotalPoint = "0";
        FirePoint = "0";
        WaterPoint = "0";
        TreePoint = "0";
        DarkPoint = "0";
        LightPoint = "0";
    }
}
