/*
 * Responds to each change of a bound bool property named Value by passing every non-null target to
 * GameUtil.ActiveObject with false, and then in a second pass with true. With WaitFrame set, both
 * passes run one frame later in a coroutine. Otherwise they run at once, inside the binding
 * callback.
 */
namespace Foundation.Databinding.Components
{
	using UnityEngine;
	using Foundation.Databinding;
	using Foundation.Databinding.View;
	using System.Collections;
	using System.Linq;

	[AddComponentMenu("Foundation/Databinding/BlinkObjectBinder")]
	public class BlinkObjectBinder : BindingBase
	{
		public GameObject[] Targets;

		protected bool IsInit = false;

		public bool WaitFrame = false;

		[HideInInspector]
		public BindingInfo ValueBinding = new BindingInfo
		{
			Filters = BindingFilter.Properties,
			FilterTypes = new[] { typeof(bool) },
			BindingName = "Value"
		};

		void Awake()
		{
			this.Init();
		}

		[ContextMenu("DoDebug")]
		public void DoDebug()
		{
			Debug.Log(ValueBinding.BindingName);
		}

		private void UpdateState(object arg)
		{
			bool bActive = arg != null && ((bool)arg == true);
			if (WaitFrame)
			{
				StartCoroutine(UpdateAsync(bActive));
			}
			else
			{
				// All targets are handled with false before any of them is handled with true,
				// rather than each one in turn.
				foreach (var obj in Targets.ToArray())
				{
					if (obj != null)
					{
						GameUtil.ActiveObject(obj, false);
					}
				}

				foreach (var obj in Targets.ToArray())
				{
					if (obj != null)
					{
						GameUtil.ActiveObject(obj, true);
					}
				}
			}
		}

		IEnumerator UpdateAsync(bool b)
		{
			yield return 1;

			foreach (var obj in Targets.ToArray())
			{
				if (obj != null)
				{
					GameUtil.ActiveObject(obj, false);
				}
			}

			foreach (var obj in Targets.ToArray())
			{
				if (obj != null)
				{
					GameUtil.ActiveObject(obj, true);
				}
			}

		}

		public override void Init() 
		{
			if (IsInit)
				return;

			IsInit = true;

			ValueBinding.Action = UpdateState;
		}

	}
}
