using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Integer-keyed states, each with optional enter, update and exit actions.
/// </summary>
public class StateMachine
{
    public class State
    {
        public int Id;
        public Action Enter;
        public Action Update;
        public Action Exit;
    }

    private readonly Dictionary<int, State> _states = new Dictionary<int, State>();

    /// <summary>
    /// Null until the first ChangeState.
    /// </summary>
    public State CurrentState { get; private set; }

    public int CurrentStateId
    {
        get { return CurrentState != null ? CurrentState.Id : -1; }
    }

    public void AddState(int id, Action enter = null, Action update = null, Action exit = null)
    {
        _states[id] = new State { Id = id, Enter = enter, Update = update, Exit = exit };
    }

    /// <summary>
    /// Exits the current state and enters the new one, also when it is the same state, so a
    /// state can be restarted.
    /// </summary>
    public void ChangeState(int id)
    {
        State next;
        if (!_states.TryGetValue(id, out next))
        {
            Debug.LogError("StateMachine has no state " + id);
            return;
        }

        if (CurrentState != null && CurrentState.Exit != null)
        {
            CurrentState.Exit();
        }

        CurrentState = next;

        if (next.Enter != null)
        {
            next.Enter();
        }
    }

    public void UpdateCurrentState()
    {
        if (CurrentState != null && CurrentState.Update != null)
        {
            CurrentState.Update();
        }
    }
}
