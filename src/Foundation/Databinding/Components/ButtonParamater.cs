namespace Foundation.Databinding.Components
{
	using UnityEngine;

	/// <summary>
	/// Marks a button whose ButtonNewBinder passes an extra parameter with its click; the binder
	/// looks it up on its own object when it initialises.
	/// </summary>
	[AddComponentMenu("Foundation/Databinding/ButtonParamater")]
	public class ButtonParamater : MonoBehaviour
	{
	}
}
