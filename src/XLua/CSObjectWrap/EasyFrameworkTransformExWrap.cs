/*
 * Registers Easy.Framework.TransformEx with Lua as a type with no instance members, no static
 * functions and no working constructor, so Lua gets only its class table.
 */
namespace XLua.CSObjectWrap
{
    using System;
    using XLua;

    public class EasyFrameworkTransformExWrap
    {
        public static void __Register(IntPtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			System.Type type = typeof(Easy.Framework.TransformEx);
			Utils.BeginObjectRegister(type, L, translator, 0, 0, 0, 0);
			Utils.EndObjectRegister(type, L, translator, null, null, null, null, null);
            Utils.BeginClassRegister(type, L, new LuaDLL.lua_CSFunction(EasyFrameworkTransformExWrap.__CreateInstance), 1, 0, 0);
			Utils.EndClassRegister(type, L, translator);
        }

        /// <summary>
        /// Calling the class table from Lua always raises this error instead of creating an object.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        private static int __CreateInstance(IntPtr L)
        {
            return LuaDLL.Lua.luaL_error(L, "Easy.Framework.TransformEx does not have a constructor!");
        }
    }
}
