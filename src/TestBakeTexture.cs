/*
 * Context-menu experiments with textures. Bake copies a sprite's whole texture into a new sprite
 * on targetDraw. Pack packs atlasTextures into bigAtlas and stores each input's rect. Take renders
 * cam into a 512 square render texture and reads it back into a sprite on output. Several methods
 * overwrite bigAtlas with their result.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;
using TMPro;
using UnityEngine.UI;

public class TestBakeTexture : MonoBehaviour
{
    public Texture2D[] atlasTextures;
    public Rect[] rects;
    public Texture2D bigAtlas;

    public Image color;
    public RenderTexture RT;
    public SpriteRenderer spriteRenderer;
    public GameObject targetDraw;
    public List<GameObject> listToTake;
    public TakeOnCamera takeOnCamera;
    public Image reviewImage;
    public Image finalImage;
    public Image output;
    public Camera cam;


    [ContextMenu("Bake")]
    public void Bake()
    {
        var width = Mathf.FloorToInt(spriteRenderer.sprite.texture.width);
        var height = Mathf.FloorToInt(spriteRenderer.sprite.texture.height);

        // GetPixels needs a readable texture and copies the whole texture, not just the sprite's
        // rect.
        Color[] pixels = spriteRenderer.sprite.texture.GetPixels(0, 0, width, height);
        Texture2D destTex = new Texture2D(width, height);
        destTex.SetPixels(pixels);
        destTex.Apply();

        SpriteRenderer sprite = targetDraw.GetComponent<SpriteRenderer>();
        Sprite mySprite = SpriteUtil.Create(destTex, new Rect(0f, 0f, destTex.width, destTex.height), Vector2.zero);
        sprite.sprite = mySprite;
    }

    [ContextMenu("Pack")]
    public void Pack()
    {
        bigAtlas = new Texture2D(1024, 1024);
        // Padding is 2 pixels and the atlas may grow to 2048; rects come back as normalized UV
        // rects in the same order as atlasTextures.
        rects = bigAtlas.PackTextures(atlasTextures, 2, 2048);
    }

    [ContextMenu("Take")]
    public void Take()
    {
        var width = 512;
        var height = width;
        var renderTexture = new RenderTexture(width, height, 24);
        // targetTexture stays set afterwards, so the camera keeps rendering into this texture.
        cam.targetTexture = renderTexture;
        cam.Render();

        Texture2D image = new Texture2D(width, height);

        // ReadPixels reads from RenderTexture.active, so this must be set before the read.
        RenderTexture.active = renderTexture;

        Rect photoRect = new Rect(0, 0, width, height);
        image.ReadPixels(photoRect, 0, 0);
        image.Apply();

        bigAtlas = image;

        var sprite = SpriteUtil.Create(image, new Rect(0f, 0f, image.width, image.height), Vector2.zero);
        output.sprite = sprite;
    }

    IEnumerator OnTake()
    {
        // Waits for the end of the frame so rendering has finished before the read.
        yield return new WaitForEndOfFrame();
        Texture2D image = new Texture2D(640, 1136);
        RenderTexture.active = RT;

        // Reads a screen-sized rect into a fixed 640 by 1136 texture.
        Rect photoRect = new Rect(0, 0, Screen.width, Screen.height);
        image.ReadPixels(photoRect, 0, 0);
        image.Apply();

        bigAtlas = image;
    }

    /// <summary>
    /// Returns a copy where pixels that match colorToTrim exactly, compared as Color32 bytes,
    /// become red; for example (0,0,0,255) against black turns red, while (1,0,0,255) is kept.
    /// </summary>
    Texture2D TrimColor(Texture2D texture, Color colorToTrim)
    {
        Texture2D outputTex = new Texture2D(texture.width, texture.height);
        outputTex.filterMode = FilterMode.Point;

        outputTex.wrapMode = TextureWrapMode.Clamp;

        for (int y = 0; y < outputTex.height; y++)
        {
            for (int x = 0; x < outputTex.width; x++)
            {
                Color32 c = texture.GetPixel(x, y);
                Color32 toTrim = colorToTrim;

                if (c.Equals(toTrim))
                {
                    outputTex.SetPixel(x, y, Color.red);
                }
                else
                {
                    outputTex.SetPixel(x, y, texture.GetPixel(x, y));
                }
            }
        }
        return outputTex;
    }

    [ContextMenu("TestCamera")]
    public void TestCamera()
    {
        if (takeOnCamera != null)
        {
        }
    }

    /// <summary>
    /// Stores the texture as bigAtlas and shows it on reviewImage as a full-size sprite pivoted at
    /// the bottom-left.
    /// </summary>
    private void Callback(Texture2D tex)
    {
        bigAtlas = tex;
        reviewImage.sprite = SpriteUtil.Create(tex, new Rect(0f, 0f, tex.width, tex.height), Vector2.zero);
    }
}
