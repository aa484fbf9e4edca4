/*
 * Binds a state value to sets of GameObjects. Each StateValue entry lists objects that are shown
 * only while the bound value matches that entry's Value. Init runs once from Awake, registers
 * UpdateState as the binding action and limits the source to bool, string, int or enum properties.
 */
using Foundation.Databinding.View;
using System;
using UnityEngine;

namespace Foundation.Databinding.Components
{
    [AddComponentMenu("Foundation/Databinding/VisualStatesBinderForList")]
    public class VisualStatesBinderForList : BindingBase
    {
        [System.Serializable]
        public struct StateValue
        {
            public GameObject[] Target;
            public string Value;
        }
		public StateValue[] Targets;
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
                    // With IntConvert, a null value counts as 0. The cast unboxes, so the bound
                    // property must hold an int, and an entry Value that is not an integer makes
                    // int.Parse throw.
                    int value = arg == null ? 0 : (int)arg;
                    foreach (var state in item.Target)
                    {
                        state.SetActive((value == int.Parse(item.Value)));
                    }
                    
                }
                else
                {
                    // The value is compared as a lower-cased string, and a null value matches no
                    // entry. Null objects are skipped in this branch.
                    bool isActive = arg != null ? item.Value.ToLower() == arg.ToString().ToLower() : false;
                    foreach (var state in item.Target)
                    {
                        if (state != null)
                        {
                            state.SetActive(isActive);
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
            ValueBinding.Action = UpdateState;
            ValueBinding.Filters = BindingFilter.Properties;
            ValueBinding.FilterTypes = new Type[] { typeof(bool), typeof(string), typeof(int), typeof(System.Enum) };
        }
    }
}
