/*
 * Wraps Physics.Raycast for three ray sources: a given Ray, a camera plus screen point turned into
 * a ray with ScreenPointToRay, and the mouse position through Camera.main. The bool overloads
 * return the raw hit result. The value overloads call them and return the hit, point or transform.
 * On a miss they fall back to whatever Physics.Raycast left in the out value, to Vector3.zero, or
 * to null.
 */
using UnityEngine;

namespace Easy.Framework
{
    /// <summary>
    /// Physics raycasts from a ray, a camera and screen point, or the mouse through the main camera.
    /// Layer arguments are layer masks; without one, the default raycast layers are used.
    /// </summary>
    public static class RaycastHelper
    {
        public static bool Hit(Ray ray, out RaycastHit hit, float maxDistance)
        {
            return Physics.Raycast(ray, out hit, maxDistance);
        }

        /// <summary>
        /// layer goes to Physics.Raycast as its layer mask, so it is a bit mask and not a layer
        /// index: to hit only layer 8, pass 1 &lt;&lt; 8 = 256.
        /// </summary>
        public static bool Hit(Ray ray, out RaycastHit hit, float maxDistance, int layer)
        {
            return Physics.Raycast(ray, out hit, maxDistance, layer);
        }

        public static RaycastHit GetRaycastHit(Ray ray, float maxDistance)
        {
            RaycastHit hit;
            Hit(ray, out hit, maxDistance);
            return hit;
        }

        public static RaycastHit GetRaycastHit(Ray ray, float maxDistance, int layer)
        {
            RaycastHit hit;
            Hit(ray, out hit, maxDistance, layer);
            return hit;
        }

        public static bool HitPoint(Camera camera, Vector3 screenPoint, out Vector3 point, float maxDistance, int layerMask)
        {
            RaycastHit hit;
            bool result = Physics.Raycast(camera.ScreenPointToRay(screenPoint), out hit, maxDistance, layerMask);
            // A miss reports Vector3.zero, which looks the same as a real hit at the world origin;
            // use the bool overload when that difference matters.
            point = result ? hit.point : Vector3.zero;
            return result;
        }

        /// <summary>
        /// The hit point, or Vector3.zero when nothing is hit.
        /// </summary>
        public static Vector3 HitPoint(Camera camera, Vector3 screenPoint, float maxDistance, int layerMask)
        {
            Vector3 point;
            HitPoint(camera, screenPoint, out point, maxDistance, layerMask);
            return point;
        }

        public static Vector3 HitPointByMousePoint(float maxDistance)
        {
            // Camera.main is looked up on every call; with no camera tagged MainCamera it is null,
            // and the ScreenPointToRay call in HitPoint throws.
            return HitPoint(Camera.main, Input.mousePosition, maxDistance, Physics.DefaultRaycastLayers);
        }

        public static Vector3 HitPointByMousePoint(int layer, float maxDistance)
        {
            return HitPoint(Camera.main, Input.mousePosition, maxDistance, layer);
        }

        public static Transform HitTarget(Camera camera, Vector3 screenPoint, float maxDistance)
        {
            return HitTarget(camera, screenPoint, maxDistance, Physics.DefaultRaycastLayers);
        }

        /// <summary>
        /// The transform hit, or null.
        /// </summary>
        public static Transform HitTarget(Camera camera, Vector3 screenPoint, float maxDistance, int layerMask)
        {
            RaycastHit hit;
            if (Physics.Raycast(camera.ScreenPointToRay(screenPoint), out hit, maxDistance, layerMask))
            {
                // When the hit collider has a Rigidbody, hit.transform is the Rigidbody's
                // transform; otherwise it is the collider's own transform.
                return hit.transform;
            }
            return null;
        }

        public static Transform HitTargetByMousePoint(float maxDistance)
        {
            // Goes through the three-argument HitTarget, which supplies
            // Physics.DefaultRaycastLayers as the mask.
            return HitTarget(Camera.main, Input.mousePosition, maxDistance);
        }

        public static Transform HitTargetByMousePoint(int layer, float maxDistance)
        {
            return HitTarget(Camera.main, Input.mousePosition, maxDistance, layer);
        }
    }
}
