/*
 * Sets a RectTransform's width, keeping its height, only when the given index matches this
 * component's index, and shows or hides a description object. On Awake, if a monster detail view
 * whose back button leads to the rune shop exists and the changed item matches this index, the
 * width collapses to zero.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SizeDelta : MonoBehaviour
{
    public RectTransform RectTransform;
    public GameObject DescriptionItem;
    public int index = 1;

    private void Awake()
    {
        MonsterDetailView monster = FindObjectOfType<MonsterDetailView>();
        if(monster!=null && monster.backbutton.SceneContextEnum == ContextEnum.SCENE_RUNE_SHOP&& CommonLogicManager.Instance.ItemChange == this.index)
            UpdateSize(0, this.index);
    }

    public void UpdateSize(float size, int index)
    {
        if (index == this.index)
        {
            RectTransform.sizeDelta = new Vector2(size, RectTransform.sizeDelta.y);
        }
    }
    public void ShowDescriptionItem(bool isActive)
    {
        DescriptionItem.SetActive(isActive);
    }
}
