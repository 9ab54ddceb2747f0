/*
 * Timer extension methods for IEasyTimer types. They register with FTimer and wrap the callback so
 * it runs only while the receiver's isTimerCallback is true. For the behaviour base classes, that
 * flag is a Unity null check, so a destroyed owner's timer still fires but skips the callback.
 */
using System;

public static class EasyTimerEx
{
    public static int AddTimerEx<T>(this T t, float time, Action callback) where T : IEasyTimer
    {
        return Easy.Framework.FTimer.AddTimer(time, delegate
        {
            if (t.isTimerCallback)
            {
                if (callback != null)
                {
                    callback();
                }
            }
        });
    }
    public static int AddTimerEx<T>(this T t, float time, bool isLoop, Action callback) where T : IEasyTimer
    {
        return Easy.Framework.FTimer.AddTimer(time, isLoop, delegate
        {
            if (t.isTimerCallback)
            {
                if (callback != null)
                {
                    callback();
                }
            }
        });
    }
    public static int AddTimerDEx<T>(this T t, float time, Easy.Framework.TimerDelegate timerDelegate) where T : IEasyTimer
    {
        return Easy.Framework.FTimer.AddTimerD(time, delegate
        {
            if (t.isTimerCallback)
            {
                if (timerDelegate != null)
                {
                    return timerDelegate();
                }
            }
            // Reports false to FTimer when the owner is gone or no delegate was given.
            return false;
        });
    }
    /// <summary>
    /// Forwards the sequence number to FTimer.Remove; the receiver plays no part.
    /// </summary>
    public static void RemoveTimerEx<T>(this T t, int seq) where T : IEasyTimer
    {
        Easy.Framework.FTimer.Remove(seq);
    }
}
