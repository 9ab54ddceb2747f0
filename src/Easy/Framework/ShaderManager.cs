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
                Shader[] shaders = shaderBundle.LoadAllAssets<Shader>();
                foreach (var shader in shaders)
                {
                    // When several shaders share a name, the first one loaded wins.
                    if (!shaderDict.ContainsKey(shader.name))
                    {
                        shaderDict.Add(shader.name, shader);
                    }
                }
                // The pool keeps names lowercased. The file data is freed only once the shaders
                // are loaded, since an unloaded bundle gives no assets.
                FAssetBundlePool.CachingAssetBundle("shader");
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
