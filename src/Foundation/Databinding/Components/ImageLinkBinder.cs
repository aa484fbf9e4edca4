/*
 * Shows a sprite on the attached Image whose name arrives through the FileName binding, and takes
 * a tint through the Color binding. The sprite is loaded either from a local path or through one
 * of two texture managers. UpdateLabel starts a load and OnSpriteLoaded applies the result.
 * oldimageId holds the last id that was applied, so a repeated value is skipped. It is reset to a
 * placeholder on Start, on disable and on an empty id, so the next value is loaded again. Optional
 * fading and layout sizing happen once the sprite arrives.
 */
using System;
using System.Collections;
using Foundation.Databinding.View;
using UnityEngine;
using UnityEngine.UI;

namespace Foundation.Databinding.Components
{
    [RequireComponent(typeof (Image))]
    [AddComponentMenu("Foundation/Databinding/ImageLinkBinder")]
    public class ImageLinkBinder : BindingBase
    {
        protected Image Target;
        /// <summary>
        /// Tint read from the Image during Init, or white if no Image was found.
        /// </summary>
        private Color _imageColor;
        protected bool IsInit;
        protected Sprite original;
        public bool isClearAfterHide = false;
        
        [HideInInspector]
        public BindingInfo SpriteBinding = new BindingInfo { BindingName = "FileName" };

        [HideInInspector]
        public BindingInfo ColorBinding = new BindingInfo { BindingName = "Color" };

        public bool IsLocal;
        public bool IsNotCache;

        public Sprite DefaultImage = null;
        public bool FadeAlphaOnLoad = true;
        public LayoutElement layout;
        public float offsetHeight = 0;
        public float withLayout = 0;
        public string PathFormat = string.Empty;
        public string imageId = null;
        public string localFile;

        /// <summary>
        /// Id of the sprite now shown, or this placeholder text when none has been applied by a
        /// load.
        /// </summary>
        private string oldimageId = "oldimageId";
        protected void Awake()
        {
            Init();
        }
        private void Start()
        {
            // Resetting the placeholder here and in OnDisable makes a re-enabled binder load its
            // id again, even if the id is unchanged.
            oldimageId = "oldimageId";
        }
        protected override void OnDisable()
        {
            oldimageId = "oldimageId";
            base.OnDisable();
        }
        /// <summary>
        /// Guarded by IsInit so Awake and any outside call wire the bindings only once. The sprite
        /// set on the Image beforehand is kept as the fallback for an empty id.
        /// </summary>
        public override void Init()
        {
            if (IsInit)
            {
                return;
            }

            IsInit = true;
            Target = GetComponent<Image>();

            if (Target)
            {
                _imageColor = Target.color;
            }
            else
            {
                _imageColor = Color.white;
            }

            original = Target.sprite;
            SpriteBinding.Action = UpdateLabel;
            SpriteBinding.Filters = BindingFilter.Properties;

            ColorBinding.Action = UpdateColor;
            ColorBinding.Filters = BindingFilter.Properties;
            // Only Color values reach UpdateColor, which relies on this when it casts its
            // argument.
            ColorBinding.FilterTypes = new[] { typeof(Color) };
        }
        /// <summary>
        /// Turns the bound value into an id, with null treated as empty. An empty id restores the
        /// original sprite. Otherwise it hides the image if fading is on and requests the sprite
        /// asynchronously.
        /// </summary>
        public void UpdateLabel(object arg)
        {
            if (Target)
            {
                imageId = arg != null ? arg.ToString() : string.Empty;
                if (!String.IsNullOrEmpty(imageId))
                {
                    // Skips a reload only when the id matches the last applied one and a sprite is
                    // still shown.
                    if (oldimageId.Equals(imageId)&& Target.sprite!=null)
                    {
                        return;
                    }
                    var color = Target.color;

                    if (FadeAlphaOnLoad)
                    {
                        // The image stays transparent until OnSpriteLoaded fades it in or sets it
                        // white.
                        color.a = 0;
                    }
                    Target.color = color;

                    if (IsLocal)
                    {
                        localFile = imageId;
                        if (!string.IsNullOrEmpty(PathFormat))
                        {
                            // For example, PathFormat "icons/{0}.png" with id "42" gives
                            // "icons/42.png".
                            localFile = string.Format(PathFormat, imageId);
                        }
                        // The path is copied at request time so a late callback can be compared
                        // with the current localFile and dropped if a newer request replaced it.
                        string localFileLamda = localFile;
                        StreamingTextureManager.Instance.LoadLocalImageToSprite(localFile, (s) =>
                        {
                            if (localFileLamda == localFile)
                            {
                                OnSpriteLoaded(s);
                            }

                        }
                            , true);
                    }
                    else
                    {
                        // Same guard for the remote path: a load finishing after the bound id
                        // changed is ignored.
                        string imageIdLamda = imageId;
                        Action<Sprite> action = s =>
                        {
                            if (imageIdLamda == imageId)
                            {
                                OnSpriteLoaded(s);
                            }

                        };
                        // IsNotCache picks the manager, and isClearAfterHide is passed only to the
                        // cached manager.
                        if (!IsNotCache)
                        {
                            TextureManager.Instance.LoadResourceToSprite(imageId, action, isClearAfterHide);
                        }
                        else
                        {
                            TextureTipManager.Instance.LoadResourceToSprite(imageId, action, false);
                        }

                    }
                }
                else
                {
                    // Empty input restores the design-time sprite and clears the remembered id.
                    Target.sprite = original;
                    oldimageId = "oldimageId";
                }
            }
        }
        /// <summary>
        /// Applies a loaded sprite, records its id, sizes the layout, then either fades the image
        /// in or sets it to opaque white.
        /// </summary>
        public void OnSpriteLoaded(Sprite sprite)
        {
            if (Target != null)
            {
                Target.sprite = sprite;
                if (imageId != null)
                {
                    oldimageId = imageId;
                }

                if (layout != null && sprite != null)
                {
                    // Keeps the sprite's aspect ratio at width withLayout plus offsetHeight. For
                    // example, bounds 200×100 with withLayout 300 and offset 10 give
                    // 100*300/200+10 = 160.
                    layout.preferredHeight = ((sprite.bounds.size.y * withLayout) / sprite.bounds.size.x) + offsetHeight;
                }
                if (Target.sprite != null)
                {
                    Target.sprite.texture.wrapMode = TextureWrapMode.Clamp;
                }
                if (!FadeAlphaOnLoad)
                {
                    // Without fading, the color is replaced by plain white and the method returns
                    // before the DefaultImage fallback below.
                    Target.color = Color.white;
                    return;
                }
                else
                {
                    // Coroutines cannot start on an inactive object, so an inactive object is made
                    // visible at once instead.
                    if (gameObject.activeSelf && gameObject.activeInHierarchy)
                    {
                        StartCoroutine("FaceOnLoad");
                    }
                    else
                    {
                        Target.color = Color.white;
                    }
                }

                // Reached only on the fading path. A null result is replaced by DefaultImage when
                // one is set.
                if (sprite == null && DefaultImage != null)
                {
                    Target.sprite = DefaultImage;
                }
            }
        }
        /// <summary>
        /// Tweens alpha from 0 to 1 over the transition time. After waiting that long it sets alpha
        /// to 1, so the image ends fully opaque even if the last tween step fell short.
        /// </summary>
        private IEnumerator FaceOnLoad()
        {
            LeanTween.value(gameObject, 0, 1, GameDefine.TRANSITION_TIME)
                .setOnUpdate((val) =>
                {
                    updateAlpha(val);
                });
            yield return new WaitForSeconds(GameDefine.TRANSITION_TIME);
            updateAlpha(1);
        }

        public void updateAlpha(float val)
        {
            if (Target != null)
            {
                // Keeps the current RGB and replaces only alpha.
                Target.color = new Color(Target.color.r, Target.color.g, Target.color.b, val);
            }
        }

        private void UpdateColor(object arg)
        {
            if (Target)
            {
                // The direct cast is backed by ColorBinding accepting only Color values.
                Target.color = (Color)arg;
            }
        }
    }
}
