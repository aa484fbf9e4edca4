/*
 * Shows or hides the MeshRenderer on this object from a bound float property named Value, hooked
 * up once in Init.
 */
namespace Foundation.Databinding.Components
{
	using UnityEngine;
	using Foundation.Databinding.View;

	[RequireComponent(typeof(MeshRenderer))]
	[AddComponentMenu("Foundation/Databinding/AlphaSkeletonBinder")]
	public class AlphaSkeletonBinder : BindingBase
	{
		protected MeshRenderer MeshRenderer;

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

			MeshRenderer = base.GetComponent<MeshRenderer>();
			CanvasGroupAlpha.Action = UpdateAlphaCanvas;
			CanvasGroupAlpha.Filters = BindingFilter.Properties;
		}

		private void UpdateAlphaCanvas(object arg)
		{
			float value = (float)arg;
			if (MeshRenderer != null)
			{
				// Only an exact 1 enables the renderer; any other value, such as 0.5 or 0.999,
				// disables it. The cast above expects a boxed float.
				MeshRenderer.enabled = value == 1 ? true : false ;
			}
		}
	}
}
