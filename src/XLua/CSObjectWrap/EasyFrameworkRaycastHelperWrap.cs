/*
 * Exposes the static raycast helpers of Easy.Framework.RaycastHelper to Lua as functions on the
 * class table, with no instance members. __Register fills that table once per Lua state, binding
 * each Lua-visible name to one static callback. Each callback reads the current stack depth and
 * tests it, in order, against a fixed list of argument shapes. When a shape matches, it converts
 * the arguments through the state's ObjectTranslator, calls the helper, pushes the results and
 * returns how many values it pushed. Unmatched shapes and any C# exception end in a Lua error
 * instead of a result.
 */
namespace XLua.CSObjectWrap
{
    using System;
    using UnityEngine;
    using XLua;

    /// <summary>
    /// Holds only static callbacks, handed to Lua as lua_CSFunction delegates; the
    /// MonoPInvokeCallback attribute on each one lets native Lua code call back into them on
    /// ahead-of-time compiled platforms.
    /// </summary>
    public class EasyFrameworkRaycastHelperWrap
    {
        public static void __Register(IntPtr L)
        {
			// The translator is looked up from the Lua state pointer. Every callback below repeats
			// this lookup, so each one works with the state that invoked it.
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			System.Type type = typeof(Easy.Framework.RaycastHelper);
			// All four object-side counts are zero, and nothing is registered between this call
			// and EndObjectRegister, so Lua values of this type carry no members of their own.
			Utils.BeginObjectRegister(type, L, translator, 0, 0, 0, 0);
			Utils.EndObjectRegister(type, L, translator, null, null, null, null, null);
			// The creator passed here always raises an error, so calling the class table from Lua
			// cannot build an instance. The static functions are registered between this call and
			// EndClassRegister.
			Utils.BeginClassRegister(type, L, new LuaDLL.lua_CSFunction(EasyFrameworkRaycastHelperWrap.__CreateInstance), 7, 0, 0);
            // Each string is the key on the Lua class table: a Lua call such as
            // RaycastHelper.Hit(ray, 100) lands in the callback paired with that key.
            Utils.RegisterFunc(L, Utils.CLS_IDX, "HitTargetByMousePoint", new LuaDLL.lua_CSFunction(EasyFrameworkRaycastHelperWrap._m_HitTargetByMousePoint_xlua_st_));
            Utils.RegisterFunc(L, Utils.CLS_IDX, "HitPointByMousePoint", new LuaDLL.lua_CSFunction(EasyFrameworkRaycastHelperWrap._m_HitPointByMousePoint_xlua_st_));
            Utils.RegisterFunc(L, Utils.CLS_IDX, "HitPoint", new LuaDLL.lua_CSFunction(EasyFrameworkRaycastHelperWrap._m_HitPoint_xlua_st_));
            Utils.RegisterFunc(L, Utils.CLS_IDX, "HitTarget", new LuaDLL.lua_CSFunction(EasyFrameworkRaycastHelperWrap._m_HitTarget_xlua_st_));
            Utils.RegisterFunc(L, Utils.CLS_IDX, "Hit", new LuaDLL.lua_CSFunction(EasyFrameworkRaycastHelperWrap._m_Hit_xlua_st_));
            Utils.RegisterFunc(L, Utils.CLS_IDX, "GetRaycastHit", new LuaDLL.lua_CSFunction(EasyFrameworkRaycastHelperWrap._m_GetRaycastHit_xlua_st_));
			// Closes the class table; the functions registered above are reachable from Lua only
			// after this call.
			Utils.EndClassRegister(type, L, translator);
        }

        /// <summary>
        /// Creator for the class table. No constructor is exposed, so it only raises a Lua error
        /// that names the type.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        private static int __CreateInstance(IntPtr L)
        {
            return LuaDLL.Lua.luaL_error(L, "Easy.Framework.RaycastHelper does not have a constructor!");
        }

        /// <summary>
        /// Accepts (ray, distance) or (ray, maxDistance, layer). Both shapes push a single
        /// RaycastHit value and return 1.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        private static int _m_GetRaycastHit_xlua_st_(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                int argCount = LuaDLL.Lua.lua_gettop(L);
                // The first argument must be convertible to Ray and the second must be a Lua
                // number. For example, GetRaycastHit(ray, 50) calls the two-parameter overload
                // with distance 50.0f.
                if ((argCount == 2) && (translator.Assignable<Ray>(L, 1) && (LuaDLL.Lua.lua_type(L, 2) == LuaTypes.LUA_TNUMBER)))
                {
                    UnityEngine.Ray ray;
                    translator.Get(L, 1, out ray);
                    // lua_tonumber yields a double, and the cast narrows it to the float that the
                    // Unity-side overload takes.
                    float distance = (float)LuaDLL.Lua.lua_tonumber(L, 2);
                    UnityEngine.RaycastHit hit = Easy.Framework.RaycastHelper.GetRaycastHit(ray, distance);
                    translator.Push(L, hit);
                    return 1;
                }
                if (((argCount == 3) && (translator.Assignable<Ray>(L, 1) && (LuaDLL.Lua.lua_type(L, 2) == LuaTypes.LUA_TNUMBER))) && (LuaDLL.Lua.lua_type(L, 3) == LuaTypes.LUA_TNUMBER))
                {
                    UnityEngine.Ray ray;
                    translator.Get(L, 1, out ray);
                    float maxDistance = (float)LuaDLL.Lua.lua_tonumber(L, 2);
                    // The third number is read as an integer and passed on as the layer argument.
                    int layer = LuaDLL.Lua.xlua_tointeger(L, 3);
                    UnityEngine.RaycastHit hit = Easy.Framework.RaycastHelper.GetRaycastHit(ray, maxDistance, layer);
                    translator.Push(L, hit);
                    return 1;
                }
            }
            catch (Exception exception)
            {
                // Any C# exception becomes a Lua error whose message includes the exception text,
                // so Lua code can catch it with pcall.
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + exception);
            }
            // Reached only when no shape matched, for example a single argument or a string where
            // a number is expected.
            return LuaDLL.Lua.luaL_error(L, "invalid arguments to Easy.Framework.RaycastHelper.GetRaycastHit!");
        }

        /// <summary>
        /// Turns the helper's out parameter into a second Lua result. Lua receives the boolean from
        /// RaycastHelper.Hit first, then the RaycastHit.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        private static int _m_Hit_xlua_st_(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                int argCount = LuaDLL.Lua.lua_gettop(L);
                if ((argCount == 2) && (translator.Assignable<Ray>(L, 1) && (LuaDLL.Lua.lua_type(L, 2) == LuaTypes.LUA_TNUMBER)))
                {
                    UnityEngine.Ray ray;
                    // Left unassigned here; Hit assigns it through its out parameter before it is
                    // pushed.
                    UnityEngine.RaycastHit hit;
                    translator.Get(L, 1, out ray);
                    float maxDistance = (float)LuaDLL.Lua.lua_tonumber(L, 2);
                    bool result = Easy.Framework.RaycastHelper.Hit(ray, out hit, maxDistance);
                    // The boolean is pushed before the RaycastHit, and returning 2 hands both to
                    // Lua, as in local ok, info = RaycastHelper.Hit(ray, 100).
                    LuaDLL.Lua.lua_pushboolean(L, result);
                    translator.Push(L, hit);
                    return 2;
                }
                if (((argCount == 3) && (translator.Assignable<Ray>(L, 1) && (LuaDLL.Lua.lua_type(L, 2) == LuaTypes.LUA_TNUMBER))) && (LuaDLL.Lua.lua_type(L, 3) == LuaTypes.LUA_TNUMBER))
                {
                    UnityEngine.Ray ray;
                    UnityEngine.RaycastHit hit;
                    translator.Get(L, 1, out ray);
                    float maxDistance = (float)LuaDLL.Lua.lua_tonumber(L, 2);
                    int layer = LuaDLL.Lua.xlua_tointeger(L, 3);
                    // In Lua the layer is the third argument. In the C# call it comes after the
                    // out parameter, following the helper's own parameter order.
                    bool result = Easy.Framework.RaycastHelper.Hit(ray, out hit, maxDistance, layer);
                    LuaDLL.Lua.lua_pushboolean(L, result);
                    translator.Push(L, hit);
                    return 2;
                }
            }
            catch (Exception exception)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + exception);
            }
            return LuaDLL.Lua.luaL_error(L, "invalid arguments to Easy.Framework.RaycastHelper.Hit!");
        }

        /// <summary>
        /// Takes a Camera, a Vector3 and two numbers. The first number is the maximum distance and
        /// the second is the layer mask.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        private static int _m_HitPoint_xlua_st_(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                int argCount = LuaDLL.Lua.lua_gettop(L);
                // All four arguments are required. Any other count, or a non-number in slot 3 or
                // 4, falls through to the invalid-arguments error.
                if (((argCount == 4) && (translator.Assignable<UnityEngine.Camera>(L, 1) && (translator.Assignable<Vector3>(L, 2) && (LuaDLL.Lua.lua_type(L, 3) == LuaTypes.LUA_TNUMBER)))) && (LuaDLL.Lua.lua_type(L, 4) == LuaTypes.LUA_TNUMBER))
                {
                    UnityEngine.Camera camera;
                    UnityEngine.Vector3 vector;
                    translator.Get(L, 1, out camera);
                    translator.Get(L, 2, out vector);
                    float maxDistance = (float)LuaDLL.Lua.lua_tonumber(L, 3);
                    // The layer mask is read as an integer from the fourth slot. HitPoint(cam, v,
                    // 100, 256) passes maxDistance 100.0f and layermask 256.
                    int layermask = LuaDLL.Lua.xlua_tointeger(L, 4);
                    Vector3 point = Easy.Framework.RaycastHelper.HitPoint(camera, vector, maxDistance, layermask);
                    // Uses the translator's Vector3-specific push rather than the generic Push
                    // used for RaycastHit and Transform elsewhere in this file.
                    translator.PushUnityEngineVector3(L, point);
                    return 1;
                }
                if (((argCount == 4) && (translator.Assignable<UnityEngine.Camera>(L, 1) && (translator.Assignable<Vector3>(L, 2) && (LuaDLL.Lua.lua_type(L, 3) == LuaTypes.LUA_TNUMBER)))) && (LuaDLL.Lua.lua_type(L, 4) == LuaTypes.LUA_TNUMBER))
                {
                    UnityEngine.Camera camera;
                    UnityEngine.Vector3 vector;
                    UnityEngine.Vector3 point;
                    translator.Get(L, 1, out camera);
                    translator.Get(L, 2, out vector);
                    float maxDistance = (float)LuaDLL.Lua.lua_tonumber(L, 3);
                    int layermask = LuaDLL.Lua.xlua_tointeger(L, 4);
                    bool result = Easy.Framework.RaycastHelper.HitPoint(camera, vector, out point, maxDistance, layermask);
                    LuaDLL.Lua.lua_pushboolean(L, result);
                    translator.PushUnityEngineVector3(L, point);
                    return 2;
                }
            }
            catch (Exception exception)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + exception);
            }
            return LuaDLL.Lua.luaL_error(L, "invalid arguments to Easy.Framework.RaycastHelper.HitPoint!");
        }

        /// <summary>
        /// Can be called with zero, one or two numbers; the argument count picks which helper
        /// overload runs.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        private static int _m_HitPointByMousePoint_xlua_st_(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                int argCount = LuaDLL.Lua.lua_gettop(L);
                // The one-number shape is tested here first, so HitPointByMousePoint(30) is read
                // as a maximum distance of 30, not as a layer.
                if (((argCount == 1) && (LuaDLL.Lua.lua_type(L, 1) == LuaTypes.LUA_TNUMBER)))
                {
                    float maxDistance = (float)LuaDLL.Lua.lua_tonumber(L, 1);
                    UnityEngine.Vector3 vector = Easy.Framework.RaycastHelper.HitPointByMousePoint(maxDistance);
                    translator.PushUnityEngineVector3(L, vector);
                    return 1;
                }

                if ((argCount == 0) )
                {
                    
                    // With no arguments, the fixed distance 999999f is passed to the
                    // single-parameter overload.
                    UnityEngine.Vector3 vector = Easy.Framework.RaycastHelper.HitPointByMousePoint(999999f);
                    translator.PushUnityEngineVector3(L, vector);
                    return 1;
                }

                // Two numbers are read as (layer, distance) in that order. HitPointByMousePoint(8,
                // 200) passes layer 8 and distance 200.0f.
                if ((((argCount == 2) && (LuaDLL.Lua.lua_type(L, 1) == LuaTypes.LUA_TNUMBER)) && (LuaDLL.Lua.lua_type(L, 2) == LuaTypes.LUA_TNUMBER)))
                {
                    int layer = LuaDLL.Lua.xlua_tointeger(L, 1);
                    float distance = (float)LuaDLL.Lua.lua_tonumber(L, 2);
                    UnityEngine.Vector3 point = Easy.Framework.RaycastHelper.HitPointByMousePoint(layer, distance);
                    translator.PushUnityEngineVector3(L, point);
                    return 1;
                }
                if ((argCount == 1) && (LuaDLL.Lua.lua_type(L, 1) == LuaTypes.LUA_TNUMBER))
                {
                    int layer = LuaDLL.Lua.xlua_tointeger(L, 1);
                    float distance = 999999f;
                    UnityEngine.Vector3 point = Easy.Framework.RaycastHelper.HitPointByMousePoint(layer, distance);
                    translator.PushUnityEngineVector3(L, point);
                    return 1;

                }
            }
            catch (Exception exception)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + exception);
            }
            return LuaDLL.Lua.luaL_error(L, "invalid arguments to Easy.Framework.RaycastHelper.HitPointByMousePoint!");
        }

        /// <summary>
        /// Pushes the Transform that the helper returns; a null result reaches Lua as nil through
        /// the translator's Push.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        private static int _m_HitTarget_xlua_st_(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                int argCount = LuaDLL.Lua.lua_gettop(L);
                // Three arguments call the overload without a layer mask. The four-argument shape
                // below adds the fourth number as the mask.
                if (((argCount == 3) && (translator.Assignable<UnityEngine.Camera>(L, 1) && (translator.Assignable<Vector3>(L, 2) && (LuaDLL.Lua.lua_type(L, 3) == LuaTypes.LUA_TNUMBER)))))
                {
                    UnityEngine.Camera camera;
                    UnityEngine.Vector3 vector;
                    translator.Get(L, 1, out camera);
                    translator.Get(L, 2, out vector);
                    float maxDistance = (float)LuaDLL.Lua.lua_tonumber(L, 3);
                    Transform transform = Easy.Framework.RaycastHelper.HitTarget(camera, vector, maxDistance);
                    translator.Push(L, transform);
                    return 1;
                }
                if (((argCount == 4) && (translator.Assignable<UnityEngine.Camera>(L, 1) && (translator.Assignable<Vector3>(L, 2) && (LuaDLL.Lua.lua_type(L, 3) == LuaTypes.LUA_TNUMBER)))) && (LuaDLL.Lua.lua_type(L, 4) == LuaTypes.LUA_TNUMBER))
                {
                    UnityEngine.Camera camera;
                    UnityEngine.Vector3 vector;
                    translator.Get(L, 1, out camera);
                    translator.Get(L, 2, out vector);
                    float maxDistance = (float)LuaDLL.Lua.lua_tonumber(L, 3);
                    // Only this shape reads a fourth slot, as an integer, so HitTarget(cam, v, 50,
                    // 1) passes the mask 1.
                    int layermask = LuaDLL.Lua.xlua_tointeger(L, 4);
                    Transform transform = Easy.Framework.RaycastHelper.HitTarget(camera, vector, maxDistance, layermask);
                    translator.Push(L, transform);
                    return 1;
                }
            }
            catch (Exception exception)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + exception);
            }
            return LuaDLL.Lua.luaL_error(L, "invalid arguments to Easy.Framework.RaycastHelper.HitTarget!");
        }

        /// <summary>
        /// Takes the same argument shapes as HitPointByMousePoint, but pushes the hit Transform
        /// instead of a point.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        private static int _m_HitTargetByMousePoint_xlua_st_(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                int argCount = LuaDLL.Lua.lua_gettop(L);
                // A single number is matched here first and passed as the maximum distance.
                if ((argCount == 1) && (LuaDLL.Lua.lua_type(L, 1) == LuaTypes.LUA_TNUMBER))
                {
                    float maxDistance = (float)LuaDLL.Lua.lua_tonumber(L, 1);
                    Transform transform = Easy.Framework.RaycastHelper.HitTargetByMousePoint(maxDistance);
                    translator.Push(L, transform);
                    return 1;
                }

                if (argCount == 0)
                {

                    // With no arguments, the fixed distance 99999f is passed to the
                    // single-parameter overload.
                    Transform transform = Easy.Framework.RaycastHelper.HitTargetByMousePoint(99999f);
                    translator.Push(L, transform);
                    return 1;
                }

                if ((((argCount == 2) && (LuaDLL.Lua.lua_type(L, 1) == LuaTypes.LUA_TNUMBER)) && (LuaDLL.Lua.lua_type(L, 2) == LuaTypes.LUA_TNUMBER)))
                {
                    // As in HitPointByMousePoint, the first of two numbers is the layer and the
                    // second is the distance.
                    int layer = LuaDLL.Lua.xlua_tointeger(L, 1);
                    float distance = (float)LuaDLL.Lua.lua_tonumber(L, 2);
                    UnityEngine.Transform transform = Easy.Framework.RaycastHelper.HitTargetByMousePoint(layer, distance);
                    translator.Push(L, transform);
                    return 1;
                }
                if ((argCount == 1) && (LuaDLL.Lua.lua_type(L, 1) == LuaTypes.LUA_TNUMBER))
                {
                    int layer = LuaDLL.Lua.xlua_tointeger(L, 1);
                    float distance = 999999;
                    UnityEngine.Transform transform = Easy.Framework.RaycastHelper.HitTargetByMousePoint(layer, distance);
                    translator.Push(L, transform);
                    return 1;
                }
            }
            catch (Exception exception)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + exception);
            }
            // Any argument shape not matched above, such as three values or a string, ends here.
            return LuaDLL.Lua.luaL_error(L, "invalid arguments to Easy.Framework.RaycastHelper.HitTargetByMousePoint!");
        }
    }
}
