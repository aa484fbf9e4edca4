namespace Foundation.Databinding.Components
{
	using System;
	using UnityEngine;
	using Foundation.Databinding.View;

	/// <summary>
	/// Fades a Spine monster on this object: the bound Alpha value (0..1) is written to the
	/// skeleton's alpha while isAlpha is set. Screens that fade the monster themselves call
	/// UpdateAlphaMD directly and clear isAlpha while it is hidden, so a bound update does not show
	/// it again.
	/// </summary>
	[RequireComponent(typeof(SkeletonAnimation))]
	[AddComponentMenu("Foundation/Databinding/SkeletonBinder")]
	public class SkeletonBinder : BindingBase
	{
		public bool isAlpha = true;

		protected SkeletonAnimation Skeleton;

		protected bool IsInit = false;

		[HideInInspector]
		public BindingInfo AlphaBinding = new BindingInfo
		{
			BindingName = "Alpha"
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

			Skeleton = base.GetComponent<SkeletonAnimation>();
			AlphaBinding.Action = UpdateAlpha;
			AlphaBinding.Filters = BindingFilter.Properties;
		}

		private void UpdateAlpha(object arg)
		{
			if (isAlpha && arg != null)
			{
				UpdateAlphaMD(Convert.ToSingle(arg));
			}
		}

		/// <summary>
		/// Sets the skeleton's alpha, e.g. 0 hides the monster and 1 shows it fully.
		/// </summary>
		public void UpdateAlphaMD(float value)
		{
			if (Skeleton == null)
			{
				Skeleton = base.GetComponent<SkeletonAnimation>();
			}
			if (Skeleton != null && Skeleton.skeleton != null)
			{
				Skeleton.skeleton.A = value;
			}
		}
	}
}
