/*
 * Lets a UI Image accept pointer hits only where the sprite pixel under the pointer has nonzero
 * alpha, mapping the hit to a texture pixel with nine-slice borders respected. If reading the
 * pixel throws, as for an unreadable texture, it logs, removes itself and rejects the hit.
 */
using UnityEngine;
using UnityEngine.UI;
 
[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(Image))]
public class RaycastMask : MonoBehaviour, ICanvasRaycastFilter {
    private Image _image;
    private Sprite _sprite;
 
    void Start () {
        _image = GetComponent<Image>();
    }
 
    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) {
        _sprite = _image.sprite;
 
        RectTransform t = (RectTransform) transform;
 
        Vector2 localPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, sp, eventCamera, out localPos);
        // Adding pivot times size turns the pivot-relative point into an offset from the
        // bottom-left; for width 100 and pivot 0.5, local x -50 gives p.x 0.
        Vector2 p = new Vector2(localPos.x + t.pivot.x * t.rect.width, localPos.y + t.pivot.y * t.rect.height);
 
        Rect spriteRect = _sprite.textureRect;
        Rect rect = t.rect;
 
        int x = 0, y =0;
 
        switch (_image.type) {
            case Image.Type.Sliced:
                Vector4 border = _sprite.border;
                // Border pixels map one-to-one and the middle is scaled; with spriteRect.x 0,
                // borders 10, rect width 100 and sprite width 40, p.x 55 gives 10+45/80*20=21.25,
                // floored to 21.
                if (p.x < border.x) x = Mathf.FloorToInt(spriteRect.x + p.x);
                else if (p.x > rect.width - border.z) x = Mathf.FloorToInt(spriteRect.x + spriteRect.width - (rect.width - p.x));
                else x = Mathf.FloorToInt(spriteRect.x + border.x + ((p.x - border.x) / (rect.width - border.x - border.z) * (spriteRect.width - border.x - border.z)));
                if (p.y < border.y) y = Mathf.FloorToInt(spriteRect.y + p.y);
                else if (p.y > rect.height - border.w) y = Mathf.FloorToInt(spriteRect.y + spriteRect.height - (rect.height - p.y));
                else y = Mathf.FloorToInt(spriteRect.y + border.y + ((p.y - border.y) / (rect.height - border.y - border.w) * (spriteRect.height - border.y - border.w)));
                break;
 
            case Image.Type.Simple:
            default:
                x = Mathf.FloorToInt(spriteRect.x + spriteRect.width * p.x / rect.width);
                y = Mathf.FloorToInt(spriteRect.y + spriteRect.height * p.y / rect.height);
                break;
        }
 
        try {
            Color color = _sprite.texture.GetPixel(x, y);
            return (color.a > 0);
        }
        catch (UnityException e) {
           Logger.Log(e.ToString(), _sprite.name, string.Empty);
            Destroy(this);
            return false;
        }
    }
}
