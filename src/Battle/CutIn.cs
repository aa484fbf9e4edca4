using UnityEngine;

namespace Battle
{
	/// <summary>
	/// The cut-in of a monster's large image that plays when a skill starts: the image goes into
	/// the cut-in material (and its RawImage, where there is one), cropped to the image's part of
	/// its texture.
	/// </summary>
	public class CutIn : MonoBehaviour
	{
		public Material material;
		public UnityEngine.UI.RawImage image;
		public string textureProperty = "_MainTex";

		public void ShowCutIn(TextureData texture)
		{
			if (texture == null)
			{
				return;
			}
			if (material != null)
			{
				material.SetTexture(textureProperty, texture.MainTex);
			}
			if (image != null)
			{
				image.texture = texture.MainTex;
				image.uvRect = new Rect(texture.UV0.x, texture.UV0.y, texture.UV1.x - texture.UV0.x, texture.UV1.y - texture.UV0.y);
			}
		}
	}
}
