/*
 * Represents a timer whose delegate's own return value decides what UpdateTimer reports after each
 * firing. It returns true while waiting and false once due with no delegate.
 */
using UnityEngine;

namespace Easy.Framework
{
    public class TimerDelegateInfo : TimerBaseInfo
    {
        public TimerDelegate timerDelegate { get; private set; }

        /// <summary>
        /// Absolute Time.time of the next call; it advances by exactly one interval per firing,
        /// from the old deadline.
        /// </summary>
        float time;
        public TimerDelegateInfo(int timeSeq, float timeInterval, TimerDelegate timerDelegate) : base(timeSeq, timeInterval)
        {
            this.timerDelegate = timerDelegate;
            this.time = Time.time + timeInterval;
        }

        public override bool UpdateTimer()
        {
            if (Time.time >= time)
            {
                // A null delegate, for example after Dispose, makes the due update return false
                // without moving the deadline.
                if (timerDelegate != null)
                {
                    time = Time.time + timeInterval - (Time.time - time);
                    return timerDelegate();
                }
                else
                    return false;
            }
            else
            {
                return true;
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            // Clearing the delegate makes the next due UpdateTimer return false.
            timerDelegate = null;
        }
    }
}
