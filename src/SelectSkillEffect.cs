using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One skill slot of the learn skill screen's roulette (1-based skillIndex): the selection
/// effect shown while it is chosen (control) and the learning effect played on it.
/// </summary>
public class SelectSkillEffect : MonoBehaviour
{
    public int skillIndex;
    public AttachPrefab control;
    public AttachPrefab learnSkillcontrol;
    // The mission guide's arrow over this slot.
    public GameObject arrow;

    public bool IsShowArrow
    {
        get { return arrow != null && arrow.activeSelf; }
        set
        {
            if (arrow != null)
            {
                arrow.SetActive(value);
            }
        }
    }

    /// <summary>
    /// Tints the slot's tab (the image on this object) with the chosen skill's attribute colour.
    /// </summary>
    public void SetColor(Color color)
    {
        Image tab = GetComponent<Image>();
        if (tab != null)
        {
            tab.color = color;
        }
    }
}
