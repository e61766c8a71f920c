/*
 * Resizes a texture in place by bilinear resampling. It reads all old pixels first, fills a new
 * array, then resizes the texture and writes the array back, so the texture must be readable.
 */
using UnityEngine;

/// <summary>
/// Resizes a texture in place.
/// </summary>
public static class TextureScale {

    /// <summary>
    /// Resamples tex to newWidth x newHeight, each new pixel interpolated from the four nearest old ones.
    /// </summary>
    public static void Bilinear(Texture2D tex, int newWidth, int newHeight) {
        Color[] oldPixels = tex.GetPixels();
        int oldWidth = tex.width;
        int oldHeight = tex.height;
        Color[] newPixels = new Color[newWidth * newHeight];
        // Corners map to corners. Widening 4 pixels to 7 gives a ratio of 3/6 = 0.5, so new x = 3
        // samples old x = 1.5. Max(1, ...) avoids dividing by zero when the new size is 1.
        float ratioX = (oldWidth - 1f) / Mathf.Max(1, newWidth - 1);
        float ratioY = (oldHeight - 1f) / Mathf.Max(1, newHeight - 1);
        for (int y = 0; y < newHeight; y++) {
            float oldY = y * ratioY;
            int y0 = (int)oldY;
            // Clamping keeps the last row from reading past the edge. In that case y1 equals y0.
            int y1 = Mathf.Min(y0 + 1, oldHeight - 1);
            float ty = oldY - y0;
            for (int x = 0; x < newWidth; x++) {
                float oldX = x * ratioX;
                int x0 = (int)oldX;
                int x1 = Mathf.Min(x0 + 1, oldWidth - 1);
                float tx = oldX - x0;
                Color bottom = Color.Lerp(oldPixels[y0 * oldWidth + x0], oldPixels[y0 * oldWidth + x1], tx);
                Color top = Color.Lerp(oldPixels[y1 * oldWidth + x0], oldPixels[y1 * oldWidth + x1], tx);
                newPixels[y * newWidth + x] = Color.Lerp(bottom, top, ty);
            }
        }
        // This must follow GetPixels, which read the old size. Apply then uploads the new pixels.
        tex.Reinitialize(newWidth, newHeight);
        tex.SetPixels(newPixels);
        tex.Apply();
    }

}
