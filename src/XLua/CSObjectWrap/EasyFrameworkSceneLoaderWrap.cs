/*
 * Exposes Easy.Framework.SceneLoader to Lua as a class that can be constructed and whose instances
 * carry four loading methods. __Register puts the methods on the object side and the parameterless
 * constructor on the class side. Each method callback takes the SceneLoader from stack slot 1, so
 * Lua calls them with colon syntax. Each then dispatches on the total stack depth, reads a name
 * that may be nil, and converts Lua callbacks into C# Action delegates before forwarding the call.
 * None of them pushes a result; exceptions and unmatched argument shapes become Lua errors.
 */
namespace XLua.CSObjectWrap
{
    using System;
    using XLua;

    public class EasyFrameworkSceneLoaderWrap
    {
        public static void __Register(IntPtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			System.Type type = typeof(Easy.Framework.SceneLoader);
			// The method count of 4 matches the four METHOD_IDX registrations that follow.
			Utils.BeginObjectRegister(type, L, translator, 0, 4, 0, 0);
            // METHOD_IDX places these on the instance method table, so Lua reaches them as
            // loader:LoadScene(...) rather than through the class table.
            Utils.RegisterFunc(L, Utils.METHOD_IDX, "LoadScene", new LuaDLL.lua_CSFunction(EasyFrameworkSceneLoaderWrap._m_LoadScene));
            Utils.RegisterFunc(L, Utils.METHOD_IDX, "LoadSceneAsync", new LuaDLL.lua_CSFunction(EasyFrameworkSceneLoaderWrap._m_LoadSceneAsync));
            Utils.RegisterFunc(L, Utils.METHOD_IDX, "LoadABScene", new LuaDLL.lua_CSFunction(EasyFrameworkSceneLoaderWrap._m_LoadABScene));
            Utils.RegisterFunc(L, Utils.METHOD_IDX, "LoadABSceneAsync", new LuaDLL.lua_CSFunction(EasyFrameworkSceneLoaderWrap._m_LoadABSceneAsync));
			Utils.EndObjectRegister(type, L, translator, null, null, null, null, null);
			// This creator runs when Lua calls the class table to construct a SceneLoader.
			Utils.BeginClassRegister(type, L, new LuaDLL.lua_CSFunction(EasyFrameworkSceneLoaderWrap.__CreateInstance), 1, 0, 0);
			Utils.EndClassRegister(type, L, translator);
        }

        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        private static int __CreateInstance(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                // Only a stack of exactly one value is accepted, and nothing on it is read, so
                // only the parameterless constructor can be reached. Any other count leads to the
                // constructor error.
                if (LuaDLL.Lua.lua_gettop(L) == 1)
                {
                    Easy.Framework.SceneLoader obj = new Easy.Framework.SceneLoader();
                    // Pushing the new object through the translator gives Lua a handle on which
                    // the instance methods registered above can be called.
                    translator.Push(L, obj);
                    return 1;
                }
            }
            catch (Exception exception)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + exception);
            }
            return LuaDLL.Lua.luaL_error(L, "invalid arguments to Easy.Framework.SceneLoader constructor!");
        }

        /// <summary>
        /// Accepts (self, name, callback) or (self, name). The name may be nil, and the callback
        /// can be left out.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        private static int _m_LoadABScene(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                // Slot 1 holds the object the method was called on. FastGetCSObj fetches it, and
                // the cast gives the typed loader.
                Easy.Framework.SceneLoader loader = (Easy.Framework.SceneLoader) translator.FastGetCSObj(L, 1);
                int argCount = LuaDLL.Lua.lua_gettop(L);
                // Argument 2 passes the check when it is nil or a string. Argument 3 passes when
                // the translator can convert it to an Action.
                if ((argCount == 3) && ((LuaDLL.Lua.lua_isnil(L, 2) || (LuaDLL.Lua.lua_type(L, 2) == LuaTypes.LUA_TSTRING)) && translator.Assignable<Action>(L, 3)))
                {
                    // A nil second argument reaches LoadABScene as a null name.
                    string abName = LuaDLL.Lua.lua_tostring(L, 2);
                    // GetDelegate wraps the Lua value as a C# Action that the loader can invoke
                    // later.
                    Action onLoad = translator.GetDelegate<Action>(L, 3);
                    loader.LoadABScene(abName, onLoad);
                    return 0;
                }

                if ((argCount == 2) && ((LuaDLL.Lua.lua_isnil(L, 2) || (LuaDLL.Lua.lua_type(L, 2) == LuaTypes.LUA_TSTRING))) )
                {
                    string abName = LuaDLL.Lua.lua_tostring(L, 2);
                    
                    // Without a callback, null is passed explicitly for the delegate parameter.
                    loader.LoadABScene(abName, null);
                    return 0;
                }
            }
            catch (Exception exception)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + exception);
            }
            return LuaDLL.Lua.luaL_error(L, "invalid arguments to Easy.Framework.SceneLoader.LoadABScene!");
        }

        /// <summary>
        /// Takes (self, name, onProgress, onComplete) or (self, name, onProgress). The progress
        /// callback is required in both shapes; only the completion callback can be left out.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        private static int _m_LoadABSceneAsync(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                Easy.Framework.SceneLoader loader = (Easy.Framework.SceneLoader) translator.FastGetCSObj(L, 1);
                int argCount = LuaDLL.Lua.lua_gettop(L);
                if ((((argCount == 4) && ((LuaDLL.Lua.lua_isnil(L, 2) || (LuaDLL.Lua.lua_type(L, 2) == LuaTypes.LUA_TSTRING)) && translator.Assignable<Action<float>>(L, 3))) && translator.Assignable<Action>(L, 4)))
                {
                    string abName = LuaDLL.Lua.lua_tostring(L, 2);
                    // onProgress is converted as Action<float>, so a Lua function given here
                    // receives one number argument whenever the loader invokes it.
                    Action<float> onProgress = translator.GetDelegate<Action<float>>(L, 3);
                    Action onComplete = translator.GetDelegate<Action>(L, 4);
                    loader.LoadABSceneAsync(abName, onProgress, onComplete);
                    return 0;
                }
                if (((argCount == 3) && (LuaDLL.Lua.lua_isnil(L, 2) || (LuaDLL.Lua.lua_type(L, 2) == LuaTypes.LUA_TSTRING))) && translator.Assignable<Action<float>>(L, 3))
                {
                    string abName = LuaDLL.Lua.lua_tostring(L, 2);
                    Action<float> onProgress = translator.GetDelegate<Action<float>>(L, 3);
                    // The three-value shape forwards null as the completion callback.
                    loader.LoadABSceneAsync(abName, onProgress, null);
                    return 0;
                }
            }
            catch (Exception exception)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + exception);
            }
            return LuaDLL.Lua.luaL_error(L, "invalid arguments to Easy.Framework.SceneLoader.LoadABSceneAsync!");
        }

        /// <summary>
        /// Same argument shapes as LoadABScene, but the string is forwarded to LoadScene as a path.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        private static int _m_LoadScene(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                Easy.Framework.SceneLoader loader = (Easy.Framework.SceneLoader) translator.FastGetCSObj(L, 1);
                int argCount = LuaDLL.Lua.lua_gettop(L);
                if ((argCount == 3) && ((LuaDLL.Lua.lua_isnil(L, 2) || (LuaDLL.Lua.lua_type(L, 2) == LuaTypes.LUA_TSTRING)) && translator.Assignable<Action>(L, 3)))
                {
                    // As with LoadABScene, nil in slot 2 becomes a null path.
                    string path = LuaDLL.Lua.lua_tostring(L, 2);
                    Action onLoad = translator.GetDelegate<Action>(L, 3);
                    loader.LoadScene(path, onLoad);
                    return 0;
                }
                if ((argCount == 2) && (LuaDLL.Lua.lua_isnil(L, 2) || (LuaDLL.Lua.lua_type(L, 2) == LuaTypes.LUA_TSTRING)))
                {
                    string path = LuaDLL.Lua.lua_tostring(L, 2);
                    loader.LoadScene(path, null);
                    return 0;
                }
            }
            catch (Exception exception)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + exception);
            }
            return LuaDLL.Lua.luaL_error(L, "invalid arguments to Easy.Framework.SceneLoader.LoadScene!");
        }

        /// <summary>
        /// Same shapes as LoadABSceneAsync. A call carrying only (self, path) matches neither
        /// branch and raises the invalid-arguments error.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        private static int _m_LoadSceneAsync(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                Easy.Framework.SceneLoader loader = (Easy.Framework.SceneLoader) translator.FastGetCSObj(L, 1);
                int argCount = LuaDLL.Lua.lua_gettop(L);
                if ((((argCount == 4) && ((LuaDLL.Lua.lua_isnil(L, 2) || (LuaDLL.Lua.lua_type(L, 2) == LuaTypes.LUA_TSTRING)) && (translator.Assignable<Action<float>>(L, 3) && translator.Assignable<Action>(L, 4))))))
                {
                    string path = LuaDLL.Lua.lua_tostring(L, 2);
                    Action<float> onProgress = translator.GetDelegate<Action<float>>(L, 3);
                    Action onComplete = translator.GetDelegate<Action>(L, 4);
                    loader.LoadSceneAsync(path, onProgress, onComplete);

                    return 0;
                }
                // Matches when the optional completion callback is left out; null is then passed
                // for onComplete.
                if (((argCount == 3) && ((LuaDLL.Lua.lua_isnil(L, 2) || (LuaDLL.Lua.lua_type(L, 2) == LuaTypes.LUA_TSTRING)) && translator.Assignable<Action<float>>(L, 3))))
                {
                    string path = LuaDLL.Lua.lua_tostring(L, 2);
                    Action<float> onProgress = translator.GetDelegate<Action<float>>(L, 3);
                    loader.LoadSceneAsync(path, onProgress, null);
                    return 0;
                }
            }
            catch (Exception exception)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + exception);
            }
            return LuaDLL.Lua.luaL_error(L, "invalid arguments to Easy.Framework.SceneLoader.LoadSceneAsync!");
        }
    }
}
