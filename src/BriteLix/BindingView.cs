using UnityEngine;

#if FOUNDATION_V3_EXISTS
namespace BriteLix
{
	/**
     * Bind two views with complete Foundation support.
     */
	public class BindingView : MonoBehaviour
	{
		
		public View sourceView;

		public string sourceParam;

		public View destView;

		public string destParam;

		// Use this for initialization
		void Start ()
		{
			if (sourceView == null) {
				sourceView = GetComponent<View>();
			}
			destView.SetParam(destParam, sourceView.GetParam(sourceParam));
		}
		
	}
}
#endif
