/*
 * Maps Unity's runtime platform to a short name, either for the running player through
 * PlatformName or for any given value.
 */
using UnityEngine;

namespace Easy.Framework
{
    /// <summary>
    /// 平台帮助类
    /// </summary>
    public static class PlatformHelper
    {
        /// <summary>
        /// 获取当前平台名称
        /// </summary>
        public static string PlatformName
        {
            get { return GetPlatformName(Application.platform); }
        }

        /// <summary>
        /// 获取运行平台的名称
        /// </summary>
        /// <param name="platform"></param>
        /// <returns></returns>
        public static string GetPlatformName(RuntimePlatform platform)
        {
            switch (platform)
            {
                case RuntimePlatform.Android:
                    return "Android";
                case RuntimePlatform.IPhonePlayer:
                    return "IOS";
                case RuntimePlatform.WebGLPlayer:
                    return "WebGL";
                case RuntimePlatform.WindowsPlayer:
                    return "Windows";
                case RuntimePlatform.OSXPlayer:
                    return "OSX";
                // Any other platform, the editor platforms included, gives an empty string, so
                // callers get "" when running in the editor.
                default:
                    return string.Empty;
            }
        }
    }
}
