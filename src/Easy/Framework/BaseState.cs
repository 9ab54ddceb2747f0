/*
 * Base for state-machine states that wraps each lifecycle call (register, enter, update, exit,
 * pause, resume) in a public method forwarding to a protected virtual hook. Registration must come
 * first, since it stores the owner and caches its GameObject and Transform for the hooks.
 */
using UnityEngine;

namespace Easy.Framework
{
    public abstract class BaseState : IState
    {
        
        private object _Owner;
        public object Owner
        {
            get
            {
                return _Owner;
            }
        }

        protected GameObject gameObject { get; private set; } = null;
        protected Transform transform { get; private set; } = null;

        /// <summary>
        /// Taken from the runtime type, so each subclass reports its own class name in the logs.
        /// </summary>
        public string Name { get => this.GetType().Name; }

        public void OnStateRegister(object owner)
        {
            this._Owner = owner;
            // The owner must be a GameObject: the as cast gives null otherwise, and the next line
            // then throws a NullReferenceException before OnRegister runs.
            this.gameObject = owner as GameObject;
            this.transform = this.gameObject.transform;

            OnRegister(owner);
        }

        /// <summary>
        /// Off by default, so the enter, exit, pause and resume logs stay silent unless this is set
        /// to true in code.
        /// </summary>
        private bool bLog = false;
        public void OnStateEnter(object param = null)
        {
            if (bLog)
            {
                Debug.Log(Name + " OnStateEnter");
            }
            OnEnter(param);
        }

        public void OnStateUpdate(float deltaTime)
        {
            OnUpdate(deltaTime);
        }

        public void OnStateExit()
        {
            if (bLog)
            {
                Debug.Log(Name + " OnStateExit");
            }
            OnExit();
        }

        public void OnStateResume()
        {
            if (bLog)
            {
                Debug.Log(Name + " OnStateResume");
            }
            OnResume();
        }
        public void OnStatePause() {
            if (bLog)
            {
                Debug.Log(Name + " OnStatePause");
            }
            OnPause();
        }

        protected virtual void OnRegister(object owner) { }
        protected virtual void OnEnter(object param = null) { }
        protected virtual void OnUpdate(float deltaTime) { }
        protected virtual void OnExit() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
    }
}
