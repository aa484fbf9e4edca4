using System;
using System.Collections.Generic;
using UnityEngine;
using BriteLix;

/// <summary>
/// Loads the character images (cut-ins, team menu icons, special-skill art ...) by resource id and
/// keeps them, per image kind, until cleared. Textures come from Resources.Load under
/// "Characters/&lt;resource id&gt;"; sprites cover the whole texture. Battle-only kinds are the
/// dynamic cache, dropped between battles; ClearCache drops everything.
/// </summary>
public class CharacterImageManager : Singleton<CharacterImageManager>
{
    private const string RESOURCE_PATH = "Characters/{0}";

    private readonly Dictionary<string, TextureData> textureCache = new Dictionary<string, TextureData>();
    private readonly Dictionary<string, Sprite> spriteCache = new Dictionary<string, Sprite>();
    private readonly HashSet<string> dynamicKeys = new HashSet<string>();

    private static string Key(string resourceId, MonsterImageEnum type)
    {
        return (int)type + ":" + resourceId;
    }

    /// <summary>
    /// Kinds loaded only for a battle's effects.
    /// </summary>
    private static bool IsDynamic(MonsterImageEnum type)
    {
        switch (type)
        {
            case MonsterImageEnum.CUT_IN:
            case MonsterImageEnum.SPECIAL:
            case MonsterImageEnum.ENEMY_SPECIAL:
            case MonsterImageEnum.CHAIN_CUT_IN:
            case MonsterImageEnum.DIE:
                return true;
        }
        return false;
    }

    private TextureData GetTexture(string resourceId, MonsterImageEnum type)
    {
        if (string.IsNullOrEmpty(resourceId))
        {
            return null;
        }
        string key = Key(resourceId, type);
        TextureData data;
        if (textureCache.TryGetValue(key, out data))
        {
            return data;
        }
        Texture2D texture = Resources.Load<Texture2D>(string.Format(RESOURCE_PATH, resourceId));
        if (texture == null)
        {
            return null;
        }
        data = new TextureData
        {
            MainTex = texture,
            Width = texture.width,
            Height = texture.height,
            UV0 = Vector2.zero,
            UV1 = Vector2.one
        };
        textureCache.Add(key, data);
        if (IsDynamic(type))
        {
            dynamicKeys.Add(key);
        }
        return data;
    }

    /// <summary>
    /// The callback gets the image, or null when the id is empty or nothing can be loaded.
    /// </summary>
    public void LoadResourceToTexture(string resourceId, MonsterImageEnum type, Action<TextureData> callback)
    {
        TextureData data = GetTexture(resourceId, type);
        if (callback != null)
        {
            callback(data);
        }
    }

    public void LoadResourceToSprite(string resourceId, MonsterImageEnum type, Action<Sprite> callback)
    {
        Sprite sprite = null;
        TextureData data = GetTexture(resourceId, type);
        if (data != null)
        {
            string key = Key(resourceId, type);
            if (!spriteCache.TryGetValue(key, out sprite))
            {
                Texture2D texture = data.MainTex;
                sprite = SpriteUtil.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                spriteCache.Add(key, sprite);
            }
        }
        if (callback != null)
        {
            callback(sprite);
        }
    }

    /// <summary>
    /// Loads every image of the list, then calls onDone once.
    /// </summary>
    public void PreloadResourceToTexture(List<string> resourceIds, MonsterImageEnum type, Action onDone)
    {
        if (resourceIds != null)
        {
            foreach (string id in resourceIds)
            {
                GetTexture(id, type);
            }
        }
        if (onDone != null)
        {
            onDone();
        }
    }

    /// <summary>
    /// Drops the battle-only images.
    /// </summary>
    public void ClearDynamicCache()
    {
        foreach (string key in dynamicKeys)
        {
            textureCache.Remove(key);
            spriteCache.Remove(key);
        }
        dynamicKeys.Clear();
    }

    public void ClearCache()
    {
        textureCache.Clear();
        spriteCache.Clear();
        dynamicKeys.Clear();
    }
}
