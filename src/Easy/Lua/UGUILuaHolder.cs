/*
 * Drives a UI window's lifecycle from a Lua script. On register it takes the last '/'-separated
 * segment of the window name as the script name, runs that script in a fresh table, and stores the
 * table's lifecycle functions as delegates. Each lifecycle override from the base holder then
 * calls the matching Lua function if the script defined one. Adding listeners wires every child
 * Button to forward its clicks to the script's OnButtonClick, and removing listeners clears them
 * again. On destroy the script's OnDestroy runs first, and then the table is flagged and disposed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using XLua;

namespace Easy.Lua
{
    [CSharpCallLua]
    public class UGUILuaHolder : UGUIBaseHolder
    {
        /// <summary>
        /// Per-window Lua table that the script runs in; it also holds the injected host objects
        /// and the named child components. It is null until OnRegister succeeds and null again
        /// after Dispose.
        /// </summary>
        private LuaTable scriptEnv;
        /// <summary>
        /// Each delegate below is read from the table once in RunLuaScript and stays null when the
        /// script does not define that function, so every call site checks for null.
        /// </summary>
        private Action luaOnOpen;
        private Action luaOnRefresh;
        private Action luaOnAddListeners;
        private Action luaOnRemoveListeners;
        private Action luaOnUpdate;
        private Action<Button> luaOnButtonClick;
        private Action luaOnClose;
        private Action luaOnDestroy;

        /// <summary>
        /// Buttons bound by the last AddButtonBinding; RemoveButtonBinding clears listeners only on
        /// these.
        /// </summary>
        private Button[] btnArr;

        public LuaTable luaScript
        {
            get { return scriptEnv; }
        }

        protected override void OnRegister(string name)
        {
            // Example: "UI/Bag/BagWindow" gives "BagWindow"; a name without '/' is used whole.
            var namearr = name.Split('/');
            RunLuaScript(namearr[namearr.Length - 1]);
        }

        protected override void OnOpenWindow(params object[] paramArray)
        {
            if (luaOnOpen != null)
            {
                luaOnOpen();
            }
        }

        protected override void OnRefreshWindow()
        {
            if (luaOnRefresh != null)
            {
                luaOnRefresh();
            }
        }

        protected override void OnAddListeners()
        {
            // The C# button bindings are in place before the script's OnAddListeners runs.
            AddButtonBinding();
            if (luaOnAddListeners != null)
            {
                luaOnAddListeners();
            }
        }

        protected override void OnRemoveListeners()
        {
            RemoveButtonBinding();
            if (luaOnRemoveListeners != null)
            {
                luaOnRemoveListeners();
            }
        }

        protected override void OnUpdateWindow()
        {
            if (luaOnUpdate != null)
            {
                luaOnUpdate();
            }
        }

        protected override void OnCloseWindow()
        {
            if (luaOnClose != null)
            {
                luaOnClose();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The script's OnDestroy runs while the table is still alive; Dispose afterwards
            // releases it.
            if (luaOnDestroy != null)
            {
                luaOnDestroy();
            }

            Dispose();
        }

        private void Dispose()
        {
            luaOnOpen = null;
            luaOnRefresh = null;
            luaOnAddListeners = null;
            luaOnRemoveListeners = null;
            luaOnUpdate = null;
            luaOnClose = null;
            luaOnDestroy = null;
            luaOnButtonClick = null;
            if (scriptEnv != null)
            {
                // Set before disposing, so Lua code that still holds a reference to the table can
                // tell it is no longer valid.
                scriptEnv.Set("isDispose", true);
                scriptEnv.Dispose();
                scriptEnv = null;
            }
        }

        private LuaTable RunLuaScript(string luaScriptName)
        {
            scriptEnv = MonoSingleton<LuaEnvManager>.Instance.RunLuaScriptOnNewTable(luaScriptName);
            if (scriptEnv != null)
            {
                // The script reaches its host through transform, gameObject and luaBehaviour, and
                // reaches its own table as both this and self.
                scriptEnv.Set("transform", transform);
                scriptEnv.Set("gameObject", gameObject);
                scriptEnv.Set("luaBehaviour", this);
                scriptEnv.Set("this", scriptEnv);
                scriptEnv.Set("self", scriptEnv);
                scriptEnv.Set("isDispose", false);
                scriptEnv.Get("OnOpen", out luaOnOpen);
                scriptEnv.Get("OnRefresh", out luaOnRefresh);
                scriptEnv.Get("OnAddListeners", out luaOnAddListeners);
                scriptEnv.Get("OnRemoveListeners", out luaOnRemoveListeners);
                scriptEnv.Get("OnUpdate", out luaOnUpdate);
                scriptEnv.Get("OnButtonClick", out luaOnButtonClick);
                scriptEnv.Get("OnClose", out luaOnClose);
                scriptEnv.Get("OnDestroy", out luaOnDestroy);
                // Includes inactive children. Each child whose name starts with a known prefix is
                // stored in the table under its full name, as the component that prefix selects;
                // for example, a child named Btn_Close becomes the Button field Btn_Close. If two
                // children share a name, the later one in the traversal overwrites the earlier
                // entry.
                var childrenTrs = GetComponentsInChildren<Transform>(true);
                foreach (Transform child in childrenTrs)
                {
                    if (child.name.StartsWith("Tr_"))
                        scriptEnv.Set(child.name, child);
                    if (child.name.StartsWith("RectTr_"))
                        scriptEnv.Set(child.name, child.GetComponent<RectTransform>());
                    if (child.name.StartsWith("Btn_"))
                        scriptEnv.Set(child.name, child.GetComponent<Button>());
                    if (child.name.StartsWith("Img_"))
                        scriptEnv.Set(child.name, child.GetComponent<Image>());
                    if (child.name.StartsWith("Raw_"))
                        scriptEnv.Set(child.name, child.GetComponent<RawImage>());
                    if (child.name.StartsWith("Lab_"))
                        scriptEnv.Set(child.name, child.GetComponent<Text>());
                    if (child.name.StartsWith("Input_"))
                        scriptEnv.Set(child.name, child.GetComponent<InputField>());
                    if (child.name.StartsWith("Slider_"))
                        scriptEnv.Set(child.name, child.GetComponent<Slider>());
                    if (child.name.StartsWith("Dropdown_"))
                        scriptEnv.Set(child.name, child.GetComponent<Dropdown>());
                }
            }
            else
            {
                Debug.LogError("RunLuaScript error! luaScriptName: " + luaScriptName);
            }

            return scriptEnv;
        }

        #region 按钮点击处理

        /// <summary>
        /// 添加按钮绑定
        /// </summary>
        private void AddButtonBinding()
        {
            // Collected anew on every call and including inactive buttons, so the buttons bound
            // are the ones present when listeners are added.
            btnArr = GetComponentsInChildren<Button>(true);
            if (btnArr != null && btnArr.Length > 0)
            {
                // Each iteration captures its own btn, so every listener passes its own Button to
                // the script.
                foreach (var btn in btnArr)
                    btn.onClick.AddListener(() => { OnButtonClick(btn); });
            }
        }

        /// <summary>
        /// 移除按钮绑定
        /// </summary>
        private void RemoveButtonBinding()
        {
            if (btnArr != null && btnArr.Length > 0)
            {
                // RemoveAllListeners also drops any other runtime listeners on these buttons, not
                // only the ones added here.
                foreach (var btn in btnArr)
                    btn.onClick.RemoveAllListeners();
            }
        }

        /// <summary>
        /// 按钮点击
        /// </summary>
        /// <param name="btn"></param>
        private void OnButtonClick(Button btn)
        {
            if (luaOnButtonClick != null)
            {
                luaOnButtonClick(btn);
            }
        }

        #endregion
    }
}
