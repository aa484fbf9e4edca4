/*
 * Loads the sprite named by the FileName binding through the tip texture manager and fades it in.
 * Each new value first makes the image transparent, including an empty one, which leaves it hidden
 * without loading anything.
 */
using System;
using Foundation.Databinding.View;
using UnityEngine;
using UnityEngine.UI;

namespace Foundation.Databinding.Components
{
    [RequireComponent(typeof(Image))]
    [AddComponentMenu("Foundation/Databinding/ImageLinkBinder")]
    public class ImageMonsterCollectionBinder : BindingBase
    {
        protected Image Target;
        protected Sprite original;
        protected bool IsInit;

        [HideInInspector]
        public BindingInfo SpriteBinding = new BindingInfo { BindingName = "FileName" };

        protected void Awake()
        {
            Init();
        }
        /// <summary>
        /// Runs once. Binding updates are limited to strings.
        /// </summary>
        public override void Init()
        {
            if (IsInit)
            {
                return;
            }
            IsInit = true;
            Target = GetComponent<Image>();
            original = Target.sprite;

            SpriteBinding.Action = UpdateImage;
            SpriteBinding.Filters = BindingFilter.Properties;
            SpriteBinding.FilterTypes = new[] { typeof(string) };
        }
        /// <summary>
        /// Zeroes alpha before the request so the old sprite disappears while the new one loads.
        /// </summary>
        private void UpdateImage(object arg)
        {
            string imageId = arg != null ? arg.ToString() : string.Empty;
            
             Target.color = new Color(Target.color.r, Target.color.g, Target.color.b, 0);
            if (!String.IsNullOrEmpty(imageId))
            {
                TextureTipManager.Instance.LoadResourceToSprite(imageId, LoadImage, true);
            }
        }
        /// <summary>
        /// Callback from the texture manager. It swaps in the sprite and starts the fade with no
        /// check for a newer request.
        /// </summary>
        private void LoadImage(Sprite sprite)
        {   
            Target.sprite = sprite;
            FadeInImage();
        }
        /// <summary>
        /// Tweens alpha from 0 to 1 over the transition time. Each step keeps RGB and skips the
        /// update if the Image is gone.
        /// </summary>
        public void FadeInImage()
        {
            LeanTween.value(gameObject, 0, 1, GameDefine.TRANSITION_TIME).setOnUpdate(
                  (float alpha) =>
                  {
                      if (Target != null)
                      {
                          Target.color = new Color(Target.color.r, Target.color.g, Target.color.b, alpha);
                      }
                  });
        }
    }
}
