/*
 * Calls the ButtonBinder on this object when Key is released, checked each frame. It only does so
 * while both components are enabled and the Button is interactable.
 */
namespace Foundation.Databinding.Components
{
	using UnityEngine;
	using UnityEngine.UI;
	using Foundation.Databinding.View;

	/// <summary>
	/// Triggers the button binder when a key is released.
	/// </summary>
	[RequireComponent(typeof(Button))]
	[RequireComponent(typeof(ButtonBinder))]
	[AddComponentMenu("Foundation/Databinding/ButtonKey")]
	public class ButtonKey : MonoBehaviour
	{
		protected Button Button;
		protected ButtonBinder Binder;

		public KeyCode Key;
		public bool RequireDouble;
		protected float lastHit = 0;

		void Awake()
		{
			this.Binder = base.GetComponent<ButtonBinder>();
			this.Button = base.GetComponent<Button>();
		}

		void Update()
		{
			if (!Button.enabled || !Binder.enabled)
				return;
			if (!Button.IsInteractable())
				return;

			if (Input.GetKeyUp(Key))
			{
				if (RequireDouble)
				{
					// A release within 0.2 seconds of the stored one fires: releases at 5.0 and
					// 5.15 fire, since 5.2 > 5.15. The reset to 0 makes a third quick release
					// start a new pair.
					if (lastHit + 0.2f > Time.time)
					{
						//double click
						Binder.Call();
						lastHit = 0;
					}
					else
					{
						lastHit = Time.time;
					}
				}
				else
				{
					Binder.Call();
				}
			}
		}
	}
}
