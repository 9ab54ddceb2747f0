/*
 * Captures a screen rectangle into a texture stored under a name, running the capture as a
 * coroutine through CoroutineManager. The capture finishes at the end of the frame, so until then
 * LoadCaptureTexture returns null or the previous texture stored under that name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Easy.Framework
{
    public class ScreenShotManager : Singleton<ScreenShotManager>
    {
        Dictionary<string, Texture2D> textureDict = new Dictionary<string, Texture2D>();

        public void CaptureTexture(string textureName)
        {
            CaptureTexture(textureName, new Rect(0, 0, Screen.width, Screen.height));
        }

        public void CaptureTexture(string textureName, Rect rect)
        {
            MonoSingleton<CoroutineManager>.Instance.StartCoroutineEx(CaptureTextureEx(textureName, rect));
        }

        public Texture2D LoadCaptureTexture(string textureName)
        {
            if (textureDict.ContainsKey(textureName))
            {
                return textureDict[textureName];
            }
            return null;
        }

        System.Collections.IEnumerator CaptureTextureEx(string textureName, Rect rect)
        {
            Texture2D screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
            // Reading the pixels waits for the end of the frame so that the frame has been
            // rendered; the texture size comes from the rectangle, for example 1920x1080 for the
            // default full-screen capture on a 1920x1080 screen.
            yield return new WaitForEndOfFrame();
            screenShot.ReadPixels(rect, 0, 0, false);
            screenShot.Apply();
            SaveTexture2D(screenShot, textureName);
        }

        void SaveTexture2D(Texture2D texture2D, string textureName)
        {
            if (textureDict.ContainsKey(textureName))
            {
                // Capturing under an existing name replaces and destroys the stored texture.
                Object.Destroy(textureDict[textureName]);
                textureDict[textureName] = texture2D;
            }
            else
            {
                textureDict.Add(textureName, texture2D);
            }
        }
    }
}
