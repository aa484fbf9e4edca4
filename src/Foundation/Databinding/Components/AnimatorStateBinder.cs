/*
 * Swaps the Animator's controller according to a bound integer property named FileName. Init
 * caches the Animator and hooks UpdateLabel to the binding. Each update uses the value as an index
 * into AnimatorList, which is filled in the Inspector.
 */
namespace Foundation.Databinding.Components 
{
	using System;
	using System.Collections.Generic;

    using UnityEngine;
	using UnityEngine.UI;
	using Foundation.Databinding;
	using Foundation.Databinding.View;

	/// <summary>
	/// Animator controller binding.
	/// </summary>
	[RequireComponent(typeof(Animator))]
	[AddComponentMenu("Foundation/Databinding/AnimatorStateBinder")]
	public class AnimatorStateBinder : BindingBase
	{

        protected Animator Target;
        protected bool IsInit = false;
        public List<RuntimeAnimatorController> AnimatorList;
        int index = 0;

        [HideInInspector]
        public BindingInfo IndexBinder = new BindingInfo
        {
            BindingName = "FileName"
        };

        public string PathFormat = string.Empty;


		protected void Awake()
		{
			this.Init();
		}

		public override void Init()
		{
			if (IsInit)
				return;

			IsInit = true;

            Target = this.GetComponent<Animator>();
            IndexBinder.Action = UpdateLabel;
            IndexBinder.Filters = BindingFilter.Properties;
        }

        private void UpdateLabel(object arg)
        {
            if (Target)
            {
                // The value must be a boxed int. Indices past the end of the list and null entries
                // leave the current controller unchanged; for example, with three controllers an
                // index of 3 does nothing.
                index = (int)arg;
                if (index < AnimatorList.Count)
                {
                    if (AnimatorList[index] != null)
                    {
                        Target.runtimeAnimatorController = AnimatorList[index];
                    }
                }
            }
        }
    }
}
