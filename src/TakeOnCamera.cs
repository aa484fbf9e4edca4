/*
 * Renders each given prefab through a camera into a square texture, packs the shots into one atlas
 * and returns one sprite per shot. Each prefab is cloned under holder, and the clones are shown
 * one at a time on this object's layer while the camera renders into a temporary RenderTexture
 * that is read back into a Texture2D. After packing, the single shots are destroyed, the callback
 * receives the sprites, and Dispose destroys the clones. All of this runs synchronously inside
 * TakePictures.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

    public class TakeOnCamera : MonoBehaviour
    {
        public Camera cam;

        public int atlasSize = 512;
        public int picSize = 164;
        public GameObject holder;

        List<GameObject> _listToTake = new List<GameObject>();
        List<Texture2D> _listImages = new List<Texture2D>();

        public RenderTexture renderTexture;
        Texture2D _outPutAtlas;
        Action<List<Sprite>> _callback;

        public void TakePictures(List<GameObject> list, Action<List<Sprite>> callback)
        {
            _listImages.Clear();
            _callback = callback;
            _listToTake.Clear();
            Battle.CameraUtlis.On(cam, this.gameObject.layer);
            GameObject obj = null;
            for (int i = 0; i < list.Count; i++)
            {
                obj = Instantiate(list[i]);
                obj.transform.SetParent(holder.transform);
                // Clones start inactive, so only the clone being shot is visible when the camera
                // renders.
                obj.SetActive(false);
                _listToTake.Add(obj);
            }

            for (int i = 0; i < _listToTake.Count; i++)
            {
                obj = _listToTake[i];
                if (obj != null)
                {
                    var prevLayer = obj.layer;
                    // The clone is moved onto this object's layer for the shot and returned to its
                    // own layer afterwards.
                    obj.layer = this.gameObject.layer;
                    obj.SetActive(true);
                    obj.transform.localScale = Vector3.one;
                    obj.transform.localPosition = Vector3.zero;
                    RenderTexture r = new RenderTexture(picSize, picSize, 24);
                    cam.targetTexture = r;
                    cam.Render();
                    Texture2D tex = new Texture2D(picSize, picSize, TextureFormat.ARGB32, false);
                    // ReadPixels copies from RenderTexture.active, so r is made active for the
                    // read and the previous active texture is restored.
                    var prevActive = RenderTexture.active;
                    RenderTexture.active = r;
                    var rect = new Rect(0, 0, r.width, r.height);
                    tex.ReadPixels(rect, 0, 0);
                    tex.Apply();
                    RenderTexture.active = prevActive;
                    cam.targetTexture = renderTexture;
                    r.Release();
                    Destroy(r);
                    _listImages.Add(tex);
                    obj.SetActive(false);
                    obj.layer = prevLayer;
                }
            }

            _outPutAtlas = new Texture2D(atlasSize, atlasSize, TextureFormat.ARGB32, false);
            // PackTextures uses padding 1 and at most atlasSize pixels, may resize the atlas, and
            // returns rects in 0..1 units, one per shot in input order.
            Rect[] rectArray = _outPutAtlas.PackTextures(_listImages.ToArray(), 1, atlasSize);
            _listImages.ForEach(d =>
            {
                // The shots can be destroyed here because packing copied their pixels into the
                // atlas.
                GameUtil.DestroyObj(d, false);
            });
            List<Sprite> spriteList = new List<Sprite>();
            if (_callback != null)
            {
                for (int i = 0; i < rectArray.Length; i++)
                {
                    // Widths are read from the atlas after packing. For example, on a 512-pixel
                    // atlas a rect with x 0.5 and width 0.25 becomes pixel x 256 and width 128.
                    var pixelRect = new Rect(rectArray[i].x * _outPutAtlas.width,
                        rectArray[i].y * _outPutAtlas.height,
                        (rectArray[i].width * _outPutAtlas.width),
                        (rectArray[i].height * _outPutAtlas.height));
                    // Every sprite shares _outPutAtlas, so destroying that texture would break all
                    // of them.
                    spriteList.Add(SpriteUtil.Create(_outPutAtlas, pixelRect, Vector2.zero));
                }
                _callback.Invoke(spriteList);
            }
			// The camera target is set back to renderTexture even when the callback is null.
			cam.targetTexture = renderTexture;
            Dispose();
        }

        private void SetListActive(bool active)
        {
            for (int i = 0; i < _listToTake.Count; i++)
            {
                _listToTake[i].SetActive(active);
            }
        }

        public void Dispose()
        {
            for (int i = 0; i < _listToTake.Count; i++)
            {
                // Only the clones are destroyed; the source prefabs in the caller's list are left
                // alone.
                DestroyImmediate(_listToTake[i], true);
            }
            _listToTake.Clear();
            _listImages.Clear();
            _callback = null;
        }
    }
