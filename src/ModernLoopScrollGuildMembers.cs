using System.Collections.Generic;
using UnityEngine;
using AppData;

/// <summary>
/// Carousel of the guild members' partner monsters on the guild top screen. Each panel holds one
/// Item; the middle panel shows the current member at full colour and the panels beside it fade
/// with their distance from the middle.
/// </summary>
public class ModernLoopScrollGuildMembers : MonoBehaviour
{
    /// <summary>
    /// Slot positions, left to right; the middle one is the current member.
    /// </summary>
    public List<Transform> listPanel = new List<Transform>();
    public List<Item> listItem = new List<Item>();
    /// <summary>
    /// Alpha of the panels next to the middle one; each further panel loses the same step again.
    /// </summary>
    public float sideAlpha = 0.5f;

    private List<UserGuildMember> listUserGuildMember = new List<UserGuildMember>();
    private int itemIndex;
    private bool init;

    private int CenterSlot
    {
        get { return listPanel.Count / 2; }
    }

    /// <summary>
    /// Shows the list from its first member. The Items are taken from the panels' first children
    /// on the first call when none were set.
    /// </summary>
    public void Init(List<UserGuildMember> list)
    {
        if (!init)
        {
            init = true;
            if (listItem == null || listItem.Count == 0)
            {
                ModernLoopScrollUtility.GetListControlIsChild(ref listItem, listPanel);
            }
        }
        listUserGuildMember = list ?? new List<UserGuildMember>();
        itemIndex = 0;
        UpdateAllPosPanel();
    }

    /// <summary>
    /// Puts every Item back on its panel and gives it the member of that slot (none for the side
    /// slots when there is only one member).
    /// </summary>
    public void UpdateAllPosPanel()
    {
        if (listItem == null)
        {
            return;
        }
        for (int i = 0; i < listItem.Count; i++)
        {
            if (listItem[i] == null)
            {
                continue;
            }
            if (i < listPanel.Count)
            {
                ModernLoopScrollUtility.ChangePanel(listItem[i].transform, listPanel[i]);
            }
            listItem[i].UpdateData(MemberOfSlot(i), i);
        }
    }

    private UserGuildMember MemberOfSlot(int slot)
    {
        int count = listUserGuildMember.Count;
        if (count == 0)
        {
            return null;
        }
        int offset = slot - CenterSlot;
        if (count == 1)
        {
            return offset == 0 ? listUserGuildMember[0] : null;
        }
        int index = ((itemIndex + offset) % count + count) % count;
        return listUserGuildMember[index];
    }

    /// <summary>
    /// Colour of the character in the given slot: white, with an alpha that falls off from the
    /// middle slot.
    /// </summary>
    public Color GetAlpha(int index)
    {
        int distance = Mathf.Abs(index - CenterSlot);
        float alpha = 1f - distance * (1f - sideAlpha);
        return new Color(1f, 1f, 1f, Mathf.Clamp01(alpha));
    }

    /// <summary>
    /// Empties every slot and releases the loaded skeletons.
    /// </summary>
    public void ClearAllCache()
    {
        if (listItem != null)
        {
            for (int i = 0; i < listItem.Count; i++)
            {
                if (listItem[i] == null)
                {
                    continue;
                }
                if (listItem[i].characterMeshRenderer != null)
                {
                    listItem[i].characterMeshRenderer.enabled = false;
                }
                listItem[i].UpdateData(null, i);
            }
        }
        AssetBundleManager.Instance.clearSkeletonGacha();
    }
}
