using System.Collections.Generic;
using UnityEngine;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

/// <summary>
/// Draws the QR code of a text (UTF-8, 256 x 256 pixels, black on white) into
/// qrcodeGenaralOutput, which stays null when the text cannot be encoded.
/// </summary>
public class QRCodeHelper
{
    public const int SIZE = 256;

    public Texture2D qrcodeGenaralOutput;

    public void GenaralQRCode(string text)
    {
        qrcodeGenaralOutput = null;
        if (string.IsNullOrEmpty(text))
        {
            return;
        }
        BitMatrix matrix;
        try
        {
            var hints = new Dictionary<EncodeHintType, object>
            {
                { EncodeHintType.CHARACTER_SET, "UTF-8" },
                { EncodeHintType.MARGIN, 1 }
            };
            matrix = new QRCodeWriter().encode(text, BarcodeFormat.QR_CODE, SIZE, SIZE, hints);
        }
        catch (System.Exception ex)
        {
            Logger.Log("QRCodeHelper: " + ex.Message);
            return;
        }
        var texture = new Texture2D(SIZE, SIZE);
        var pixels = new Color32[SIZE * SIZE];
        var black = new Color32(0, 0, 0, 255);
        var white = new Color32(255, 255, 255, 255);
        for (int y = 0; y < SIZE; y++)
        {
            for (int x = 0; x < SIZE; x++)
            {
                // Texture rows run bottom-up, the matrix top-down.
                pixels[(SIZE - 1 - y) * SIZE + x] = matrix[x, y] ? black : white;
            }
        }
        texture.SetPixels32(pixels);
        texture.Apply();
        qrcodeGenaralOutput = texture;
    }
}
