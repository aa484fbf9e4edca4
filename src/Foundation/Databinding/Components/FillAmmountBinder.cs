/*
 * Sets the fill amount of the attached Image from a bound float property named FillValue. Init
 * caches the Image and hooks UpdateFill to the binding with a float type filter, once.
 */
namespace Foundation.Databinding.Components
{
    using UnityEngine;
    using UnityEngine.Events;
	using UnityEngine.UI;
	using Foundation.Databinding;
	using Foundation.Databinding.View;

	[RequireComponent(typeof(Image))]
	[AddComponentMenu("Foundation/Databinding/FillAmmountBinder")]
	public class FillAmmountBinder : BindingBase
	{
		protected Image Target;

		protected bool IsInit = false;

		[HideInInspector]
		public BindingInfo FillValueBinding = new BindingInfo
		{
			BindingName = "FillValue"
		};

		protected void Awake()
		{
			this.Init();
		}

		public override void Init()
		{
			if (IsInit)
				return;

			IsInit = true; 

			this.Target = base.GetComponent<Image>();
			this.FillValueBinding.Action = UpdateFill;
			this.FillValueBinding.Filters = BindingFilter.Properties;
			this.FillValueBinding.FilterTypes = new[] { typeof(float) };
		}

		private void UpdateFill(object arg)
		{
			if (this.Target)
			{
				// The cast unboxes a float, so the bound property must be declared as float, not
				// int or double.
				this.Target.fillAmount = (float)arg;
			}
		}
	}
}
