using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using EnhancedUI.EnhancedScroller;

/// <summary>
/// One row of the personal ranking list (in guild and global), drawn like GuildRankingView;
/// cells are reused by the scroller, so every field is set again in SetData.
/// </summary>
public class PersonalRankingView : EnhancedScrollerCellView
{
	public TextMeshProUGUI ranking;
	public TextMeshProUGUI globalRanking;
	public TextMeshProUGUI point;
	public Text nickName;
	public GameObject line1;
	public Image statusImage;
	public Image iconImage;
	public List<Sprite> listSprite;

	public int Index;
	private string ImageId = null;

	public void SetData(PersonalRankingData data, int index)
	{
		Index = index;
		ranking.text = data.Ranking + "<size=20>位";
		if (globalRanking != null)
		{
			globalRanking.text = data.GlobalRanking;
		}
		point.text = data.Point + "<size=17>Pt";
		nickName.text = data.Name;
		UpdateData(data.Icon);
		CheckShowStatus(data.RankingStaus);
		line1.SetActive(index != 0);
	}

	/// <summary>
	/// listSprite holds the NONE, UP and DOWN sprites in that order.
	/// </summary>
	private void CheckShowStatus(RankingStatus rankingStatus)
	{
		int index = (int)rankingStatus;
		if (index >= 0 && index < listSprite.Count)
		{
			statusImage.sprite = listSprite[index];
		}
	}

	/// <summary>
	/// Hidden with alpha 0 until the load finishes, so a reused cell never flashes the old icon.
	/// </summary>
	public void UpdateData(string imageId)
	{
		if (string.IsNullOrEmpty(imageId))
		{
			ImageId = null;
			iconImage.color = new Color(iconImage.color.r, iconImage.color.g, iconImage.color.b, 0);
			return;
		}
		if (ImageId != imageId || iconImage.sprite == null)
		{
			ImageId = imageId;
			iconImage.color = new Color(iconImage.color.r, iconImage.color.g, iconImage.color.b, 0);
			TextureTipManager.Instance.LoadResourceToSprite(ImageId, LoadImage, false);
		}
	}

	public void LoadImage(Sprite sprite)
	{
		if (sprite != null)
		{
			iconImage.sprite = sprite;
			StartCoroutine(WaiteAlphaImage());
		}
	}

	IEnumerator WaiteAlphaImage()
	{
		yield return new WaitForSeconds(0.15f);
		iconImage.color = new Color(iconImage.color.r, iconImage.color.g, iconImage.color.b, 1);
	}
}
