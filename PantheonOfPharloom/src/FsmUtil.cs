using System;
using System.Linq;
using HutongGames.PlayMaker;

namespace PantheonOfPharloom;

/// <summary>
/// Edits PlayMaker state machines in place. A null fsm or a missing state gives null.
/// </summary>
public static class FsmUtil
{
    public static FsmState GetState(this PlayMakerFSM fsm, string stateName)
    {
        return fsm == null ? null : fsm.Fsm.GetState(stateName);
    }

    public static T GetAction<T>(this FsmState state) where T : FsmStateAction
    {
        return state.Actions.OfType<T>().FirstOrDefault();
    }

    public static T GetAction<T>(this FsmState state, int index) where T : FsmStateAction
    {
        return state.Actions[index] as T;
    }

    /// <summary>
    /// The action is set up for its state right away, so it can Finish even before the state is
    /// entered again.
    /// </summary>
    public static void InsertAction(this FsmState state, int index, FsmStateAction action)
    {
        state.Actions = state.Actions.Insert(index, action).ToArray();
        action.Init(state);
    }

    public static void InsertMethod(this FsmState state, int index, Action method)
    {
        state.InsertAction(index, new InvokeMethod(method));
    }

    public static void AddMethod(this FsmState state, Action method)
    {
        state.InsertAction(state.Actions.Length, new InvokeMethod(method));
    }

    public static void RemoveAction<T>(this FsmState state) where T : FsmStateAction
    {
        state.Actions = state.Actions.RemoveFirst(x => x is T).ToArray();
    }

    public static FsmState CreateState(this PlayMakerFSM fsm, string stateName)
    {
        var state = new FsmState(fsm.Fsm) { Name = stateName };
        fsm.Fsm.States = fsm.Fsm.States.Append(state).ToArray();
        return state;
    }

    public static void AddTransition(this FsmState state, string eventName, string toState)
    {
        state.Transitions = state.Transitions.Append(new FsmTransition { FsmEvent = FsmEvent.GetFsmEvent(eventName), ToState = toState }).ToArray();
    }
}
