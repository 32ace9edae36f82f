// Stands in for the TextureScale plug-in script: rescales a texture's pixels by bilinear filtering.
using UnityEngine;

public static class TextureScale
{
    public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
    {
        Color[] src = tex.GetPixels(), dst = new Color[newWidth * newHeight];
        int w = tex.width, h = tex.height;
        for (int y = 0; y < newHeight; y++)
        {
            // Ends map to ends here (row 0 and row h - 1); the plug-in steps by (h - 1) /
            // newHeight instead.
            float fy = newHeight > 1 ? y * (h - 1f) / (newHeight - 1) : 0;
            int y0 = (int)fy, y1 = System.Math.Min(y0 + 1, h - 1);
            for (int x = 0; x < newWidth; x++)
            {
                float fx = newWidth > 1 ? x * (w - 1f) / (newWidth - 1) : 0;
                int x0 = (int)fx, x1 = System.Math.Min(x0 + 1, w - 1);
                dst[y * newWidth + x] = Color.Lerp(Color.Lerp(src[y0 * w + x0], src[y0 * w + x1], fx - x0),
                    Color.Lerp(src[y1 * w + x0], src[y1 * w + x1], fx - x0), fy - y0);
            }
        }
        tex.Reinitialize(newWidth, newHeight);
        tex.SetPixels(dst);
        tex.Apply();
    }
}
