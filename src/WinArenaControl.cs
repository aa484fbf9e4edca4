/*
 * Loads the image for the arena returned by the offline arena config when the component wakes,
 * assigns it to ArenaImage and starts a short color tween. If no arena config is returned, the
 * image is left unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class WinArenaControl : MonoBehaviour
{
    public Image ArenaImage;
    void Awake()
    {
        var arena = SF.Get<ArenaService>().getArenaConfigWithOffline();
        if (arena != null)
        {
            // The callback captures ArenaImage, so the sprite goes to the field's current Image
            // when loading finishes.
            TextureManager.Instance.LoadResourceToSprite(arena.ImageAnimStartEnd1Id, (sprite) => { OnSpriteLoaded(ArenaImage, sprite); }, false);

        }
    }

    public void OnSpriteLoaded(Image Target, Sprite sprite)
    {
        // The original color is saved before the color is set to white. The tween then runs from a
        // transparent copy of that color to the color itself.
        Color myColor = Target.color;
        Target.color = Color.white;
        Target.sprite = sprite;
        // The tween lasts 0.01 seconds on this game object.
        LeanTween.value(gameObject, new Color(myColor.r, myColor.g, myColor.b, 0), myColor, 0.01f);
    }
}
