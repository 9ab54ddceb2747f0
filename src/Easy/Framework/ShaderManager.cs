using System.Collections.Generic;
using UnityEngine;

namespace Easy.Framework
{
    public class ShaderManager : Singleton<ShaderManager>
    {
        Dictionary<string, Shader> shaderDict = new Dictionary<string, Shader>();

        protected override void OnCreate()
        {
            base.OnCreate();
            AssetBundle shaderBundle = FAssetBundlePool.RequestAssetBundleImmediate("Shader");
            if (shaderBundle != null)
            {
                FAssetBundlePool.CachingAssetBundle("Shader");
                Shader[] shaders = shaderBundle.LoadAllAssets<Shader>();
                foreach (var shader in shaders)
                {
                    // When several shaders share a name, the first one loaded wins.
                    if (!shaderDict.ContainsKey(shader.name))
                    {
                        shaderDict.Add(shader.name, shader);
                    }
                }
            }
        }

        public Shader GetShader(string name)
        {
            if (shaderDict.ContainsKey(name))
            {
                return shaderDict[name];
            }
            // Shaders not in the bundle, or all shaders if the bundle failed to load, are looked
            // up with Shader.Find.
            return Shader.Find(name);
        }
    }
}
