using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Easy.Framework
{
    /// <summary>
    /// States keyed by name for one owner; a StateMachineHolder on the owner updates the current
    /// state every frame.
    /// </summary>
    public class StateMachine
    {
        private readonly GameObject m_Owner;
        private readonly Dictionary<string, IState> m_States = new Dictionary<string, IState>();
        private IState m_CurrentState;

        public StateMachine(GameObject owner)
        {
            m_Owner = owner;
            owner.AddComponent<StateMachineHolder>().Initialize(this);
        }

        /// <summary>
        /// Creates and registers every IState class of the assembly marked with TAttribute.
        /// </summary>
        public void RegisterStateByAttributes<TAttribute>(Assembly assembly) where TAttribute : Attribute
        {
            var classes = new ClassEnumerator(typeof(TAttribute), typeof(IState), assembly);
            foreach (var type in classes.Results)
            {
                var state = (IState)Activator.CreateInstance(type);
                state.OnStateRegister(m_Owner);
                m_States[state.Name] = state;
            }
        }

        /// <summary>
        /// Exits the current state and enters the named one; an unknown name logs an error and
        /// keeps the current state.
        /// </summary>
        public void ChangeState(string name, object param = null)
        {
            if (!m_States.TryGetValue(name, out var next))
            {
                Log.Error("StateMachine - no state named ", name);
                return;
            }
            if (m_CurrentState != null)
            {
                m_CurrentState.OnStateExit();
            }
            m_CurrentState = next;
            m_CurrentState.OnStateEnter(param);
        }

        public bool IsCurrentState(string name)
        {
            return m_CurrentState != null && m_CurrentState.Name == name;
        }

        public void OnUpdate(float deltaTime)
        {
            if (m_CurrentState != null)
            {
                m_CurrentState.OnStateUpdate(deltaTime);
            }
        }
    }
}
