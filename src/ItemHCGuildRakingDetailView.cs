/*
 * Renders one guild member row of the detail ranking scroller from a GuildRakingDetailData.
 * SetData writes the rank, the global rank, the total and the five attribute score labels, and the
 * nickname. It then loads the leader thumbnail through TextureTipManager and picks the rank-change
 * sprite. The icon stays transparent until LoadImage receives a sprite, and ImageId remembers the
 * last requested id so a recycled cell does not reload the same image.
 */
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemHCGuildRakingDetailView : EnhancedScrollerCellView
{
    public TextMeshProUGUI ranking;
    public TextMeshProUGUI globalRanking;
    public TextMeshProUGUI TotalPoint;
    public TextMeshProUGUI FirePoint;
    public TextMeshProUGUI WaterPoint;
    public TextMeshProUGUI TreePoint;
    public TextMeshProUGUI DarkPoint;
    public TextMeshProUGUI LightPoint;
    public Text nickName;
    public Image statusImage;
    public Image iconImage;
    /// <summary>
    /// Rank-change sprites indexed by status: 0 for NONE, 1 for UP, 2 for DOWN; the list needs at
    /// least three entries.
    /// </summary>
    public List<Sprite> listSprite;
    private string ImageId;
    public void SetData(GuildRakingDetailData data)
    {
        ranking.text = data.Ranking + "位";
        globalRanking.text = string.Format(GameDefine.GLOBAL_PERSONAL_RANKING_NORMAN, data.GlobalRanking);
        // A score of exactly "0" shows a dash placeholder instead of a number; any other string,
        // such as "1200", is followed by a smaller Pt unit.
        TotalPoint.text = data.TotalPoint != "0" ? data.TotalPoint + "<size=18>Pt" : "ー    <size=18>Pt";
        FirePoint.text = data.FirePoint != "0" ? data.FirePoint + "<size=18>Pt" : "ー    <size=18>Pt";
        WaterPoint.text = data.WaterPoint != "0" ? data.WaterPoint + "<size=18>Pt" : "ー    <size=18>Pt";
        TreePoint.text = data.TreePoint != "0" ? data.TreePoint + "<size=18>Pt" : "ー    <size=18>Pt";
        DarkPoint.text = data.DarkPoint != "0" ? data.DarkPoint + "<size=18>Pt" : "ー    <size=18>Pt";
        LightPoint.text = data.LightPoint != "0" ? data.LightPoint + "<size=18>Pt" : "ー    <size=18>Pt";
        nickName.text = data.Name;
        UpdateData(data.Icon);
        CheckShowStatus(data.RankingStaus);
    }

    public void CheckShowStatus(RankingStatus RankingStaus)
    {
        switch(RankingStaus)
        {
            case RankingStatus.NONE : statusImage.sprite = listSprite[0];
                break; 
            case RankingStatus.UP : statusImage.sprite = listSprite[1];
                break; 
            case RankingStatus.DOWN : statusImage.sprite = listSprite[2];
                break; 
        }
    }

    public void UpdateData(string imageId) 
    {
        // A new id, or a missing sprite, starts a load, and the icon is made transparent until
        // LoadImage runs. An empty id clears ImageId and hides the icon without loading anything.
        if (!(string.IsNullOrEmpty(imageId)))
        {
            if (ImageId != imageId || iconImage.sprite == null)
            {
                ImageId = imageId;
                iconImage.color = new Color(iconImage.color.r, iconImage.color.g, iconImage.color.b, 0);
                TextureTipManager.Instance.LoadResourceToSprite(ImageId, LoadImage, false);
            }
        }
        else if (string.IsNullOrEmpty(imageId))
        {
            ImageId = null;
            iconImage.color = new Color(iconImage.color.r, iconImage.color.g, iconImage.color.b, 0);
        }
    }

        public void LoadImage(Sprite sprite)
    {
        // A null sprite leaves the icon transparent.
        if (sprite != null)
        {
            iconImage.sprite = sprite;
            iconImage.color = new Color(iconImage.color.r, iconImage.color.g, iconImage.color.b, 1);
        }
    }
}
