/*
 * Draws one cell of the monster collection grid from a MonsterCollectionIconController. Assigning
 * DataInstance stores the controller and runs CheckInfo, which clears the overlay and stops any
 * running fades. For a monster in the collection, it fades the background out over 0.5 s, loads
 * the thumbnail sprite asynchronously, and then fades the icon in over 0.5 s. During the fade-in a
 * dark overlay is added when IsBlack is set. A monster that is not in the collection keeps an
 * opaque background, a transparent icon and no overlay.
 */
using UnityEngine;
using UnityEngine.UI;
using Foundation.Databinding.Model;
using AppData;
using TMPro;

public class MonsterCollectionController : ModuleContext, IBinding
{
    public Image monsterIcon;
    public Image Black;
    public Image BG;
    public TextMeshProUGUI SortText;
    int IdFadeOut;
    int IdFadeIn;
    public AppData.MonsterCollectionIconController CurController;
    public object DataInstance
    {
        get
        {
            return CurController;
        }

        set
        {
            if (value == null)
            {
                // A null assignment is ignored, so the cell keeps its previous controller and
                // visuals.
                return;
            }
            CurController = (AppData.MonsterCollectionIconController)value;
            if (CurController != null)
            {
                CheckInfo();
            }
        }
    }

    void CheckInfo()
    {
        SortText.text = CurController.SortText;
        Black.color = new Color(0,0,0,0);
        // Fades left over from the previous data are cancelled by their stored ids. Without this,
        // a reused cell could keep writing colours for the old monster.
        if (LeanTween.isTweening(IdFadeOut))
            LeanTween.cancel(this.gameObject, IdFadeOut);
        if (LeanTween.isTweening(IdFadeIn))
            LeanTween.cancel(this.gameObject, IdFadeIn);
        if (CurController.IsExistInCollection)
        {
            BG.color = new Color(1,1,1,1);
            monsterIcon.color = new Color(1, 1, 1, 0);

            IdFadeOut = LeanTween.value(this.gameObject, 1, 0, 0.5f).setOnUpdate(OnFadeOutIcon).setOnComplete(OnFadeOutComplete).id;
        }
        else
        {
            BG.color = new Color(1, 1, 1, 1);
            monsterIcon.color = new Color(1, 1, 1, 0);
            Black.color = new Color(0, 0, 0, 0);
        }
    }

    public void OnFadeOutComplete()
    {
        LoadImage(monsterIcon, CurController.ThumbnailImage);
    }

    private void LoadImage(Image img, string imageId)
    {
        // The controller is captured at request time. A sprite that arrives after the cell has
        // been rebound to other data is dropped instead of overwriting the new icon.
        var requested = CurController;
        TextureManager.Instance.LoadResourceToSprite(imageId, (sprite) =>
        {
            if (requested != CurController)
                return;
            img.sprite = sprite;
            OnStartFadeIn();
        });
    }


    public void OnFadeOutIcon(float value)
    {
        BG.color = new Color(1, 1, 1, value);
    }
    public void OnStartFadeIn()
    {
        IdFadeIn = LeanTween.value(this.gameObject, 0, 1, 0.5f).setOnUpdate(OnFadeInIcon).id;
    }

    public void OnFadeInIcon(float value)
    {
        monsterIcon.color = new Color(1, 1, 1, value);
        if (CurController.IsBlack)
        {
            // Applied on each fade-in update while IsBlack is set, giving a fixed partly
            // transparent black overlay.
            Black.color = new Color(0, 0, 0, 0.698039234f);

        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        monsterIcon = null;
        Black = null;
        BG = null;
    }

}
