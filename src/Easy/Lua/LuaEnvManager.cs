using System;
using UnityEngine;
using XLua;

namespace Easy.Lua
{
    /// <summary>
    /// Owns the one Lua environment. Each window script runs in a new table whose missing keys fall
    /// back to the globals.
    /// </summary>
    public class LuaEnvManager : MonoSingleton<LuaEnvManager>
    {
        /// <summary>
        /// Raised just before the environment is disposed, so holders of Lua callbacks drop them.
        /// </summary>
        public static event Action OnLuaEnvDispose;

        private LuaEnv m_LuaEnv;

        public LuaEnv LuaEnv
        {
            get
            {
                if (m_LuaEnv == null)
                {
                    m_LuaEnv = new LuaEnv();
                }
                return m_LuaEnv;
            }
        }

        /// <summary>
        /// Runs name.lua (read with Res.LoadBytes) in a new table and returns the table; null, with
        /// an error logged, when the script is missing or fails.
        /// </summary>
        public LuaTable RunLuaScriptOnNewTable(string name)
        {
            byte[] bytes = Easy.Framework.Res.LoadBytes(name + ".lua");
            if (bytes == null)
            {
                Debug.LogError("LuaEnvManager - script not found: " + name + ".lua");
                return null;
            }

            LuaTable scriptEnv = LuaEnv.NewTable();
            LuaTable meta = LuaEnv.NewTable();
            meta.Set("__index", LuaEnv.Global);
            scriptEnv.SetMetaTable(meta);
            meta.Dispose();
            try
            {
                LuaEnv.DoString(bytes, name, scriptEnv);
            }
            catch (Exception e)
            {
                Debug.LogError("LuaEnvManager - script error in " + name + ".lua: " + e.Message);
                scriptEnv.Dispose();
                return null;
            }
            return scriptEnv;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (m_LuaEnv != null)
            {
                if (OnLuaEnvDispose != null)
                {
                    OnLuaEnvDispose();
                }
                m_LuaEnv.Dispose();
                m_LuaEnv = null;
            }
        }
    }
}
