using UnityEngine;

namespace Easy.Framework
{
    /// <summary>
    /// Where resources live: bundles, downloads and the copied archive under persistentDataPath;
    /// the packaged files in StreamingAssets, as URLs read with HttpMgr.
    /// </summary>
    public static class ResPathHelper
    {
        public static string DLCPath { get { return Application.persistentDataPath + "/DLC"; } }

        public static string ResDownloadPath { get { return Application.persistentDataPath + "/Download"; } }

        public static string ResZipCopyPath { get { return Application.persistentDataPath + "/Res.zip"; } }

        public static string ResFilePath { get { return StreamingAssetsURL + "/Res.zip"; } }

        public static string AppConfigPath { get { return StreamingAssetsURL + "/AppConfig.json"; } }

        public static string VersionFilePath { get { return StreamingAssetsURL + "/Version.json"; } }

        /// <summary>
        /// The local file of a bundle.
        /// </summary>
        public static string URL(string bundleName)
        {
            return DLCPath + "/" + bundleName;
        }

        private static string StreamingAssetsURL { get { return "file://" + Application.streamingAssetsPath; } }
    }

    public static class ResHelper
    {
        /// <summary>
        /// Gives every renderer's materials ShaderManager's shader of the same name.
        /// </summary>
        public static void ResetShader(GameObject go)
        {
            foreach (var renderer in go.GetComponentsInChildren<Renderer>(true))
            {
                foreach (var material in renderer.sharedMaterials)
                {
                    if (material != null && material.shader != null)
                    {
                        var shader = ShaderManager.Instance.GetShader(material.shader.name);
                        if (shader != null)
                        {
                            material.shader = shader;
                        }
                    }
                }
            }
        }
    }

    public static class TweenHelper
    {
        /// <summary>
        /// Ease-out-back from start to end: overshoots past end, then settles on it at value 1.
        /// </summary>
        public static float easeOutBack(float start, float end, float value)
        {
            float s = 1.70158f;
            end -= start;
            value = value - 1;
            return end * (value * value * ((s + 1) * value + s) + 1) + start;
        }
    }
}
