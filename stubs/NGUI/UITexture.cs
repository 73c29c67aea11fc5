// Stands in for NGUI's UITexture: a widget showing a whole texture.
using UnityEngine;

public class UITexture : UIBasicSprite
{
    public Texture mainTexture;
    // NGUI draws a texture with its colored shader until one is set
    public Shader shader = Shader.Find("Unlit/Transparent Colored");

    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        if (mainTexture != null)
        {
            width = mainTexture.width;
            height = mainTexture.height;
        }
    }
}
