/*
 * Exposes Easy.Framework.ShaderManager to Lua as a class with a parameterless constructor and one
 * instance method, GetShader. __Register places GetShader on the instance method table and the
 * constructor on the class table. Lua code creates a manager and then calls
 * manager:GetShader(name); the callback forwards the name and pushes back the returned Shader.
 */
namespace XLua.CSObjectWrap
{
    using System;
    using UnityEngine;
    using XLua;

    public class EasyFrameworkShaderManagerWrap
    {
        public static void __Register(IntPtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			System.Type type = typeof(Easy.Framework.ShaderManager);
			// One instance method is declared, matching the single METHOD_IDX registration below.
			Utils.BeginObjectRegister(type, L, translator, 0, 1, 0, 0);
            Utils.RegisterFunc(L, Utils.METHOD_IDX, "GetShader", new LuaDLL.lua_CSFunction(EasyFrameworkShaderManagerWrap._m_GetShader));
			Utils.EndObjectRegister(type, L, translator, null, null, null, null, null);
			Utils.BeginClassRegister(type, L, new LuaDLL.lua_CSFunction(EasyFrameworkShaderManagerWrap.__CreateInstance), 1, 0, 0);
			Utils.EndClassRegister(type, L, translator);
        }

        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        private static int __CreateInstance(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                // A stack of exactly one value is the only accepted form; no value on it is read.
                if (LuaDLL.Lua.lua_gettop(L) == 1)
                {
                    Easy.Framework.ShaderManager obj = new Easy.Framework.ShaderManager();
                    translator.Push(L, obj);
                    return 1;
                }
            }
            catch (Exception exception)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + exception);
            }
            return LuaDLL.Lua.luaL_error(L, "invalid arguments to Easy.Framework.ShaderManager constructor!");
        }

        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        private static int _m_GetShader(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                // No count or type dispatch happens here. Slot 1 is taken as the manager, and slot
                // 2 is read with lua_tostring, so a nil name reaches GetShader as null.
                Easy.Framework.ShaderManager manager = (Easy.Framework.ShaderManager) translator.FastGetCSObj(L, 1);
                string shaderName = LuaDLL.Lua.lua_tostring(L, 2);
                Shader shader = manager.GetShader(shaderName);
                // The Shader goes back through the generic Push as one result.
                translator.Push(L, shader);
                return 1;
            }
            catch (Exception exception)
            {
                // Errors here come only from a caught C# exception; there is no separate
                // invalid-arguments message.
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + exception);
            }
        }
    }
}
