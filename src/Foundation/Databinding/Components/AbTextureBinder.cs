/*
 * Shows a texture on the attached RawImage, chosen once during Init from AssetBunbleName. An empty
 * name keeps the texture the RawImage started with. Any other name is passed to
 * StreamingTextureManager, whose callback swaps in the loaded texture.
 */
namespace Foundation.Databinding.Components
{
	using UnityEngine;
	using UnityEngine.UI;
	using Foundation.Databinding;
	using Foundation.Databinding.View;

	/// <summary>
	/// Texture binding.
	/// </summary>
	[RequireComponent(typeof(RawImage))]
	[AddComponentMenu("Foundation/Databinding/AbTextureBinder")]
	public class AbTextureBinder : BindingBase
	{
		protected RawImage Target;
		protected bool IsInit = false;

		protected Texture2D original;

		/// <summary>
		/// The content string.
		/// </summary>
		public string AssetBunbleName = string.Empty;

		protected void Awake()
		{
			this.Init();
		}

		public override void Init()
		{
			if (IsInit)
				return;

			IsInit = true;

			this.Target = base.GetComponent<RawImage>();
			// Kept so that an empty name can restore the texture set before Init; it is null if
			// that texture is not a Texture2D.
			original = Target.texture as Texture2D;
			this.UpdateLabel(AssetBunbleName);
		}

		private void UpdateLabel(string arg)
		{
			if (this.Target)
			{
				string assetName = arg as string;
				if(string.IsNullOrEmpty(assetName) == true)
				{
					Target.texture = original;
				}
				else
				{
					StreamingTextureManager.Instance.LoadStreamingAssetToTexture(assetName, (texture) =>
					{
						Target.texture = texture;
					}, true, false, true);
				}
			}
		}
	}
}
