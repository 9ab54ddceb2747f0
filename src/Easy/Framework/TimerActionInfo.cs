/*
 * Represents a timer that runs an Action once it is due. The deadline is kept as an absolute game
 * time. UpdateTimer returns true while the timer is waiting, and isLoop once it has fired.
 */
using System;
using UnityEngine;

namespace Easy.Framework
{
    public class TimerActionInfo : TimerBaseInfo
    {
        public Action timerAction { get; private set; }
        public bool isLoop { get; private set; }

        /// <summary>
        /// Absolute Time.time at which the action next fires; it starts at construction time plus
        /// the interval.
        /// </summary>
        float time;
        public TimerActionInfo(int timeSeq, float timeInterval, bool isLoop, Action timerAction) : base(timeSeq, timeInterval)
        {
            this.timerAction = timerAction;
            this.isLoop = isLoop;
            this.time = Time.time + timeInterval;
        }

        public override bool UpdateTimer()
        {
            if (Time.time >= time)
            {
                // This works out to the old deadline plus the interval, so a late frame does not
                // shift later firings. With interval 1 and deadline 5.0 fired at 5.2, the next
                // deadline is 6.0, not 6.2.
                time = Time.time + timeInterval - (Time.time - time);
                if (timerAction != null) timerAction();

                return isLoop;
            }
            else
            {
                return true;
            }
        }
    }
}
