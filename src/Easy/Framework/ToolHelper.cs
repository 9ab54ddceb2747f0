using System.Reflection;
using UnityEngine;

namespace Easy.Framework
{
    public static class ToolHelper
    {
        /// <summary>
        /// Binds each public settable property of view named "_X" to the child named X anywhere
        /// below go: a GameObject property gets the child itself, any other type the child's
        /// component of that type. Properties without a matching child are left unset.
        /// </summary>
        public static void AutoSetUIProperty(object view, GameObject go)
        {
            var children = go.GetComponentsInChildren<Transform>(true);
            foreach (var property in view.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.Name.StartsWith("_") || !property.CanWrite)
                {
                    continue;
                }
                string childName = property.Name.Substring(1);
                foreach (var child in children)
                {
                    if (child == go.transform || child.name != childName)
                    {
                        continue;
                    }
                    object value = property.PropertyType == typeof(GameObject) ? child.gameObject : child.GetComponent(property.PropertyType);
                    property.SetValue(view, value);
                    break;
                }
            }
        }
    }

    public static class GameObjectEx
    {
        /// <summary>
        /// The existing component of type T, or a new one.
        /// </summary>
        public static T AddComponentEx<T>(this GameObject go) where T : Component
        {
            T component = go.GetComponent<T>();
            if (component == null)
            {
                component = go.AddComponent<T>();
            }
            return component;
        }

        public static void SetLayerEx(this GameObject go, int layer, bool includeChildren)
        {
            go.layer = layer;
            if (includeChildren)
            {
                foreach (var child in go.GetComponentsInChildren<Transform>(true))
                {
                    child.gameObject.layer = layer;
                }
            }
        }
    }

    public interface IEasyAudio
    {
    }

    public interface IEasyEffect
    {
    }
}
