using UnityEngine;
using ProtoTurtle.BitmapDrawing;

public class Example : MonoBehaviour
{
    void Start()
    {
        // Renderer.material returns this renderer's own material instance, so the texture is set
        // on this object only.
        Material m = GetComponent<Renderer>().material;
        // 512x512 RGB24 with no mipmaps, so only the base level is written by the draws below.
        Texture2D tex = new Texture2D(512, 512, TextureFormat.RGB24, false);
        tex.wrapMode = TextureWrapMode.Clamp;
        m.SetTexture(0, tex);

        //draw a green rectangle from bottom left to top right
        tex.DrawFilledRectangle(new Rect(0, 0, 120, 120), Color.green); 

        //Draw a red rectangle outline
        tex.DrawRectangle(new Rect(0, 0, 120, 60), Color.red);  
 
        //Draw a large cyan circle outline in the center 
        tex.DrawCircle(256, 256, 100, Color.cyan);

        //Draw a grey filled circle in the center
        tex.DrawFilledCircle(256, 256, 50, Color.grey);

        //Draw a circle outline in the bottom left corner radius of 512
        tex.DrawCircle(0, 0, 512, Color.red);

        //Draw a black line from 120,60 to 256,256
        tex.DrawLine(new Vector2(120, 60), new Vector2(256, 256), Color.black);

        // Uploads every SetPixel and SetPixels write made above in one go. Without it none of the
        // drawing appears.
        tex.Apply(); 
    }
}
