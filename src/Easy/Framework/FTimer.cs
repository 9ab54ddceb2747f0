/*
 * Runs frame-driven timers keyed by increasing integer ids from one scene object. The Add methods
 * only queue a new timer and return its id. Update then drops timers whose removal was requested
 * and advances each active timer. It marks those whose UpdateTimer returns false for removal on
 * the next frame, and finally moves queued timers into the active set, so a timer first advances
 * on the frame after it is added. Every queued and active timer is disposed when the Lua
 * environment is disposed or this object is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Easy.Framework
{
    public class FTimer : MonoSingleton<FTimer>
    {
        /// <summary>
        /// Incremented before each use, so the first id handed out is 10001.
        /// </summary>
        int timerSeq = 10000;
        Dictionary<int, TimerBaseInfo> m_timeDict = new Dictionary<int, TimerBaseInfo>();
        Queue<TimerBaseInfo> m_addList = new Queue<TimerBaseInfo>();
        List<int> m_removeList = new List<int>();

        protected override void Awake()
        {
            base.Awake();
            Easy.Lua.LuaEnvManager.OnLuaEnvDispose += LuaEnvManager_OnLuaEnvDispose;
        }

        void Update()
        {
            // Removals are applied before the advance pass, so a timer removed during a frame is
            // skipped from the next frame on; ids that are no longer present, including
            // duplicates, are ignored.
            foreach (int seq in m_removeList)
            {
                if (m_timeDict.ContainsKey(seq))
                {
                    m_timeDict.Remove(seq);
                }
            }
            m_removeList.Clear();
            // Finished timers are only listed here, because changing the dictionary inside this
            // loop would break the enumeration.
            foreach (TimerBaseInfo info in m_timeDict.Values)
            {
                if (!info.UpdateTimer())
                {
                    m_removeList.Add(info.timeSeq);
                }
            }
            // Added last so that timers created during the pass above join without touching the
            // dictionary while it is being enumerated.
            while (m_addList.Count > 0)
            {
                TimerBaseInfo info = m_addList.Dequeue();
                m_timeDict.Add(info.timeSeq, info);
            }
        }

        #region service
        int AddDelegateTimer(float time, TimerDelegate timerDelegate)
        {
            timerSeq++;
            TimerDelegateInfo info = new TimerDelegateInfo(timerSeq, time, timerDelegate);
            m_addList.Enqueue(info);
            return timerSeq;
        }

        int AddActionTimer(float time, bool isLoop, Action timerAction)
        {
            timerSeq++;
            TimerActionInfo info = new TimerActionInfo(timerSeq, time, isLoop, timerAction);
            m_addList.Enqueue(info);
            return timerSeq;
        }

        void RemoveTimer(int seq)
        {
            m_removeList.Add(seq);
            // A timer still waiting to join is dropped from the queue, because the removal pass
            // only sees timers that have joined.
            m_addList = new Queue<TimerBaseInfo>(m_addList.Where(info => info.timeSeq != seq));
        }
        #endregion

        #region api
        public static int AddTimerD(float time, TimerDelegate timerDelegate)
        {
            return MonoSingleton<FTimer>.Instance.AddDelegateTimer(time, timerDelegate);
        }

        public static int AddTimer(float time, Action timerAction)
        {
            return MonoSingleton<FTimer>.Instance.AddActionTimer(time, false, timerAction);
        }

        public static int AddTimer(float time, bool isLoop, Action timerAction)
        {
            return MonoSingleton<FTimer>.Instance.AddActionTimer(time, isLoop, timerAction);
        }

        public static void Remove(int seq)
        {
            // Returns without creating the singleton, so removing a timer during shutdown does
            // nothing.
            if (!MonoSingleton<FTimer>.HasInstance())
            {
                return;
            }
            MonoSingleton<FTimer>.Instance.RemoveTimer(seq);
        }
        #endregion

        #region custom method
        protected override void OnDestroy()
        {
            base.OnDestroy();
            Easy.Lua.LuaEnvManager.OnLuaEnvDispose -= LuaEnvManager_OnLuaEnvDispose;
            OnDispose();
        }

        void LuaEnvManager_OnLuaEnvDispose()
        {
            OnDispose();
        }

        void OnDispose()
        {
            m_removeList.Clear();
            while (m_addList.Count > 0)
            {
                TimerBaseInfo info = m_addList.Dequeue();
                info.Dispose();
            }
            foreach (TimerBaseInfo info in m_timeDict.Values)
            {
                info.Dispose();
            }
            m_timeDict.Clear();
        }
        #endregion
    }
}
