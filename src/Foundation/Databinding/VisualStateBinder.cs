/*
 * Shows the Targets objects only while a bound bool, string, int or enum property matches
 * ValidState, and hides them otherwise.
 */
using System.Linq;
using Foundation.Databinding.View;
using UnityEngine;

namespace Foundation.Databinding
{
	namespace Components
	{
		[AddComponentMenu("Foundation/Databinding/VisualStateBinder")]
		public class VisualStateBinder : BindingBase
		{
			public GameObject[] Targets;
			protected bool IsInit;
			public string ValidState = "true";

			[HideInInspector]
			public BindingInfo ValueBinding = new BindingInfo
			{
				BindingName = "State"
			};

			private void Awake()
			{
				Init();
			}

			private void UpdateState(object arg)
			{
                // Compares lower-cased text: bool true gives "True", which matches the default
                // "true". An enum matches by its name, an int by its digits, and null hides every
                // target.
                bool isTarget = arg != null && ValidState.ToLower() == arg.ToString().ToLower();
                
                
                foreach (var target in Targets.ToArray())
                {
                    target.SetActive(isTarget);
                }
			}


			public override void Init()
			{
				if (IsInit)
				{
					return;
				}

				IsInit = true;
				ValueBinding.Action = UpdateState;
				ValueBinding.Filters = BindingFilter.Properties;
				ValueBinding.FilterTypes = new[]
				{
					typeof(bool),
					typeof(string),
					typeof(int),
					typeof(System.Enum)
				};
			}
		}
	}
}
