/*
 * Colours one mission cell from its cached mission state: the diamond icon, two stacked number
 * labels and a gradient background. UpdateData uses grey for a completed mission, yellow for one
 * in progress and green otherwise. SetRedPushMission applies a red gradient. SetDataInProcess and
 * SetDataNextProcess copy another cell's data, choose a first, last or middle sprite and write the
 * position number.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PushMissionCacheController : ModuleContext
{
	public List<Sprite> ListSprites;
	[SerializeField] private UI.PushMissionCache _curData;
	public Image Diamond;
	public TextMeshProUGUI textNormal;
	public TextMeshProUGUI textCurrent;
	public ImageGradient CurrentImage;
	
	public UI.PushMissionCache CurData
	{
		get { return _curData; }
		set
		{
			_curData = value;
			NotifyProperty("CurData",value);
		}
	}
	
	public void UpdateData(UI.PushMissionCache Curdata)
	{
		CurData = Curdata;
		// A null cache still clears CurData and sends a notification, but it leaves the colours
		// from the previous state in place.
		if (CurData == null)
		{
			return;
		}

		if (CurData.IsCompleted) { //ダークカラーにする
			// Alpha 0 hides the diamond while leaving its object active.
			if (CurData.IsHaveDiamond)
			{
				Diamond.color = new Color32(128,128, 128, 255);
			}
			else
			{
				Diamond.color = new Color32(128,128, 128, 0);
			}
			// Each branch makes one of the two labels visible and sets the other's alpha to 0:
			// textCurrent for the in-progress cell, textNormal for the others.
			textNormal.color = new Color32(128,128, 128, 255);
			textCurrent.color = new Color32(128,128, 128, 0);
			CurrentImage.m_StartColor = new Color32(28,28, 28, 255);
			CurrentImage.m_EndColor = new Color32(67,67, 67, 255);
		} else { //進行中か
			if (CurData.IsHaveDiamond)
			{
				Diamond.color = new Color32(255,255, 255, 255);
			}
			else
			{
				Diamond.color = new Color32(255,255, 255, 0);
			}

			if (CurData.IsInprogress)
			{
				textNormal.color = new Color32(255,255, 255, 0); //白文字
				textCurrent.color = new Color32(198, 0, 0, 255); //赤文字
				CurrentImage.m_StartColor = new Color32(255,217, 0, 255);
				CurrentImage.m_EndColor = new Color32(255,254, 57, 255);
			}
			else
			{
				textNormal.color = new Color32(255,255, 255, 255); //白文字
				textCurrent.color = new Color32(198, 0, 0, 0); //赤文字
				CurrentImage.m_StartColor = new Color32(31,196, 0, 255);
				CurrentImage.m_EndColor = new Color32(157,244, 0, 255);
			}
		}
		// The gradient is disabled and then re-enabled after its colours are set. Every method in
		// this class that changes the gradient colours ends with this same pair.
		CurrentImage.enabled = false;
		CurrentImage.enabled = true;
	}
	
	/// <summary>
	/// Changes only the labels and the gradient; the diamond and CurData stay as they are.
	/// </summary>
	public void SetRedPushMission()
	{
		textNormal.color = new Color32(255,255, 255, 255); //白文字
		textCurrent.color = new Color32(198, 0, 0, 0); //赤文字
		CurrentImage.m_StartColor = new Color32(228,23, 0, 255);
		CurrentImage.m_EndColor = new Color32(250,123, 0, 255);
		CurrentImage.enabled = false;
		CurrentImage.enabled = true;
	}
	
	public void SetDataInProcess(PushMissionCacheController data,int pos)
	{
		CurData = data.CurData;
		// Unlike UpdateData, this method reads data.CurData without a null check, so the source
		// cell must hold data.
		if (CurData.IsHaveDiamond)
		{
			Diamond.color = new Color32(255,255, 255, 255);
		}
		else
		{
			Diamond.color = new Color32(255,255, 255, 0);
		}
		// Position 1 gets ListSprites[0], 13 gets ListSprites[2] and any other value gets
		// ListSprites[1]; for example, pos 7 gets the middle sprite. ListSprites therefore needs
		// at least three entries.
		if (pos == 1)
		{
			GetComponent<ImageGradient>().overrideSprite = ListSprites[0];
		}
		else if (pos == 13)
		{
			GetComponent<ImageGradient>().overrideSprite = ListSprites[2];
		}
		else
		{
			GetComponent<ImageGradient>().overrideSprite = ListSprites[1];
		}
		textNormal.color = new Color32(255,255, 255, 0); //白文字
		textCurrent.color = new Color32(198, 0, 0, 255); //赤文字
		// The number goes on textCurrent, the label made visible just above. SetDataNextProcess
		// writes it on textNormal instead.
		textCurrent.text = pos.ToString();
		CurrentImage.m_StartColor = new Color32(255,217, 0, 255);
		CurrentImage.m_EndColor = new Color32(255,254, 57, 255);
		CurrentImage.enabled = false;
		CurrentImage.enabled = true;
	}
	
	public void SetDataNextProcess(PushMissionCacheController data,int pos)
	{
		CurData = data.CurData;
		if (CurData.IsHaveDiamond)
		{
			Diamond.color = new Color32(255,255, 255, 255);
		}
		else
		{
			Diamond.color = new Color32(255,255, 255, 0);
		}
		if (pos == 1)
		{
			GetComponent<ImageGradient>().overrideSprite = ListSprites[0];
		}
		else if (pos == 13)
		{
			GetComponent<ImageGradient>().overrideSprite = ListSprites[2];
		}
		else
		{
			GetComponent<ImageGradient>().overrideSprite = ListSprites[1];
		}
		textNormal.color = new Color32(255,255, 255, 255); //白文字
		textNormal.text = pos.ToString();
		textCurrent.color = new Color32(198, 0, 0, 0); //赤文字
		CurrentImage.m_StartColor = new Color32(31,196, 0, 255);
		CurrentImage.m_EndColor = new Color32(157,244, 0, 255);
		CurrentImage.enabled = false;
		CurrentImage.enabled = true;
	}
}
