using UnityEngine;

/// <summary>
/// A texture with the part of it to show: MainTex, its size (Width x Height), the UV rectangle UV0..UV1 and
/// whether it is drawn flipped.
/// </summary>
public class TextureData
{
    public Texture2D MainTex;
    public float Width;
    public float Height;
    public Vector2 UV0;
    public Vector2 UV1 = Vector2.one;
    public bool Flip;
}
