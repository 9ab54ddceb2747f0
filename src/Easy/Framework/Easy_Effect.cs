/*
 * Spawns effects by name. Every overload in EasyEffectEx and FEasyEffect ends in the
 * seven-argument FEasyEffect.PlayEffect. That method creates the object through Res.CreateObj,
 * sets its layer, parents and places it, starts its particle systems and can schedule its
 * destruction. Position overloads use identity rotation, unit scale and no parent. Transform
 * overloads copy the transform's world position and rotation and parent the effect to it. When
 * layer is omitted, 0 is used.
 */
using System;
using UnityEngine;

namespace Easy.Framework
{
    public static class EasyEffectEx
    {
        #region static method
        public static GameObject PlayEffectEx<T>(this T t, string name, Vector3 position, float destroyTime) where T : IEasyEffect
        {
            return PlayEffectEx<T>(t, name, position, Quaternion.identity, Vector3.one, null, destroyTime, 0);
        }

        public static GameObject PlayEffectEx<T>(this T t, string name, Vector3 position, float destroyTime, int layer) where T : IEasyEffect
        {
            return PlayEffectEx<T>(t, name, position, Quaternion.identity, Vector3.one, null, destroyTime, layer);
        }

        public static GameObject PlayEffectEx<T>(this T t, string name, Transform parent, float destroyTime) where T : IEasyEffect
        {
            // World position and rotation of the parent; the local scale of one takes the parent's
            // scale.
            return PlayEffectEx<T>(t, name, parent.position, parent.rotation, Vector3.one, parent, destroyTime, 0);
        }

        public static GameObject PlayEffectEx<T>(this T t, string name, Transform parent, float destroyTime, int layer) where T : IEasyEffect
        {
            return PlayEffectEx<T>(t, name, parent.position, parent.rotation, Vector3.one, parent, destroyTime, layer);
        }

        public static GameObject PlayEffectEx<T>(this T t, string name, Vector3 position, Quaternion rotation, Vector3 localScale, Transform parent, float destroyTime, int layer) where T : IEasyEffect
        {
            return FEasyEffect.PlayEffect(name, position, rotation, localScale, parent, destroyTime, layer);
        }
        #endregion
    }

    public static class FEasyEffect
    {
        public static GameObject PlayEffect(string name, Vector3 position, float destroyTime)
        {
            return PlayEffect(name, position, Quaternion.identity, Vector3.one, null, destroyTime, 0);
        }

        public static GameObject PlayEffect(string name, Vector3 position, float destroyTime, int layer)
        {
            return PlayEffect(name, position, Quaternion.identity, Vector3.one, null, destroyTime, layer);
        }

        public static GameObject PlayEffect(string name, Transform parent, float destroyTime)
        {
            return PlayEffect(name, parent.position, parent.rotation, Vector3.one, parent, destroyTime, 0);
        }

        public static GameObject PlayEffect(string name, Transform parent, float destroyTime, int layer)
        {
            return PlayEffect(name, parent.position, parent.rotation, Vector3.one, parent, destroyTime, layer);
        }

        public static GameObject PlayEffect(string name, Vector3 position, Quaternion rotation, Vector3 localScale, Transform parent, float destroyTime, int layer)
        {
            // When Res.CreateObj yields null, nothing is set up and null goes back to the caller.
            GameObject obj = Res.CreateObj(name);
            if (obj != null)
            {
                obj.SetLayerEx(layer, true);
                if (parent != null)
                {
                    // Parenting happens before position, rotation and scale are set, so position
                    // and rotation land in world space as given while scale is local. Under a
                    // parent scaled 2, a localScale of one shows at size 2.
                    obj.transform.SetParent(parent);
                }
                obj.transform.position = position;
                obj.transform.rotation = rotation;
                obj.transform.localScale = localScale;

                // This overload of GetComponentsInChildren skips components on inactive child
                // objects, so their particles are not started here.
                ParticleSystem[] particles = obj.GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem particle in particles)
                {
                    particle.Play();
                }
                // A destroyTime of 0 or less leaves the effect alive until something else destroys
                // it. A value of 2.5 destroys it 2.5 seconds after spawning.
                if (destroyTime > 0f)
                {
                    UnityEngine.Object.Destroy(obj, destroyTime);
                }
            }
            return obj;
        }
    }
}
