// Stand-in for the Foundation.Databinding library (Foundation.Databinding.Components.SliderBinder): shows a float member
// of the model (Value) on the Slider of its GameObject, through the tweenBehaviour beside it when there is one.
using System;
using Foundation.Databinding.View;
using UnityEngine;
using UnityEngine.UI;

namespace Foundation.Databinding.Components
{
    [RequireComponent(typeof(Slider))]
    [AddComponentMenu("Foundation/Databinding/SliderBinder")]
    public class SliderBinder : BindingBase
    {
        protected Slider Target;
        protected bool IsInit;

        [HideInInspector]
        public BindingInfo ValueBinding = new BindingInfo { BindingName = "Value" };

        protected void Awake()
        {
            Init();
        }

        public override void Init()
        {
            if (IsInit)
            {
                return;
            }
            IsInit = true;
            Target = GetComponent<Slider>();
            ValueBinding.Action = UpdateValue;
            ValueBinding.Filters = BindingFilter.Properties;
            ValueBinding.FilterTypes = new[] { typeof(float) };
        }

        private void UpdateValue(object arg)
        {
            if (Target == null)
            {
                return;
            }
            if (tweenBehaviour)
            {
                tweenBehaviour.DoAction(Target.value, arg, SetValue);
            }
            else
            {
                SetValue(arg);
            }
        }

        private void SetValue(object arg)
        {
            if (Target != null)
            {
                Target.value = arg == null ? 0f : Convert.ToSingle(arg);
            }
        }
    }
}
