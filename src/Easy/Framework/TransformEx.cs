/*
 * Extension methods on Transform that reset or copy position, rotation and scale, set a uniform
 * scale, find a descendant by name, and toggle colliders or children.
 */
using UnityEngine;

namespace Easy.Framework
{
    public static class TransformEx
    {

        /// <summary>
        /// 设置tranform 默认状态
        /// </summary>
        /// <param name="transform"></param>
        public static void ResetTransformEx(this Transform transform)
        {
            // World position and rotation are zeroed but scale is set locally, so under a scaled
            // parent the world scale is not one.
            transform.position = Vector3.zero;
            transform.rotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }

        /// <summary>
        /// 设置拓展
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="val"></param>
        public static void SetScaleEx(this Transform transform, float val)
        {
            // A val of 2 gives a local scale of (2, 2, 2).
            transform.localScale = Vector3.one * val;
        }

        /// <summary>
        /// 设置世界坐标和 目标transform相等
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="target"></param>
        public static void SetTransformFormTargetEx(this Transform transform, Transform target)
        {
            if (target == null)
                return;
            // Position and rotation are copied in world space, but scale is copied as the target's
            // local scale. A null target leaves the transform unchanged.
            transform.position = target.position;
            transform.rotation = target.rotation;
            transform.localScale = target.localScale;
        }

        /// <summary>
        /// 将本地坐标设置为transform
        /// </summary>
        /// <param name="transform"></param>
        public static void ResetTransformForLocalEx(this Transform transform)
        {
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }


        /// <summary>
        /// 查找子节点
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="ChildName"></param>
        /// <returns></returns>
        public static Transform FindChildEx(this Transform transform, string ChildName)
        {
            // Passing true includes inactive objects, and the list also contains the transform
            // itself, so a matching name on it is returned. Otherwise the first match in the
            // returned order is returned, or null if none matches.
            var transforms = transform.GetComponentsInChildren<Transform>(true);
            foreach (var child in transforms)
            {
                if (child.name == ChildName)
                {
                    return child;
                }
            }

            return null;
        }

        /// <summary>
        /// 设置是否激活游戏对象的碰撞器
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="transform"></param>
        /// <param name="value"></param>
        public static void SetColliderActive<T>(this Transform transform, bool value) where T : Collider
        {
            // Only the first T on this object is changed; children are not searched, and a missing
            // collider is a no-op.
            var collder = transform.GetComponent<T>();
            if (collder != null)
            {
                collder.enabled = value;
            }
        }

        /// <summary>
        /// 设置下级物体激活
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="value"></param>
        public static void SetAllChildActive(this Transform transform, bool value)
        {
            // Only direct children are set; grandchildren keep their own active flag.
            for (var i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(value);
            }
        }

    }
}
