/*
 * Loads textures for MasterResource ids and turns them into sprites, keeping both in per-id caches
 * on a singleton. LoadResourceToSprite answers from the sprite cache first, then from the texture
 * cache, and otherwise starts LoadTexture. LoadTexture downloads through WWWTexture2DService and
 * calls back with the texture or with null. The callback can therefore run immediately or later.
 * DestroyCache and ClearCacheById destroy cached objects and drop their entries.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BriteLix;

public class TextureGachaManager : Singleton<TextureGachaManager>
{
    private Dictionary<string, Texture2D> dictCache = new Dictionary<string, Texture2D>();

    private Dictionary<string, Sprite> spriteCache = new Dictionary<string, Sprite>();

    private CRUD<AppData.MasterResource> crud
    {
        get { return CRUDFactory.GetCRUDByModel<AppData.MasterResource>(); }
    }

    public void LoadResourceToSprite(string resourceId, System.Action<Sprite> action)
    {
        // A null id answers null at once, before any dictionary lookup.
        if(resourceId == null)
        {
            action(null);
            return;
        }

        Sprite sprite;

        if(spriteCache.TryGetValue(resourceId, out sprite))
        {
            action(sprite);
        }
        else
        {
            Texture2D texture;

            if (dictCache.TryGetValue(resourceId, out texture))
            {
                // Uses the full texture rect with a zero pivot, the texture's bottom-left corner.
                sprite = SpriteUtil.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);

                action(sprite);

                // The ContainsKey guard stops Add from throwing when another load has already
                // cached the same id.
                if (!spriteCache.ContainsKey(resourceId)) spriteCache.Add(resourceId, sprite);
            }
            else
            {
                StartCoroutine(LoadTextureAndCreateSprite(resourceId, action));
            }
        }
    }

    private IEnumerator LoadTextureAndCreateSprite(string resourceId, System.Action<Sprite> action)
    {
        System.Action<Texture2D> onTextureLoaded = delegate(Texture2D texture)
        {
            if (texture != null)
            {
                var sprite = SpriteUtil.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);

                // Same guard as the cached path, since two downloads for one id can both finish.
                if (!spriteCache.ContainsKey(resourceId)) spriteCache.Add(resourceId, sprite);

                action(sprite);
            }
            else
            {
                action(null);
            }
        };

        yield return (StartCoroutine(LoadTexture(resourceId, onTextureLoaded)));
    }

    internal IEnumerator LoadTexture(string resourceId, System.Action<Texture2D> action, bool isCache = true)
    {
        System.Action<System.Action, Error, string> errorCallback = delegate (System.Action a1, Error e, string err)
        {
            action(null);
        };

        System.Action<string, Texture2D> onDownloaded = delegate(string str, Texture2D texture)
        {
            // Textures are cached only when isCache is true; the sprite path always passes the
            // default of true.
            if (isCache && !dictCache.ContainsKey(resourceId)) dictCache.Add(resourceId, texture);

            action(texture);
        };

        var master = crud.FindById(resourceId);

        if (master != null)
        {
            WWWTexture2DService.GetTexture2D(master, onDownloaded, errorCallback);
        }
        else
        {
            // An id with no MasterResource record reports null synchronously.
            action(null);
        }

        // The coroutine ends at once; the texture arrives later through the download callbacks.
        yield break;
    }

    private void Update()
    {
    }

    public void DestroyCache()
    {
        foreach (var kvp in dictCache)
        {
            var texture = kvp.Value;

            if (texture != null)
            {
                // DestroyImmediate with true also allows destroying asset objects; entries stay in
                // the dictionary until the Clear calls below.
                Object.DestroyImmediate(texture, true);
                texture = null;
            }
        }

        foreach (var kvp in spriteCache)
        {
            var sprite = kvp.Value;

            if (sprite != null)
            {
                Object.DestroyImmediate(sprite, true);
                sprite = null;
            }
        }

        dictCache.Clear();
        spriteCache.Clear();
    }

    /// <summary>
    /// Hides the base Instance and reads and writes the shared singleton field directly.
    /// </summary>
    public static new TextureGachaManager Instance
    {
        get { return (TextureGachaManager)Singleton<TextureGachaManager>.mInstance; }
        set { Singleton<TextureGachaManager>.mInstance = value; }
    }

    public void ClearCacheById(string id)
    {
        // Returns early when neither cache holds the id.
        if (!dictCache.ContainsKey(id) && !spriteCache.ContainsKey(id)) return;

        Texture2D texture;

        if (dictCache.TryGetValue(id, out texture))
        {
            Object.DestroyImmediate(texture, true);
            texture = null;
            dictCache.Remove(id);
        }
        Sprite sprite;

        if (spriteCache.TryGetValue(id, out sprite))
        {
            Object.DestroyImmediate(sprite, true);
            sprite = null;
            spriteCache.Remove(id);
        }
    }
}
