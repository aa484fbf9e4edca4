/*
 * Fills one row of a scrolling guild ranking list from a GuildRankingData record. SetData writes
 * the rank and point text with a TextMeshPro size tag that shrinks the unit suffix, picks the
 * trend sprite, hides the divider on the first row and passes the icon id to UpdateData.
 * UpdateData starts an asynchronous sprite load only when the id differs from the last one or no
 * sprite is set. The icon stays fully transparent until LoadImage receives the sprite and
 * WaiteAlphaImage restores full alpha 0.15 seconds later.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using EnhancedUI.EnhancedScroller;

public class GuildRankingData
{
	public string Ranking;
	public RankingStatus RankingStaus;
	public string Icon;
	public string Name;
	public string Point;
}

public class GuildRankingView : EnhancedScrollerCellView 
{
	public TextMeshProUGUI ranking;
	public TextMeshProUGUI point;
	public Text nickName;
	public GameObject line1;
	public Image statusImage;
	public Image iconImage;
	public List<Sprite> listSprite;

	public int Index;
	/// <summary>
	/// Id of the icon last requested. UpdateData compares it so a repeated SetData with the same id
	/// and an already loaded sprite skips the reload.
	/// </summary>
	private string ImageId = null;
	
	public void SetData(GuildRankingData data, int index)
	{
		Index = index;
		ranking.text = data.Ranking + "<size=20>位";
		point.text = data.Point + "<size=17>Pt";
		nickName.text = data.Name;
		UpdateData(data.Icon);
		CheckShowStatus(data.RankingStaus);
		CheckShowLine(index);
	}

	private void CheckShowLine(int index)
	{
		// Row 0 has no divider above it; every other index shows line1.
		line1.SetActive(index != 0);
	}

	private void CheckShowStatus(RankingStatus RankingStaus)
	{
		switch(RankingStaus)
		{
		case RankingStatus.NONE:
			// listSprite must hold at least three sprites, in the order NONE, UP, DOWN; any other
			// status leaves the previous sprite in place.
			statusImage.sprite = listSprite[0];
			break;
		case RankingStatus.UP:
			statusImage.sprite = listSprite[1];
			break;
		case RankingStatus.DOWN:
			statusImage.sprite = listSprite[2];
			break;
		}
	}
	
	public void UpdateData(string imageId)
	{
		if(!string.IsNullOrEmpty(imageId))
		{
			if(ImageId != imageId || iconImage.sprite == null)
			{
				ImageId = imageId;
				iconImage.color = new Color(iconImage.color.r,iconImage.color.g, iconImage.color.b, 0);
				TextureTipManager.Instance.LoadResourceToSprite(ImageId,LoadImage,false);
			}
		}
		else if(string.IsNullOrEmpty(imageId))
		{
			ImageId = null;
			// An empty id leaves the old sprite assigned but invisible, because only alpha is
			// cleared.
			iconImage.color = new Color(iconImage.color.r,iconImage.color.g, iconImage.color.b, 0);
		}
	}
	
	public void LoadImage(Sprite sprite)
	{
		if(sprite != null)
		{
			iconImage.sprite = sprite;
			// The coroutine is started by name, so WaiteAlphaImage must keep exactly that name.
			StartCoroutine("WaiteAlphaImage");
		}
	}
	
	IEnumerator WaiteAlphaImage()
	{
		yield return new WaitForSeconds(0.15f);
		iconImage.color = new Color(iconImage.color.r,iconImage.color.g, iconImage.color.b, 1);
	}
}
