/*
 * Forwards clicks on the attached Button to a serialized UnityEvent that receives this GameObject.
 * A bound bool property named Enabled sets whether the Button is interactable. Init registers Call
 * on the Button's onClick, guarded by IsInit so it happens once, and hooks UpdateState to the
 * binding.
 */
namespace Foundation.Databinding.Components
{
	using System;
	using UnityEngine;
	using UnityEngine.UI;
	using UnityEngine.Events;

	using Foundation.Databinding.View;

	/// <summary>
	/// Button to trigger an event when clicked.
	/// </summary>
	[RequireComponent(typeof(Button))]
	[AddComponentMenu("Foundation/Databinding/ButtonNewBinder")]
	public class ButtonNewBinder : BindingBase
	{
		protected Button Button;
		protected ButtonParamater Paramater;

		/// <summary>
		/// Event raised on click, with the button's game object.
		/// </summary>
		[Serializable]
		public class OnCLickButtonListerner : UnityEvent<GameObject>
		{

		}

		[SerializeField]
		public OnCLickButtonListerner onClickButton;

		protected bool IsInit = false;

		[HideInInspector]
		public BindingInfo EnabledBinding = new BindingInfo
		{
			BindingName = "Enabled"
		};

		void Awake()
		{
			this.Init();
		}
		/// <summary>
		/// Also callable directly; the interactable check then blocks the event the same way it
		/// does for clicks.
		/// </summary>
		public void Call()
		{
			if (!Button.IsInteractable())
				return;

			if (onClickButton != null)
				onClickButton.Invoke(gameObject);
		}

		private void UpdateState(object arg)
		{
			Button.interactable = (bool)arg;
		}

		public override void Init()
		{
			if (IsInit)
				return;

			IsInit = true;

			Paramater = base.GetComponent<ButtonParamater>();
			Button = base.GetComponent<Button>();
			EnabledBinding.Action = UpdateState;
			EnabledBinding.Filters = BindingFilter.Properties;
			EnabledBinding.FilterTypes = new[] { typeof(bool) };

			Button.onClick.AddListener(Call);
		}
	}
}
