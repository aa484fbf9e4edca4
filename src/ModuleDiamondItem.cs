/*
 * Shows one diamond package. InitTitle picks the package image, loads it as a sprite through
 * TextureManager and fills the bonus title when the package has bonus diamonds. The loaded sprite
 * reaches image through OnSpriteLoaded.
 */
using Foundation.Databinding.View;
using Foundation.Databinding.Components;
using Foundation.Databinding.Model;
using AppData;
using TMPro;
using UnityEngine.UI;
using UnityEngine;

[BasicView]
public class ModuleDiamondItem : ModuleContext
{
    public TextMeshProUGUI title;
    public TextMeshProUGUI titleBonus;
    public Image image;

    public ModuleDiamondItem()
    {

    }

    public override void BeforeLoad()
    {
        base.BeforeLoad();
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
    }

    public void InitTitle(MasterDiamondPackage pack)
    {
       
        string imageId = string.Empty;
        // The bonus image is used only when BonusDiamond is above 0 and BonusImageId is not empty.
        // In every other case ImageId is used.
        if (pack.BonusDiamond > 0)
        {
            if(!string.IsNullOrEmpty(pack.BonusImageId))
            {
                imageId = pack.BonusImageId;
            } else
            {
                imageId = pack.ImageId;
            }
        } else
        {
            imageId = pack.ImageId;
        }

        TextureManager.Instance.LoadResourceToSprite(imageId, (sprite) => { OnSpriteLoaded(sprite); }, false, new Vector2(), new Vector4());

        // With no bonus, titleBonus keeps whatever text it already had, and title is never set
        // here.
        if (pack.BonusDiamond > 0)
        {
            titleBonus.text = string.Format(GameDefine.DIAMOND_BONUS, pack.BonusDiamond);
        } 
      
    }
   
    public void OnSpriteLoaded(Sprite sprite)
    {
        // The load callback may run after image is gone, so the sprite is assigned only when image
        // is not null.
        if(image != null)
        {
            image.sprite = sprite;
        }
    }
}
