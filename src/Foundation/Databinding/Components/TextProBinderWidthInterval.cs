/*
 * Does the same label and color binding as the TextMeshProUGUI binder, plus a System.Timers timer
 * that periodically re-reads the bound label property so time-based text stays current. The timer
 * fires once, queues a refresh through Loom, and is then re-armed with the time left until the
 * next whole multiple of TimeInterval within the minute. Resuming from pause triggers the same
 * refresh.
 */
using System;
using Foundation.Databinding.View;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Foundation.Databinding.Components
{
	[RequireComponent(typeof(TextMeshProUGUI))]
	[AddComponentMenu("Foundation/Databinding/TextProBinder")]
	public class TextProBinderWidthInterval : BindingBase
	{
		public enum StringFormatType { NONE, SHORT_DATE, CURRENCY , SHORT_DATE_2}
		
		public enum TimeIntervalType { OneMinute = 60000, HaftMinute = 30000, QuarterMinute = 15000,Second = 1000}

		public System.Timers.Timer t;
		protected TextMeshProUGUI Label;
		public StringFormatType FormatLabel;
		public bool IsFormatStringKey;
		public string FormatString = string.Empty;
		public TimeIntervalType TimeInterval = TimeIntervalType.OneMinute;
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
			if (IsInit)
			{
				return;
			}

			IsInit = true;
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
			ColorBinding.FilterTypes = new System.Type[]
			{
				typeof(Color)
			};
			
			InitScheduler();
		}

		void InitScheduler()
		{
			// The timer is created only in play mode; in edit mode any existing one is stopped
			// instead.
			if (UnityEngine.Application.isPlaying)
			{
				t = new System.Timers.Timer();
				// The timer is one-shot, and each tick re-arms it with a freshly computed interval
				// so the ticks stay aligned to the clock.
				t.AutoReset = false;
				t.Elapsed += TimeElapsed;
				t.Interval = GetInterval();
				t.Start();
			}
			else
			{
				if (t != null)
				{
					t.Stop();
				}
			}
		}
		
		private void UpdateLabel(object arg)
		{
			if (Label)
			{
				if (tweenBehaviour)
				{
					tweenBehaviour.DoAction(Label.text, arg, this.UpdateLabelUI);
				}
				else
				{
					UpdateLabelUI(arg);
				}
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
		}

		double GetInterval()
		{
			var now = DateTime.Now;
			// Takes the milliseconds left in the current minute modulo the step. At 20.5 s with
			// QuarterMinute, (40*1000 - 500) % 15000 = 9500, so the next tick lands at 30 s.
			var interval = ((60 - now.Second) * 1000 - now.Millisecond) % (int) TimeInterval;
			// An exact boundary gives 0, which a Timer interval cannot be, so a full step is used
			// instead.
			if (interval == 0)
				return (int)TimeInterval;
			return interval;
		}
		
		private void TimeElapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Unity's equality reports a destroyed component as null, so a tick after destruction
			// neither refreshes nor re-arms.
			if (this != null)
			{
				// Elapsed is raised on a thread-pool thread, so the Unity work is handed to Loom
				// rather than run here.
				Loom.QueueOnMainThread(() =>
				{
					UpdateValue();
				});
				
				t.Interval = GetInterval();
				t.Start();
			}
		}
		
		void UpdateValue()
		{
			if (this.Context != null && this.Context.DataInstance != null)
			{
				// Reads the bound member directly by reflection, so the label refreshes even when
				// the view model raised no change.
				var value = GetPropValue(this.Context.DataInstance, this.LabelBinding.MemberName);
				UpdateLabel(value);
			}
		}
		
		void OnApplicationPause( bool pauseStatus)
		{
			if (!pauseStatus)
			{
				UpdateValue();
			}
		}
		
		public static object GetPropValue(object src, string propName)
		{
			return src.GetType().GetProperty(propName).GetValue(src, null);
		}
		
		private void UpdateLabelUI(object arg)
		{
			var value = arg == null ? string.Empty : arg.ToString();
			if (Label)
			{
				// Only the two date formats are applied here; CURRENCY leaves the value as
				// ToString gave it.
				switch (FormatLabel)
				{
					case StringFormatType.SHORT_DATE:
						long timestamp = long.Parse(value);
						value = TimeHelper.TimeSpanToMonthDay(timestamp);
						break;
					case StringFormatType.SHORT_DATE_2:
						timestamp = long.Parse(value);
						value = TimeHelper.TimeSpanToMonthDayShort(timestamp);
						break;
				}
				
				if(string.IsNullOrEmpty(FormatString)){
					if (DebugMode)
					{
						Debug.Log(FormatString);
					}
					Label.text = value;
				}else{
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
