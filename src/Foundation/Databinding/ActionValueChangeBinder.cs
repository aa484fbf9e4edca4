/*
 * Raises a serialized UnityEvent with no arguments whenever the bound property reports a new
 * value, whatever that value is. Awake runs Init, which wires the binding's callback once and
 * accepts properties of any type.
 */
namespace Foundation.Databinding
{
	using System;

	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.Serialization;

	using Foundation.Databinding.View;

	/// <summary>
	/// Triggers an event when the bound value changes.
	/// </summary>
	[AddComponentMenu("Foundation/Databinding/ActionValueChangeBinder")]
	public class ActionValueChangeBinder : BindingBase
	{
		protected bool IsInit = false;

		[HideInInspector]
		public BindingInfo Value = new BindingInfo
		{
			BindingName = "Object"
		};


		[Serializable]
		public class ActionOnValueChange : UnityEvent
		{

		}

		[FormerlySerializedAs("actionOnValueChange")]
		[SerializeField] private ActionOnValueChange actionOnValueChange = new ActionOnValueChange();

		protected void Awake()
		{
			this.Init();
		}

		/// <summary>
		/// The IsInit flag turns repeated calls into no-ops, so the callback is assigned only once.
		/// </summary>
		public override void Init()
		{
			if (IsInit)
				return;

			IsInit = true;

			Value.Action = UpdateValue;
			Value.Filters = BindingFilter.Properties;
			Value.FilterTypes = new[] { typeof(object) };
		}

		private void UpdateValue(object arg)
		{
			actionOnValueChange.Invoke();
		}
	}
}
