/*
 * Keeps the names of the current and previous game states, serialized by Unity. Each change is
 * forwarded to a StateMachine built in Awake from the types in the assembly that are marked with
 * GameStateAttribute.
 */
using UnityEngine;
using Easy.Framework;

public class GameStateAttribute : AutoRegisterAttribute
{}
public class GameStateManager : MonoSingleton<GameStateManager>
{
    [SerializeField]
    string _CurrentState;

    [SerializeField]
    string _PreviousState;

    StateMachine m_StateMachine;

    public string CurrentState
    {
        get { return _CurrentState; }
    }
    public string PreviousState
    {
        get { return _PreviousState; }
    }

    protected override void Awake()
    {
        base.Awake();
        RegisterState();
    }

    public void ChangeState(string name, object param = null)
    {
        // The names are updated before the machine switches; IsCurrentState asks the machine
        // rather than these fields.
        _PreviousState = CurrentState;
        _CurrentState = name;

        m_StateMachine.ChangeState(name, param);
    }

    public bool IsCurrentState(string name)
    {
        return m_StateMachine.IsCurrentState(name);
    }

    void RegisterState()
    {
        m_StateMachine = new StateMachine(this.gameObject);
        m_StateMachine.RegisterStateByAttributes<GameStateAttribute>(typeof(GameStateAttribute).Assembly);
    }
}
