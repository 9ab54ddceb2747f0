using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Easy.Framework
{
    /// <summary>
    /// Runs coroutines for plain classes; StartCoroutineEx returns an id for StopCoroutineEx.
    /// </summary>
    public class CoroutineManager : MonoSingleton<CoroutineManager>
    {
        private int m_Seq;
        private readonly Dictionary<int, Coroutine> m_Coroutines = new Dictionary<int, Coroutine>();

        public int StartCoroutineEx(IEnumerator routine)
        {
            int id = ++m_Seq;
            m_Coroutines[id] = null;
            Coroutine coroutine = StartCoroutine(Run(id, routine));
            // A routine that finished at once has already removed its id.
            if (m_Coroutines.ContainsKey(id))
            {
                m_Coroutines[id] = coroutine;
            }
            return id;
        }

        public void StopCoroutineEx(int id)
        {
            if (m_Coroutines.TryGetValue(id, out var coroutine))
            {
                m_Coroutines.Remove(id);
                StopCoroutine(coroutine);
            }
        }

        private IEnumerator Run(int id, IEnumerator routine)
        {
            yield return routine;
            m_Coroutines.Remove(id);
        }
    }
}
