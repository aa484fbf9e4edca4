/*
 * Draws one schedule entry. UpdateData hides the attribute icon, and UpdateAttribute shows it
 * again when the entry has an area. It then switches the current and next markers by TimeType and
 * copies the time text.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class ItemTimeView : MonoBehaviour
{
    public Image Attribute;
    public List<Sprite> listAttribute;
    public TextMeshProUGUI TimeSchedule;
    public GameObject CurrentTime;
    public GameObject NextTime;

    public void UpdateData(AppData.TimeListInfo TimeListInfo)
    {
        // The clear color keeps the icon invisible when AreaInfo is null. UpdateAttribute sets it
        // back to white.
        Attribute.color = Color.clear;
        if (TimeListInfo.AreaInfo != null)
        {
			UpdateAttribute(TimeListInfo.AreaInfo.AttributeType);
        }

        // Any TimeType other than CURRENT or NEXT turns both markers off.
        CurrentTime.SetActive(
            TimeListInfo.TimeType == TimeTypeEnum.CURRENT);
        
        NextTime.SetActive(
            TimeListInfo.TimeType == TimeTypeEnum.NEXT);
        TimeSchedule.text = TimeListInfo.TimeText;
    }

    /// <summary>
    /// listAttribute needs at least five sprites in fire, water, tree, light, dark order. Any other
    /// value, NONE included, falls back to index 3, the LIGHT sprite, and still makes the icon
    /// visible.
    /// </summary>
    public void UpdateAttribute(AttributeTypeEnum AttributeTypeEnum)
    {
        switch(AttributeTypeEnum)
        {
            case AttributeTypeEnum.FIRE:
                Attribute.sprite = listAttribute[0];
                break;
            case AttributeTypeEnum.WATER: 
                Attribute.sprite = listAttribute[1];
                break;
            case AttributeTypeEnum.TREE:
                Attribute.sprite = listAttribute[2];
                break;
            case AttributeTypeEnum.LIGHT: 
                Attribute.sprite = listAttribute[3];
                break;
            case AttributeTypeEnum.DARK: 
                Attribute.sprite = listAttribute[4];
                break;
            default :
                Attribute.sprite = listAttribute[3];
                break;
        }
        Attribute.color = Color.white;
    }
}
