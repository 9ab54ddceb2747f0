/*
 * Keeps one BaseWindow instance per type name, creating it by reflection on the first request.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Window类型缓存容器
/// </summary>
public static class WindowContainer
{
    private static Dictionary<string, BaseWindow> windowDict = new Dictionary<string, BaseWindow>();

    public static BaseWindow GetWindow(string name)
    {
        if (windowDict.ContainsKey(name))
        {
            return windowDict[name];
        }

        // Names that resolve to no type, or to a type that is not a BaseWindow, return null and
        // are not cached, so each later call repeats the lookup.
        var type = Type.GetType(name);
        if (type != null)
        {
            var window = Activator.CreateInstance(type) as BaseWindow;
            if (window != null)
            {
                windowDict.Add(name, window);
                return window;
            }
        }

        return null;
    }
}
