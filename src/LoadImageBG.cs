/*
 * Shows a background image chosen by bgType on a UI Image. The image loads through TextureManager
 * when the component wakes, unless isLoad is off, and its alpha fades from 0 to 1 once the sprite
 * arrives. Loaded textures are kept in a per-component cache keyed by the enum's name, so later
 * requests for the same type skip the manager. DestroyCache destroys those textures and empties
 * the cache.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadImageBG : MonoBehaviour
{
    public ContextBackgroundType bgType;
    public Image Target;
    public bool isLoad = true;
    public bool isInorgeAlpha;
    /// <summary>
    /// Keyed by bgType.ToString(), and filled only by LoadLocalImageToSprite when a non-null
    /// texture arrives.
    /// </summary>
    private  Dictionary<string, Texture2D> dictCache = new Dictionary<string, Texture2D>();
    void Awake()
    {
        // Falls back to an Image on the same object when none was assigned in the inspector.
        if(Target == null)
        {
            Target = GetComponent<Image>();
        }

        if(isLoad)
        {
            LoadImage();
        }
    }

    public void OnSpriteLoaded(Sprite sprite)
    {
        if(Target != null)
        {
            Target.sprite = sprite;
            if (!isInorgeAlpha)
            {
                // The tween drives UpdateAlpha from 0 to 1 over GameDefine.TRANSITION_TIME. With
                // isInorgeAlpha set, the sprite appears at whatever alpha the Image already has.
                LeanTween.value(gameObject, 0f, 1f, GameDefine.TRANSITION_TIME).setOnUpdate(UpdateAlpha);
            }
        }
    }
    public void UpdateAlpha(float val)
    {

        Target.color = new Color(Target.color.r, Target.color.g, Target.color.b, val);
    }

	public void LoadStreamingAssetToTexture(ContextBackgroundType bgType, Action<Texture2D> action, bool isAssetBundle = true)
	{
		Texture2D cacheTexture;
		// A cache hit calls back synchronously, before this method returns. A miss defers to
		// TextureManager, and its callback timing is not controlled here.
		if (dictCache.TryGetValue(bgType.ToString(), out cacheTexture))
        {
			if (action != null) 
			{
				action(cacheTexture);
			}
            return;
        }

		try
		{ 
            TextureManager.Instance.LoadBackgroundImage(bgType, action, true);
		}
		catch
		{
			// Exceptions from the load are logged with the type name and swallowed, so the action
			// is not invoked from here.
			Logger.Log(bgType.ToString(), "");
		}

    }

	public void LoadLocalImageToSprite(ContextBackgroundType bgType, Action<Sprite> action)
    {
		LoadStreamingAssetToTexture(bgType, (texture) => {
			if (texture == null) {
				action(null);
				return;
			}
			if (!dictCache.ContainsKey(bgType.ToString()))
			{
				dictCache.Add(bgType.ToString(), texture);
			}

			// The sprite covers the whole texture, with its pivot at the bottom-left corner
			// (Vector2.zero).
			var sp = SpriteUtil.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
			action(sp);

		}, false);
    }

    public void DestroyCache()
    {
        foreach (KeyValuePair<string, Texture2D> entry in dictCache)
        {
            var imgTexture = entry.Value;
            if (imgTexture != null)
            {
                DestroyImmediate(imgTexture, true);
                imgTexture = null;
            }
        }

        dictCache.Clear();
    }

    public void LoadImage(bool isCache = true)
    {
		LoadLocalImageToSprite(bgType, OnSpriteLoaded);


    }
}
