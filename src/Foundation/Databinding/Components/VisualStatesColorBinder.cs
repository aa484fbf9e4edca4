/*
 * Sets MainImage's colour from a bound state value. The first Targets entry whose Value equals the
 * value, ignoring case, supplies the colour. When no entry matches, or the value is null, the
 * image keeps its current colour. Init runs once from Awake and registers UpdateState for bool,
 * string, int or enum properties.
 */
using Foundation.Databinding.View;
using System;
using UnityEngine;

namespace Foundation.Databinding.Components
{
    [AddComponentMenu("Foundation/Databinding/VisualStatesColorBinder")]
    public class VisualStatesColorBinder : BindingBase
    {
        [System.Serializable]
        public struct StateValue
        {
            public Color32 Target;
            public string Value;
        }
        public UnityEngine.UI.Image MainImage;
        public StateValue[] Targets;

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
                var isActive = arg != null ? item.Value.ToLower() == arg.ToString().ToLower() : false;

                if (isActive)
                {
                    MainImage.color = item.Target;
                    // Because of this break, the first entry wins when several entries share the
                    // same Value.
                    break;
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
            ValueBinding.Action = UpdateState;
            ValueBinding.Filters = BindingFilter.Properties;
            ValueBinding.FilterTypes = new Type[] { typeof(bool), typeof(string), typeof(int), typeof(System.Enum) };
        }

        public void OnDestroy()
        {
            MainImage = null;
        }
    }
}
