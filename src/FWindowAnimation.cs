/*
 * Frame-by-frame scale animations for window transforms, run as coroutines. Each adds
 * Time.deltaTime, samples a curve at elapsed over duration, and once past the duration snaps to an
 * end scale and invokes the optional callback. FadeClick is the public entry, started through the
 * CoroutineManager singleton.
 */
using System;
using System.Collections;
using System.Runtime.Serialization.Formatters;
using UnityEngine;
using Easy.Framework;

public class FWindowAnimation
{
    public const float WINDOW_FADE_TIME = 0.25f;
    public const float CLICK_FADE_TIME = 0.2f;


    public static void FadeClick(Transform transform, Action action = null)
    {
        MonoSingleton<CoroutineManager>.Instance.StartCoroutineEx(FadeClickEx(transform, action));
    }

    static IEnumerator FadeSalceInEx(Transform transform, Action action)
    {
        float addTime = 0.0f;
        transform.localScale = Vector3.zero;
        while (true)
        {
            addTime += Time.deltaTime;
            // The frame that passes the duration skips the curve and sets the exact end scale, so
            // leftover frame time cannot leave a partial value.
            if (addTime > WINDOW_FADE_TIME)
            {
                transform.localScale = Vector3.one;
                if (action != null)
                {
                    action.Invoke();
                }
                yield break;
            }
            transform.localScale = Vector3.one * TweenHelper.easeOutBack(0f, 1f, addTime / WINDOW_FADE_TIME);
            yield return null;
        }
    }

    static IEnumerator FadeSalceOutEx(Transform transform, Action action)
    {
        float addTime = 0.0f;
        transform.localScale = Vector3.one;
        while (true)
        {
            addTime += Time.deltaTime;
            if (addTime > WINDOW_FADE_TIME)
            {
                transform.localScale = Vector3.zero;
                if (action != null)
                {
                    action.Invoke();
                }
                yield break;
            }
            // Plays the same curve backwards: with the 0.25 s duration, addTime 0.05 samples it at
            // t = 0.8, and addTime 0.25 at t = 0.
            transform.localScale = Vector3.one * TweenHelper.easeOutBack(0f, 1f, (WINDOW_FADE_TIME - addTime) / WINDOW_FADE_TIME);
            yield return null;
        }
    }

    static IEnumerator FadeClickEx(Transform transform, Action action)
    {
        float addTime = 0.0f;
        transform.localScale = Vector3.one;
        while (true)
        {
            addTime += Time.deltaTime;
            if (addTime > CLICK_FADE_TIME)
            {
                transform.localScale = Vector3.one;
                if (action != null)
                {
                    action.Invoke();
                }
                yield break;
            }
            // Start and end control points are both 1, so the tap begins and ends at full scale,
            // while the inner points 0.85 and 1.1 shape the curve in between.
            transform.localScale = Vector3.one * Bezier(1f, 0.85f, 1.1f, 1f, addTime / CLICK_FADE_TIME);
            yield return null;
        }
    }

    static float Bezier(float p1, float p2, float p3, float t)
    {
        // Quadratic Bezier in Bernstein form; at t = 0.5 the weights are 0.25, 0.5 and 0.25, so
        // points 1, 0.85 and 1.1 give 0.95.
        return (1f - t) * (1f - t) * p1 + 2f * t * (1f - t) * p2 + t * t * p3;
    }

    static float Bezier(float p1, float p2, float p3, float p4, float t) {
        return BezierHelper.GetBezierValue(new float[]{p1,p2,p3,p4},t);
    }
}
