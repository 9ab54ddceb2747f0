/*
 * Exposes Easy.Framework.AudioManager to Lua scripts through xLua. __Register fills the type's
 * method, getter and setter tables and its class table with static callbacks, and Lua later calls
 * each callback with a state pointer. Each instance callback finds the translator for that state
 * and reads the C# object from stack slot 1, then reads any arguments from slot 2 onward. It calls
 * the matching member, pushes any result and returns how many values it pushed. Overloads whose
 * trailing argument can be left out are chosen by argument count and Lua type, with a fixed
 * default filling the gap.
 */
using System;
using XLua;
using System.Security;
using LuaAPI = XLua.LuaDLL.Lua;
namespace XLua.CSObjectWrap
{
    public class EasyFrameworkAudioManagerWrap
    {
        private static LuaDLL.lua_CSFunction createInstanceCallback;
        private static LuaDLL.lua_CSFunction refreshAudioStateCallback;
        private static LuaDLL.lua_CSFunction refreshMusicStateCallback;
        private static LuaDLL.lua_CSFunction refreshAudioVolumeCallback;
        private static LuaDLL.lua_CSFunction refreshMusicVolumeCallback;
        private static LuaDLL.lua_CSFunction playAudioCallback;
        private static LuaDLL.lua_CSFunction playAudio3DCallback;
        private static LuaDLL.lua_CSFunction playMusicCallback;
        private static LuaDLL.lua_CSFunction stopAllAudioCallback;
        private static LuaDLL.lua_CSFunction getAudioStateCallback;
        private static LuaDLL.lua_CSFunction getMusicStateCallback;
        private static LuaDLL.lua_CSFunction getAudioVolumeCallback;
        private static LuaDLL.lua_CSFunction getMusicVolumeCallback;
        private static LuaDLL.lua_CSFunction setAudioStateCallback;
        private static LuaDLL.lua_CSFunction setMusicStateCallback;
        private static LuaDLL.lua_CSFunction setAudioVolumeCallback;
        private static LuaDLL.lua_CSFunction setMusicVolumeCallback;

        /// <summary>
        /// Binds the callbacks below into the Lua state L under the names Lua code uses: instance
        /// methods, readable and writable properties, and a constructor on the class table.
        /// </summary>
        public static void __Register(System.IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            System.Type type = typeof(Easy.Framework.AudioManager);
            // The 0, 8, 4, 4 counts match the registrations that follow: no metamethods, 8
            // methods, 4 getters and 4 setters. A member added or removed below needs these
            // numbers changed to match.
            Utils.BeginObjectRegister(type, L, translator, 0, 8, 4, 4, -1);

            // Lua calls these with colon syntax, e.g. am:RefreshAudioState(), so the receiver
            // lands in stack slot 1, where every _m_ callback looks for it.
            Utils.RegisterFunc(L, Utils.METHOD_IDX, "RefreshAudioState", _m_RefreshAudioState);
            Utils.RegisterFunc(L, Utils.METHOD_IDX, "RefreshMusicState", _m_RefreshMusicState);
            Utils.RegisterFunc(L, Utils.METHOD_IDX, "RefreshAudioVolume", _m_RefreshAudioVolume);
            Utils.RegisterFunc(L, Utils.METHOD_IDX, "RefreshMusicVolume", _m_RefreshMusicVolume);
            Utils.RegisterFunc(L, Utils.METHOD_IDX, "PlayAudio", _m_PlayAudio);
            Utils.RegisterFunc(L, Utils.METHOD_IDX, "PlayAudio3D", _m_PlayAudio3D);
            Utils.RegisterFunc(L, Utils.METHOD_IDX, "PlayMusic", _m_PlayMusic);
            Utils.RegisterFunc(L, Utils.METHOD_IDX, "StopAllAudio", _m_StopAllAudio);

            // Each name here also has a setter below, so all four properties can be both read and
            // assigned from Lua, e.g. local v = am.AudioVolume.
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "AudioState", _g_get_AudioState);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "MusicState", _g_get_MusicState);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "AudioVolume", _g_get_AudioVolume);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "MusicVolume", _g_get_MusicVolume);

            // A Lua assignment such as am.MusicState = false reaches these setters with the object
            // in slot 1 and the new value in slot 2.
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "AudioState", _s_set_AudioState);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "MusicState", _s_set_MusicState);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "AudioVolume", _s_set_AudioVolume);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "MusicVolume", _s_set_MusicVolume);

            // The class table gets __CreateInstance as its constructor and no static members
            // beyond it, so AudioManager() in Lua builds a new instance.
            Utils.EndObjectRegister(type, L, translator, null, null, null, null, null);

            Utils.BeginClassRegister(type, L, __CreateInstance, 1, 0, 0);

            Utils.EndClassRegister(type, L, translator);
        }

        /// <summary>
        /// Constructor callback. The attribute lets native Lua code call this static method under
        /// ahead-of-time compiled builds.
        /// </summary>
        [MonoPInvokeCallbackAttribute(typeof(LuaDLL.lua_CSFunction))]
        private static int __CreateInstance(System.IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                // A count of 1 means the call carried no arguments of its own, so the
                // parameterless constructor applies. Any extra argument skips this branch and
                // reaches the invalid-arguments error below.
                if (LuaAPI.lua_gettop(L) == 1)
                {
                    Easy.Framework.AudioManager gen_ret = new Easy.Framework.AudioManager();
                    // Pushes the new object as Lua userdata and reports one return value.
                    translator.Push(L, gen_ret);
                    return 1;
                }
            }
            catch(System.Exception gen_e)
            {
                // luaL_error raises a Lua error with the exception text, so a throwing constructor
                // surfaces as a script error and does not escape into native code.
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            // Reached only when the argument count did not match.
            return LuaAPI.luaL_error(L, "invalid arguments to Easy.Framework.AudioManager constructor!");
        }

        /// <summary>
        /// Calls RefreshAudioState on the receiver in slot 1 and returns 0, so Lua sees no result.
        /// Any extra arguments are ignored.
        /// </summary>
        [MonoPInvokeCallbackAttribute(typeof(LuaDLL.lua_CSFunction))]
        private static int _m_RefreshAudioState(System.IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                // If slot 1 holds an object of another C# type the cast throws, and the catch
                // below turns that into a Lua error.
                Easy.Framework.AudioManager gen_to_be_invoked = (Easy.Framework.AudioManager)translator.FastGetCSObj(L, 1);
                
                
                    gen_to_be_invoked.RefreshAudioState(  );
                    
                return 0;
            }
            catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        /// <summary>
        /// Same pattern as RefreshAudioState: takes the receiver from slot 1, calls
        /// RefreshMusicState, and pushes nothing.
        /// </summary>
        [MonoPInvokeCallbackAttribute(typeof(LuaDLL.lua_CSFunction))]
        private static int _m_RefreshMusicState(System.IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                Easy.Framework.AudioManager gen_to_be_invoked = (Easy.Framework.AudioManager)translator.FastGetCSObj(L, 1);
                
                
                    gen_to_be_invoked.RefreshMusicState(  );
                    
                return 0;
            }
            catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        /// <summary>
        /// Takes the receiver from slot 1, calls RefreshAudioVolume, and returns 0 values.
        /// </summary>
        [MonoPInvokeCallbackAttribute(typeof(LuaDLL.lua_CSFunction))]
        private static int _m_RefreshAudioVolume(System.IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                Easy.Framework.AudioManager gen_to_be_invoked = (Easy.Framework.AudioManager)translator.FastGetCSObj(L, 1);
                
                
                    gen_to_be_invoked.RefreshAudioVolume(  );
                    
                return 0;
            }
            catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        /// <summary>
        /// Takes the receiver from slot 1, calls RefreshMusicVolume, and returns 0 values.
        /// </summary>
        [MonoPInvokeCallbackAttribute(typeof(LuaDLL.lua_CSFunction))]
        private static int _m_RefreshMusicVolume(System.IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                Easy.Framework.AudioManager gen_to_be_invoked = (Easy.Framework.AudioManager)translator.FastGetCSObj(L, 1);
                
                
                    gen_to_be_invoked.RefreshMusicVolume(  );
                    
                return 0;
            }
            catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        /// <summary>
        /// Dispatches PlayAudio by argument count. Three stack values select the explicit
        /// autoDelete form, and two select the short form with autoDelete false. The returned
        /// AudioSourceEx is pushed back to Lua.
        /// </summary>
        [MonoPInvokeCallbackAttribute(typeof(LuaDLL.lua_CSFunction))]
        private static int _m_PlayAudio(System.IntPtr L)
        {
            try
            {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    Easy.Framework.AudioManager gen_to_be_invoked = (Easy.Framework.AudioManager)translator.FastGetCSObj(L, 1);
            
			    // The count includes the receiver, so am:PlayAudio("hit") gives 2 and
			    // am:PlayAudio("hit", true) gives 3.
			    int gen_param_count = LuaAPI.lua_gettop(L);
            
                // Slot 2 may be a string or nil, and slot 3 must be a real boolean.
                // am:PlayAudio("hit", 1) has a count of 3 but fails this type test, also fails the
                // two-argument test, and ends in the invalid-arguments error.
                if(gen_param_count == 3&& (LuaTypes.LUA_TSTRING == LuaAPI.lua_type(L, 2) || LuaAPI.lua_isnil(L, 2))&& LuaTypes.LUA_TBOOLEAN == LuaAPI.lua_type(L, 3))
                {
                    string _clipName = LuaAPI.lua_tostring(L, 2);
                    bool _autoDelete = LuaAPI.lua_toboolean(L, 3);
                    
                        Easy.Framework.AudioSourceEx gen_ret = gen_to_be_invoked.PlayAudio( _clipName, _autoDelete );
                        translator.Push(L, gen_ret);
                    return 1;
                }
                // Short form. am:PlayAudio("hit") matches here and becomes PlayAudio("hit",
                // false).
                if(gen_param_count == 2&& (LuaTypes.LUA_TSTRING == LuaAPI.lua_type(L, 2) || LuaAPI.lua_isnil(L, 2)))
                {
                    string _clipName = LuaAPI.lua_tostring(L, 2);
                    
                        Easy.Framework.AudioSourceEx gen_ret = gen_to_be_invoked.PlayAudio( _clipName, false );
                        translator.Push(L, gen_ret);
                    return 1;
                }
                
            }
            catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            // Reached when neither overload shape matched the count and types.
            return LuaAPI.luaL_error(L, "invalid arguments to Easy.Framework.AudioManager.PlayAudio!");
        }
        
        /// <summary>
        /// Dispatches PlayAudio3D by argument count. Six stack values carry an explicit autoDelete,
        /// and five leave it out and pass false. Slot 3 must be assignable to a Transform, and
        /// slots 4 and 5 must be Lua numbers.
        /// </summary>
        [MonoPInvokeCallbackAttribute(typeof(LuaDLL.lua_CSFunction))]
        private static int _m_PlayAudio3D(System.IntPtr L)
        {
            try
            {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    Easy.Framework.AudioManager gen_to_be_invoked = (Easy.Framework.AudioManager)translator.FastGetCSObj(L, 1);
            
			    int gen_param_count = LuaAPI.lua_gettop(L);
            
                // All five arguments after the receiver must match by type. A number that is only
                // a numeric string, such as "5", fails the LUA_TNUMBER test, so the call falls
                // through to the error.
                if(gen_param_count == 6&& (LuaTypes.LUA_TSTRING == LuaAPI.lua_type(L, 2) || LuaAPI.lua_isnil(L, 2))&& translator.Assignable<UnityEngine.Transform>(L, 3)&& LuaTypes.LUA_TNUMBER == LuaAPI.lua_type(L, 4)&& LuaTypes.LUA_TNUMBER == LuaAPI.lua_type(L, 5)&& LuaTypes.LUA_TBOOLEAN == LuaAPI.lua_type(L, 6))
                {
                    string _clipName = LuaAPI.lua_tostring(L, 2);
                    UnityEngine.Transform _followTarget = (UnityEngine.Transform)translator.GetObject(L, 3, typeof(UnityEngine.Transform));
                    // Lua numbers arrive as doubles and are narrowed to float here, so very
                    // precise distances lose digits.
                    float _minDistance = (float)LuaAPI.lua_tonumber(L, 4);
                    float _maxDistance = (float)LuaAPI.lua_tonumber(L, 5);
                    bool _autoDelete = LuaAPI.lua_toboolean(L, 6);
                    
                        Easy.Framework.AudioSourceEx gen_ret = gen_to_be_invoked.PlayAudio3D( _clipName, _followTarget, _minDistance, _maxDistance, _autoDelete );
                        translator.Push(L, gen_ret);
                    return 1;
                }
                // Five-value form. am:PlayAudio3D("step", tr, 1, 20) yields a count of 5 and calls
                // PlayAudio3D("step", tr, 1f, 20f, false).
                if(gen_param_count == 5&& (LuaTypes.LUA_TSTRING == LuaAPI.lua_type(L, 2) || LuaAPI.lua_isnil(L, 2))&& translator.Assignable<UnityEngine.Transform>(L, 3)&& LuaTypes.LUA_TNUMBER == LuaAPI.lua_type(L, 4)&& LuaTypes.LUA_TNUMBER == LuaAPI.lua_type(L, 5))
                {
                    string _clipName = LuaAPI.lua_tostring(L, 2);
                    UnityEngine.Transform _followTarget = (UnityEngine.Transform)translator.GetObject(L, 3, typeof(UnityEngine.Transform));
                    float _minDistance = (float)LuaAPI.lua_tonumber(L, 4);
                    float _maxDistance = (float)LuaAPI.lua_tonumber(L, 5);
                    
                        Easy.Framework.AudioSourceEx gen_ret = gen_to_be_invoked.PlayAudio3D( _clipName, _followTarget, _minDistance, _maxDistance, false );
                        translator.Push(L, gen_ret);
                    return 1;
                }
                
            }
            catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            // Reached when neither the five- nor the six-value shape matched.
            return LuaAPI.luaL_error(L, "invalid arguments to Easy.Framework.AudioManager.PlayAudio3D!");
        }
        
        /// <summary>
        /// Dispatches PlayMusic by argument count. A third stack value must be a boolean inLoop,
        /// and without it the clip plays with inLoop set to true.
        /// </summary>
        [MonoPInvokeCallbackAttribute(typeof(LuaDLL.lua_CSFunction))]
        private static int _m_PlayMusic(System.IntPtr L)
        {
            try
            {
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			    Easy.Framework.AudioManager gen_to_be_invoked = (Easy.Framework.AudioManager)translator.FastGetCSObj(L, 1);
            
			    int gen_param_count = LuaAPI.lua_gettop(L);
            
                // Both argument checks must pass. am:PlayMusic("bgm", false) matches here and
                // passes inLoop false.
                if(gen_param_count == 3&& (LuaTypes.LUA_TSTRING == LuaAPI.lua_type(L, 2) || LuaAPI.lua_isnil(L, 2))&& LuaTypes.LUA_TBOOLEAN == LuaAPI.lua_type(L, 3))
                {
                    string _clipName = LuaAPI.lua_tostring(L, 2);
                    bool _inLoop = LuaAPI.lua_toboolean(L, 3);
                    
                        Easy.Framework.AudioSourceEx gen_ret = gen_to_be_invoked.PlayMusic( _clipName, _inLoop );
                        translator.Push(L, gen_ret);
                    return 1;
                }
                // Two-value form. am:PlayMusic("bgm") matches here.
                if(gen_param_count == 2&& (LuaTypes.LUA_TSTRING == LuaAPI.lua_type(L, 2) || LuaAPI.lua_isnil(L, 2)))
                {
                    string _clipName = LuaAPI.lua_tostring(L, 2);
                    
                        // The short form defaults to looping, unlike PlayAudio and PlayAudio3D,
                        // whose short forms pass false.
                        Easy.Framework.AudioSourceEx gen_ret = gen_to_be_invoked.PlayMusic( _clipName, true );
                        translator.Push(L, gen_ret);
                    return 1;
                }
                
            }
            catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            // Reached when the count is neither 2 nor 3 or the types did not match.
            return LuaAPI.luaL_error(L, "invalid arguments to Easy.Framework.AudioManager.PlayMusic!");
        }
        
        /// <summary>
        /// Calls StopAllAudio on the receiver in slot 1 and returns 0 values. Any arguments after
        /// the receiver are ignored.
        /// </summary>
        [MonoPInvokeCallbackAttribute(typeof(LuaDLL.lua_CSFunction))]
        private static int _m_StopAllAudio(System.IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                Easy.Framework.AudioManager gen_to_be_invoked = (Easy.Framework.AudioManager)translator.FastGetCSObj(L, 1);
                
                
                    gen_to_be_invoked.StopAllAudio(  );
                    
                return 0;
            }
            catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        
        /// <summary>
        /// Property getter: pushes the receiver's AudioState as a Lua boolean. The return of 1 sits
        /// after the try block because the catch path has already raised an error.
        /// </summary>
        [MonoPInvokeCallbackAttribute(typeof(LuaDLL.lua_CSFunction))]
        private static int _g_get_AudioState(System.IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                Easy.Framework.AudioManager gen_to_be_invoked = (Easy.Framework.AudioManager)translator.FastGetCSObj(L, 1);
                LuaAPI.lua_pushboolean(L, gen_to_be_invoked.AudioState);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        /// <summary>
        /// Pushes MusicState as a Lua boolean and reports one value.
        /// </summary>
        [MonoPInvokeCallbackAttribute(typeof(LuaDLL.lua_CSFunction))]
        private static int _g_get_MusicState(System.IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                Easy.Framework.AudioManager gen_to_be_invoked = (Easy.Framework.AudioManager)translator.FastGetCSObj(L, 1);
                LuaAPI.lua_pushboolean(L, gen_to_be_invoked.MusicState);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        /// <summary>
        /// Pushes AudioVolume as a Lua number, widening the float to a double.
        /// </summary>
        [MonoPInvokeCallbackAttribute(typeof(LuaDLL.lua_CSFunction))]
        private static int _g_get_AudioVolume(System.IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                Easy.Framework.AudioManager gen_to_be_invoked = (Easy.Framework.AudioManager)translator.FastGetCSObj(L, 1);
                // A float such as 0.1f widens to about 0.10000000149 in Lua, so scripts comparing
                // it with the literal 0.1 get false.
                LuaAPI.lua_pushnumber(L, gen_to_be_invoked.AudioVolume);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        /// <summary>
        /// Pushes MusicVolume as a Lua number, widened from float like AudioVolume.
        /// </summary>
        [MonoPInvokeCallbackAttribute(typeof(LuaDLL.lua_CSFunction))]
        private static int _g_get_MusicVolume(System.IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                Easy.Framework.AudioManager gen_to_be_invoked = (Easy.Framework.AudioManager)translator.FastGetCSObj(L, 1);
                LuaAPI.lua_pushnumber(L, gen_to_be_invoked.MusicVolume);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        /// <summary>
        /// Property setter: reads the new value from slot 2 and returns 0 because an assignment
        /// yields nothing to Lua.
        /// </summary>
        [MonoPInvokeCallbackAttribute(typeof(LuaDLL.lua_CSFunction))]
        private static int _s_set_AudioState(System.IntPtr L)
        {
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                Easy.Framework.AudioManager gen_to_be_invoked = (Easy.Framework.AudioManager)translator.FastGetCSObj(L, 1);
                // lua_toboolean follows Lua truthiness: only nil and false give false. So
                // am.AudioState = 0 sets it to true, and assigning nil sets it to false.
                gen_to_be_invoked.AudioState = LuaAPI.lua_toboolean(L, 2);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        /// <summary>
        /// Assigns MusicState from slot 2 using the same truthiness rule as AudioState.
        /// </summary>
        [MonoPInvokeCallbackAttribute(typeof(LuaDLL.lua_CSFunction))]
        private static int _s_set_MusicState(System.IntPtr L)
        {
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                Easy.Framework.AudioManager gen_to_be_invoked = (Easy.Framework.AudioManager)translator.FastGetCSObj(L, 1);
                gen_to_be_invoked.MusicState = LuaAPI.lua_toboolean(L, 2);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        /// <summary>
        /// Assigns AudioVolume from the number in slot 2.
        /// </summary>
        [MonoPInvokeCallbackAttribute(typeof(LuaDLL.lua_CSFunction))]
        private static int _s_set_AudioVolume(System.IntPtr L)
        {
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                Easy.Framework.AudioManager gen_to_be_invoked = (Easy.Framework.AudioManager)translator.FastGetCSObj(L, 1);
                // lua_tonumber converts numeric strings and yields 0 for values it cannot convert.
                // So am.AudioVolume = "0.5" sets 0.5, and assigning a table sets 0. No type check
                // is made first.
                gen_to_be_invoked.AudioVolume = (float)LuaAPI.lua_tonumber(L, 2);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        /// <summary>
        /// Assigns MusicVolume from slot 2 with the same float conversion as AudioVolume, so
        /// non-numeric values become 0.
        /// </summary>
        [MonoPInvokeCallbackAttribute(typeof(LuaDLL.lua_CSFunction))]
        private static int _s_set_MusicVolume(System.IntPtr L)
        {
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                Easy.Framework.AudioManager gen_to_be_invoked = (Easy.Framework.AudioManager)translator.FastGetCSObj(L, 1);
                gen_to_be_invoked.MusicVolume = (float)LuaAPI.lua_tonumber(L, 2);
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
    }
}
