/*
 * Binds a TextMeshProUGUI label to two view-model properties: a "Label" value shown as text and a
 * "Color" value applied to its color. Init finds the label and wires each BindingInfo to its
 * handler. Incoming label values then pass through an optional tween, optional date or currency
 * formatting and an optional format string before being written.
 */
using Foundation.Databinding.View;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Foundation.Databinding.Components
{
	[RequireComponent(typeof(TextMeshProUGUI))]
	[AddComponentMenu("Foundation/Databinding/TextProBinder")]
	public class TextProBinder : BindingBase
	{
		public enum StringFormatType { NONE, SHORT_DATE, CURRENCY , SHORT_DATE_2}
		protected TextMeshProUGUI Label;
		public StringFormatType FormatLabel;
		public bool IsFormatStringKey;
		public string FormatString = string.Empty;
		protected bool IsInit;
		
		[HideInInspector]
		public BindingInfo LabelBinding = new BindingInfo
		{ 
			BindingName = "Label"
		};
		
		[HideInInspector]
		public BindingInfo ColorBinding = new BindingInfo
		{ 
			BindingName = "Color" 
		};
		
		protected void Awake()
		{
			Init();
		}

		public override void Init()
		{
			// Init can run from Awake or be called from outside, and the flag makes repeated calls
			// do nothing.
			if (IsInit)
			{
				return;
			}

			IsInit = true;
			// Searches the children, which includes this object, and then the object itself. If
			// both fail, the handlers below skip every update because they test Label.
			Label = GetComponentInChildren<TextMeshProUGUI>();
			if (Label == null)
			{
				Label = GetComponent<TextMeshProUGUI>();
			}
			
			if (Label == null)
			{
				Debug.Log("Text Not Found",this.gameObject);
			}

			LabelBinding.Action = UpdateLabel;
			LabelBinding.Filters = BindingFilter.Properties;
			
			ColorBinding.Action = UpdateColor;
			ColorBinding.Filters = BindingFilter.Properties;
			// Only Color-typed properties are offered, which the cast in UpdateColor relies on.
			ColorBinding.FilterTypes = new System.Type[]
			{
				typeof(Color)
			};
		}

		private void UpdateLabel(object arg)
		{
			if (Label)
			{
				if (tweenBehaviour)
				{
					// The tween receives the current text and the new value, and calls
					// UpdateLabelUI to write each result.
					tweenBehaviour.DoAction(Label.text, arg, this.UpdateLabelUI);
				}
				else
				{
					UpdateLabelUI(arg);
				}
			}
		}

		private void UpdateLabelUI(object arg)
		{
			var value = arg == null ? string.Empty : arg.ToString();
			if (Label)
			{
				switch (FormatLabel)
				{
					case StringFormatType.SHORT_DATE:
						// The value must be an integer string here; long.Parse throws on anything
						// else, including the empty string made from null.
						long timestamp = long.Parse(value);
						value = TimeHelper.TimeSpanToMonthDay(timestamp);
						break;
					case StringFormatType.SHORT_DATE_2:
						timestamp = long.Parse(value);
						value = TimeHelper.TimeSpanToMonthDayShort(timestamp);
						break;
					case StringFormatType.CURRENCY:
						value = GUIUtils.FormatNumber(long.Parse(value));
						break;
				}
				
				if(string.IsNullOrEmpty(FormatString)){
					if (DebugMode)
					{
						Debug.Log(FormatString);
					}
					Label.text = value;
				}else{
					// The value fills placeholder {0}, so FormatString "x{0}" with value "5" shows
					// "x5".
					Label.text =  string.Format (FormatString, value);
				}
			}
		}

		private void UpdateColor(object arg)
		{
			if (Label)
			{
				Label.color = (Color) arg;
			}
		}
	}
}
