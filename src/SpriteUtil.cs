/*
 * Wraps Sprite.Create with zero extrude and full-rect meshes; the shorter overload uses 100 pixels
 * per unit.
 */
using UnityEngine;

public class SpriteUtil
{
	public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) {
		return Sprite.Create(texture, rect, pivot, 100, 0, SpriteMeshType.FullRect);
	}

	public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, int pixelPerUnit) {
		return Sprite.Create (texture, rect, pivot, pixelPerUnit, 0, SpriteMeshType.FullRect);
	}

}
