/*
 * Checks that FTimer.AddTimer runs its callback exactly once after 0.5 s, stepping frames of 0.1
 * s.
 */
using System.Collections.Generic;
using Easy.Framework;
using UnityEngine;
using Xunit;

public class TimerTests : World
{
    [Fact]
    public void AddTimer_FiresOnceAfterItsTimeOfFrameTime()
    {
        int fired = 0;
        FTimer.AddTimer(0.5f, () => fired++);
        UnityHost.RunUntil(() => Time.time >= 0.35f, 100, 0.1f);
        Assert.Equal(0, fired);
        UnityHost.RunUntil(() => Time.time >= 2f, 100, 0.1f);
        Assert.Equal(1, fired);
    }
}
