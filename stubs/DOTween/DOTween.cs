// Replacement for DOTween (DG.Tweening): only the members the project calls. DOFade tweens an
// AudioSource's volume linearly over its duration of frame time; DOKill stops that target's tweens.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
    public abstract class ABSSequentiable
    {
    }
}

namespace DG.Tweening
{
    public class Tween : Core.ABSSequentiable
    {
        internal object target;
        internal float from, to, duration, elapsed;
        internal System.Action<float> setter;
        internal bool killed;
    }

    public static class ShortcutExtensions
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static ShortcutExtensions()
        {
            UnityHost.frameHooks += Tick;
        }

        static void Tick()
        {
            if (Time.frameCount == 0) { tweens.Clear(); return; }
            foreach (var t in tweens.ToArray())
            {
                if (t.killed || t.target is Object o && o == null) { tweens.Remove(t); continue; }
                t.elapsed += Time.deltaTime;
                float k = t.duration <= 0 ? 1 : Mathf.Clamp01(t.elapsed / t.duration);
                t.setter(t.from + (t.to - t.from) * k);
                if (k >= 1) tweens.Remove(t);
            }
        }

        public static Tween DOFade(this AudioSource target, float endValue, float duration)
        {
            var t = new Tween { target = target, from = target.volume, to = endValue, duration = duration, setter = v => target.volume = v };
            tweens.Add(t);
            return t;
        }

        /// <summary>Stops the target's tweens where they are, or at their end value when complete is true.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
            {
                if (!ReferenceEquals(t.target, target)) continue;
                if (complete) t.setter(t.to);
                t.killed = true;
                tweens.Remove(t);
                n++;
            }
            return n;
        }
    }
}
