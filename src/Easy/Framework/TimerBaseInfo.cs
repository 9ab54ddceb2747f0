/*
 * Base timer record holding a sequence id and interval. Its UpdateTimer returns false and its
 * Dispose does nothing, so subclasses override both to add behaviour.
 */
using UnityEngine;

namespace Easy.Framework
{
    public class TimerBaseInfo
    {
        public int timeSeq { get; private set; }
        public float timeInterval { get; private set; }

        public TimerBaseInfo(int timeSeq, float timeInterval)
        {
            this.timeSeq = timeSeq;
            this.timeInterval = timeInterval;
        }

        public virtual bool UpdateTimer()
        {
            return false;
        }

        public virtual void Dispose()
        {
        }
    }
}
