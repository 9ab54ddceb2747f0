namespace XLua
{
    /// <summary>
    /// The generated list of wraps: each wrap's __Register is handed to the translator when a LuaEnv
    /// starts, and runs when Lua first reaches its type.
    /// </summary>
    public partial class ObjectTranslator
    {
        partial void RegisterWraps()
        {
            DelayWrapLoader(typeof(DG.Tweening.Core.ABSSequentiable), CSObjectWrap.DGTweeningCoreABSSequentiableWrap.__Register);
            DelayWrapLoader(typeof(Easy.Framework.AudioManager), CSObjectWrap.EasyFrameworkAudioManagerWrap.__Register);
            DelayWrapLoader(typeof(Easy.Framework.RaycastHelper), CSObjectWrap.EasyFrameworkRaycastHelperWrap.__Register);
            DelayWrapLoader(typeof(Easy.Framework.SceneLoader), CSObjectWrap.EasyFrameworkSceneLoaderWrap.__Register);
            DelayWrapLoader(typeof(Easy.Framework.ShaderManager), CSObjectWrap.EasyFrameworkShaderManagerWrap.__Register);
            DelayWrapLoader(typeof(Easy.Framework.TransformEx), CSObjectWrap.EasyFrameworkTransformExWrap.__Register);
        }
    }
}
