// Stand-in for the Translucent Image asset (LeTai.Asset.TranslucentImage): an Image with a sprite blending amount; no blur is drawn.
namespace LeTai.Asset.TranslucentImage
{
    public class TranslucentImage : UnityEngine.UI.Image
    {
        public float spriteBlending = 0.65f;
    }
}
