/*
 * Tears down cached game state in a fixed order when `DelayReset` is run as a coroutine. It waits
 * 0.2 seconds, then resets the log, the data cache references and the data caches, then resource
 * caches. After that come the service and static services and native data, and finally it unloads
 * unused assets and forces garbage collection. It yields one frame between steps, so the work is
 * spread over several frames rather than done at once. `ResetServiceAndStatic` runs only the
 * service and static steps, synchronously and without the delay.
 */
using UnityEngine;
using GarveTec;
using System.Collections;
using System;

namespace BriteLix
{
    public class ResetManager
    {
        public ResetManager()
        {
        }

        public static IEnumerator DelayReset()
        {
            // The 0.2 second wait runs before anything is reset, so work already queued for the
            // current frames can finish first.
            yield return new WaitForSeconds(0.2f);

            LANBETOLog.Reset();
            yield return null;
            // Cache references are reset before the caches themselves, so nothing still points
            // into a cache while it is being emptied.
            ResetDataCacheRef();
            yield return null;
            ResetDataCache();
            yield return null;
            ResetResource();
            yield return null;
            ResetService();
            yield return null;
            ResetStatic();
            yield return null;
            ResetNative();
            yield return null;
            // This runs after every cache and static holder has been cleared, so assets they kept
            // alive are now unreferenced and can be unloaded.
            Resources.UnloadUnusedAssets();
            yield return null;
            // The forced collection comes last so it reclaims the managed objects released by all
            // the earlier steps.
            System.GC.Collect();
            yield return null;
        }

        private static void ResetDataCacheRef()
        {
            CRUDFactory.ResetCacheRef();
        }

        private static void ResetDataCache()
        {
            CRUDFactory.ResetCache();
        }

        /// <summary>
        /// Empties the texture, streaming texture, asset bundle, character image and dependency
        /// caches. It then drops the asset bundle manager's `tmpCache` reference, unloads sprite
        /// atlas textures and clears the path cache.
        /// </summary>
        private static void ResetResource()
        {
            TextureManager.Instance.DestroyCache();
            StreamingTextureManager.Instance.DestroyCache();
            AssetBundleManager.Instance.ClearImmediateCache();
            AssetBundleManager.Instance.ClearMaterial();
            CharacterImageManager.Instance.ClearCache();
            DependenciesV3.Instance.DestroyAsset(null);
            AssetBundleManager.Instance.tmpCache = null;

            // `FindObjectsOfTypeAll` also returns textures that are not used by any scene object,
            // so loaded atlas textures are reached here as well.
            Texture2D[] listTexture = Resources.FindObjectsOfTypeAll<Texture2D>();

            foreach (Texture2D tex in listTexture)
            {
                // Matches by name prefix after trimming, so a texture named "
                // SpriteAtlasTexture-..." with a leading space is still unloaded.
                if (tex.name.Trim().StartsWith("SpriteAtlasTexture"))
                {
                    Resources.UnloadAsset(tex);
                }
            }
            PathHelper.ClearCache();
        }

        private static void ResetService()
        {
            SF.Reset();
        }

        private static void ResetStatic()
        {
            Battle.BattleAI.Reset();
            Battle.BattleService.Reset();
            RandomService.Reset();
            GachiService.Reset();
            StageService.Reset();
            TeamService.Reset();
            DeviceHelper.Reset();
            MissionService.Reset();
        }

        private static void ResetNative()
        {
            NativeHelper.ResetData();
        }

        private static void ResetSingleton()
        {
            MonoBehaviour[] listMB = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>();

            if (listMB != null)
            {
                foreach (MonoBehaviour mb in listMB)
                {
                    if (mb.gameObject.name.Trim().StartsWith("~"))
                    {
                        UnityEngine.Object.Destroy(mb.gameObject);
                    }
                }
            }
        }

        private static void CallBack(Action callback)
        {
            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Runs without a coroutine or frame yields and leaves data caches, resources and native
        /// data untouched.
        /// </summary>
        public static void ResetServiceAndStatic()
        {
            ResetService();
            ResetStatic();
        }
    }
}
