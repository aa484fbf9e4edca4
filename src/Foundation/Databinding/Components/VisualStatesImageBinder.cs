/*
 * Swaps MainImage's sprite according to a bound state value. Each Targets entry pairs a Value with
 * a sprite, and the first matching entry wins. A match sets the sprite with an opaque white tint,
 * or makes the image fully transparent if the entry's sprite is null. Matching compares ints when
 * IntConvert is set and otherwise compares strings ignoring case. Init runs once from Awake, falls
 * back to the Image on this object, and registers the handler for bool, string, int or enum
 * properties.
 */
using Foundation.Databinding.View;
using System;
using UnityEngine;

namespace Foundation.Databinding.Components
{
    [AddComponentMenu("Foundation/Databinding/VisualStatesImageBinder")]
    public class VisualStatesImageBinder : BindingBase
    {
        [System.Serializable]
        public struct StateValue
        {
            public Sprite Target;
            public string Value;
        }
        public StateValue[] Targets;
        public UnityEngine.UI.Image MainImage;
        public bool IntConvert;

        [HideInInspector]
        public BindingInfo ValueBinding = new BindingInfo { BindingName = "State" };

        protected bool IsInit;

        private void Awake()
        {
            Init();
        }

        private void UpdateState(object arg)
        {
            foreach (var item in Targets)
            {
                if (IntConvert)
                {
                    // Example: a bound value of 2 with entries "1" and "2" selects the second
                    // entry. A null value becomes 0 and would match an entry "0".
                    int value = arg == null ? 0 : (int)arg;
                    var isActive = value == int.Parse(item.Value);

                    if (isActive)
                    {
                        if (item.Target != null)
                        {
                            MainImage.color = new Color32(255, 255, 255, 255);
                            MainImage.sprite = item.Target;
                            break;
                        }
                        else
                        {
                            // Alpha 0 hides the image while its previous sprite stays assigned.
                            MainImage.color = new Color32(255, 255, 255, 0);
                            break;
                        }
                    }
                }
                else
                {
                    var isActive = arg != null ? item.Value.ToLower() == arg.ToString().ToLower() : false;

                    if (isActive)
                    {
                        if (item.Target != null)
                        {
                            MainImage.color = new Color32(255, 255, 255, 255);
                            MainImage.sprite = item.Target;
                            break;
                        }
                        else
                        {
                            MainImage.color = new Color32(255, 255, 255, 0);
                            break;
                        }
                    }
                }
               
            }
        }

        public override void Init()
        {
            if (IsInit)
            {
                return;
            }

            IsInit = true;

            // With this fallback, MainImage need not be wired in the Inspector when the Image sits
            // on this GameObject.
            if (MainImage == null)
                MainImage = GetComponent<UnityEngine.UI.Image>();

            ValueBinding.Action = UpdateState;
            ValueBinding.Filters = BindingFilter.Properties;
            ValueBinding.FilterTypes = new Type[] { typeof(bool), typeof(string), typeof(int), typeof(System.Enum) };
        }

        public void OnDestroy()
        {
            MainImage = null;
            // Drops the image and sprite references held by this component.
            for (int i = 0; i < Targets.Length; i++)
            {
                Targets[i].Target = null;
            }
        }
    }
}
