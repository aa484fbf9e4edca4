/*
 * Shows one material icon in a UI Image, either from a sprite set directly or loaded by id, and
 * plays its animator's TINT trigger on request.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class MonsterElement : MonoBehaviour
{
    public Image spriteRenderer;
    public Animator animator;
    private string _thumbId;
    
    void Start()
    {

    }
    
    public void OnApplyTint()
    {
        animator.SetTrigger("TINT");
    }

    public void OnShowComplete()
    {
        Logger.Log("OnShowComplete");
    }
    
    void LoadImage(string imageId)
    {
        TextureManager.Instance.LoadResourceToSprite(imageId, sprite =>
        {
            spriteRenderer.sprite =  sprite;
        });
    }
    
    public string ThumbId
    {
        get => _thumbId;
        // Setting the id stores it and starts a TextureManager load, and the Image sprite changes
        // only when that load's callback runs.
        set
        {
            _thumbId = value;
            LoadImage(_thumbId);
        }
    }

    public Sprite SpriteThumb
    {
        set => spriteRenderer.sprite = value;
    }
}
