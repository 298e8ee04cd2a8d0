/*
 * Produces a smaller, blurred copy of a texture on the CPU. Each 2^downsample square block is
 * averaged into one pixel, and then each pixel is replaced with the mean of its (2·blurSize+1)²
 * neighbourhood. The source must be readable for GetPixels.
 */
using UnityEngine;

// Makes the blurred copy of a gameplay background: the texture is shrunk by 2^downsample and box-blurred.
public class BlurTextureGen
{
    /// <summary>
    /// Static, so every instance shares it; the default of 1 halves each side, so 100×60 becomes
    /// 50×30.
    /// </summary>
    public static int downsample = 1;
    public int blurSize = 2;

    public Texture2D GenerateBlurredTexture(Texture2D src)
    {
        int f = 1 << downsample;
        int w = Mathf.Max(1, src.width / f), h = Mathf.Max(1, src.height / f);
        Color[] pixels = src.GetPixels();
        Color[] small = new Color[w * h];
        for (int y = 0; y < h; y++)
            for (int x = 0; x < w; x++)
            {
                Color sum = new Color(0, 0, 0, 0);
                for (int dy = 0; dy < f; dy++)
                    for (int dx = 0; dx < f; dx++)
                        sum += pixels[Mathf.Min(y * f + dy, src.height - 1) * src.width + Mathf.Min(x * f + dx, src.width - 1)];
                small[y * w + x] = sum / (f * f);
            }

        Color[] blurred = new Color[w * h];
        for (int y = 0; y < h; y++)
            for (int x = 0; x < w; x++)
            {
                Color sum = new Color(0, 0, 0, 0);
                int n = 0;
                // Edge pixels average only the neighbours inside the image; n counts them and is
                // never zero because the centre pixel is always included.
                for (int dy = -blurSize; dy <= blurSize; dy++)
                    for (int dx = -blurSize; dx <= blurSize; dx++)
                    {
                        int sx = x + dx, sy = y + dy;
                        if (sx < 0 || sy < 0 || sx >= w || sy >= h) continue;
                        sum += small[sy * w + sx];
                        n++;
                    }
                blurred[y * w + x] = sum / n;
            }

        Texture2D result = new Texture2D(w, h, TextureFormat.RGBA32, false);
        result.SetPixels(blurred);
        result.Apply();
        return result;
    }
}
