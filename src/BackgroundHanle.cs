using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The background behind the scenes (prefab Prefabs/BackgroundScene, made by MyPageRealScene): its own
/// camera, the background image of the current scene (ContextBackgroundType, with the scene's color and
/// material) and, on the team screen, the glow of the shown monster's attribute.
/// </summary>
public class BackgroundHanle : MonoBehaviour
{
    public Camera bgCamera;

    public Image background;

    /// <summary>One sprite for each ContextBackgroundType, in the enum's order.</summary>
    public Sprite[] backgroundSprites;

    public Image attribute;

    /// <summary>One sprite for each AttributeTypeEnum, in the enum's order.</summary>
    public Sprite[] attributeSprites;

    /// <summary>Whether the monster shown on the team screen has an attribute glow.</summary>
    public bool haveAttribute;

    /// <summary>Turns the background camera on or off (off while a battle draws its own).</summary>
    public bool ActiveCamera
    {
        get
        {
            return bgCamera != null && bgCamera.enabled;
        }
        set
        {
            if (bgCamera != null)
            {
                bgCamera.enabled = value;
            }
        }
    }

    public void ChangeBackground(ContextBackgroundType contextBackgroundType, Color color, Material mat)
    {
        if (background == null)
        {
            return;
        }
        int index = (int)contextBackgroundType;
        if (backgroundSprites != null && index < backgroundSprites.Length && backgroundSprites[index] != null)
        {
            background.sprite = backgroundSprites[index];
        }
        background.color = color;
        background.material = mat;
    }

    /// <summary>Shows the glow of the given attribute.</summary>
    public void OnChangeAttribute(AttributeTypeEnum attributeType)
    {
        haveAttribute = true;
        if (attribute == null)
        {
            return;
        }
        int index = (int)attributeType;
        if (attributeSprites != null && index < attributeSprites.Length && attributeSprites[index] != null)
        {
            attribute.sprite = attributeSprites[index];
        }
        attribute.gameObject.SetActive(true);
    }

    /// <summary>Hides the attribute glow; haveAttribute is left to the caller.</summary>
    public void OnHideAttribute()
    {
        if (attribute != null)
        {
            attribute.gameObject.SetActive(false);
        }
    }
}
