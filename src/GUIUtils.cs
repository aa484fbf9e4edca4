/*
 * Loads image files into Unity textures, and formats counts with digit grouping.
 */
using System.IO;
using UnityEngine;

public class GUIUtils {
	private static readonly long MAX_NUM = 1000000000;

	public static Texture2D GetTexture2DFromPath (string filePath) {
		Texture2D texture2D = null;

		if (!string.IsNullOrEmpty (filePath)) {
			var path = Path.Combine (PathHelper.FilePath, filePath);

			if (File.Exists (path)) {
				var imageByte = File.ReadAllBytes (path);

				// The 2x2 size is only a placeholder, because LoadImage resizes the texture to
				// match the image.
				texture2D = new Texture2D (2, 2);

				texture2D.LoadImage (imageByte);
			}
		}

		return texture2D;
	}

	public static string FormatNumber(long number) {
		if(number >= MAX_NUM)
		{
			number = MAX_NUM - 1;
		}

		// Values below 10, including negatives, skip the 0,0 pattern, which would pad 5 to 05.
		if(number < 10)
		{
			return number.ToString();
		}

		return string.Format("{0:0,0}", number);
	}
}
