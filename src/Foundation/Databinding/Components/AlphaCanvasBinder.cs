/*
 * Drives the alpha of a CanvasGroup from a bound property named Value. Init fetches the
 * CanvasGroup on this object and hooks UpdateAlphaCanvas to the binding.
 */
namespace Foundation.Databinding.Components
{
	using UnityEngine;
	using Foundation.Databinding.View;

	[RequireComponent(typeof(CanvasGroup))]
	[AddComponentMenu("Foundation/Databinding/AlphaCanvasBinder")]
	public class AlphaCanvasBinder : BindingBase
	{
		public CanvasGroup CanvasGroup;


		protected bool IsInit = false;

		[HideInInspector]
		public BindingInfo CanvasGroupAlpha = new BindingInfo
		{
			BindingName = "Value"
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

			CanvasGroup = base.GetComponent<CanvasGroup>();
			CanvasGroupAlpha.Action = UpdateAlphaCanvas;
			CanvasGroupAlpha.Filters = BindingFilter.Properties;
		}

		private void UpdateAlphaCanvas(object arg)
		{
			// The unboxing cast needs a boxed float; a boxed int or double would throw
			// InvalidCastException.
			float value = (float)arg;
			if(CanvasGroup != null)
			{
				CanvasGroup.alpha = value;
			}
		}
	}
}
