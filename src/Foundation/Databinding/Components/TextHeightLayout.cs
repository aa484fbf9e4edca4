/*
 * Keeps a LayoutElement's preferred height equal to BaseHeight plus the Text's preferred height.
 * It recomputes whenever the Text marks its layout dirty, and once more a frame after start.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Foundation.Databinding.Components
{
	[AddComponentMenu("Foundation/uGUI/TextHeightLayout")]
	public class TextHeightLayout : MonoBehaviour {

		public LayoutElement Element;
		public Text Text;
		public int BaseHeight;
		public bool DebugMode;
		// Use this for initialization
		void Awake () {
			Text.RegisterDirtyLayoutCallback(this.Recalculate);
		}
		
		IEnumerator Start()
		{
			// Waits one frame so the text has been laid out. For example, BaseHeight 20 and a text
			// height of 48 give 68.
			yield return 1;
			Recalculate();
		}


		[ContextMenu("Recalculate")]
		void Recalculate()
		{
			if (DebugMode)
			{
				Element.preferredHeight = BaseHeight + Text.preferredHeight;
				Debug.Log(BaseHeight+ " "+Text.preferredHeight);
			}
			else
			{
				Element.preferredHeight = BaseHeight + Text.preferredHeight;
			}
		}
	}
}
