/*
 * Registers DG.Tweening.Core.ABSSequentiable with xLua's translator for a Lua state, first as an
 * object type with no members, then as a class whose constructor callback only raises a Lua error.
 */
using System;

namespace XLua.CSObjectWrap
{
    using Utils = XLua.Utils;
    public class DGTweeningCoreABSSequentiableWrap
    {
        private static XLua.LuaDLL.lua_CSFunction fx;
        public DGTweeningCoreABSSequentiableWrap()
        {
        }

        public static void __Register(System.IntPtr L)
        {
            // The translator tied to this Lua state is shared by both registration passes below.
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            System.Type type = typeof(DG.Tweening.Core.ABSSequentiable);
            XLua.Utils.BeginObjectRegister(type, L, translator, 0, 0, 0, 0, -1);
            XLua.Utils.EndObjectRegister(type, L, translator, null
                , null
                , null, null, null);

            // __CreateInstance is passed as the constructor callback for Lua calls to the type.
            XLua.Utils.BeginClassRegister(type, L, __CreateInstance, 1, 0, 0);
            XLua.Utils.EndClassRegister(type, L, translator);
        }

        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int __CreateInstance(System.IntPtr L)
        {
            // luaL_error raises a Lua error, so constructing this type from Lua fails with this
            // message.
            return XLua.LuaDLL.Lua.luaL_error(L, "DG.Tweening.Core.ABSSequentiable does not have a constructor!");
        }
    }
}
