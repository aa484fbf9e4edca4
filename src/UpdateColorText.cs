/*
 * Copies the image's color onto the text every frame while active.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class UpdateColorText : MonoBehaviour
{
	public TextMeshPro text;

	public Image image;

	private void Update()
	{
		if (base.gameObject.activeSelf)
		{
			this.text.color = this.image.color;
		}
	}
}
