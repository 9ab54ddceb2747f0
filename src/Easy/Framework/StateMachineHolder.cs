/*
 * Drives a StateMachine from Unity's per-frame Update, passing Time.deltaTime; until Initialize
 * supplies a machine, each frame does nothing.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Easy.Framework
{
    public class StateMachineHolder : MonoBehaviour
    {

        private StateMachine m_StateMachine = null;
        public void Initialize(StateMachine machine)
        {
            this.m_StateMachine = machine;
        }

        private void Update()
        {
            if (this.m_StateMachine != null)
            {
                this.m_StateMachine.OnUpdate(Time.deltaTime);
            }
        }
    }
}
