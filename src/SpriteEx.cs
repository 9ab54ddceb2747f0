/*
 * Copies the pixels of a sprite's rectangle within its texture into a new Texture2D of that
 * rectangle's size.
 */
using UnityEngine;

/// <summary>
/// Sprite的拓展
/// </summary>
public static class SpriteEx
{
    /// <summary>
    /// Sprite转换Texture2D
    /// </summary>
    /// <param name="sprite"></param>
    /// <returns></returns>
    public static Texture2D ConvertToTexture2D(this Sprite sprite)
    {
        if (sprite == null)
            return null;
        // Rectangle values are truncated to whole pixels, so a width of 63.8 gives 63. GetPixels
        // needs the source texture to be readable.
        int newW = (int)sprite.textureRect.width;
        int newH = (int)sprite.textureRect.height;
        int startX = (int)sprite.textureRect.x;
        int startY = (int)sprite.textureRect.y;
        Texture2D newTexture = new Texture2D(newW, newH);
        Color[] newColors = sprite.texture.GetPixels(startX, startY, newW, newH);
        newTexture.SetPixels(newColors);
        newTexture.Apply();
        return newTexture;
    }
}
