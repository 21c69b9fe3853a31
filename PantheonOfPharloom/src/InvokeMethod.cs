/*
 * PlayMaker state action that runs the given delegate once on state entry, then finishes.
 */
using System;
using HutongGames.PlayMaker;

namespace PantheonOfPharloom;

public class InvokeMethod : FsmStateAction
{
    private readonly Action _action;

    public InvokeMethod(Action a)
    {
        this._action = a;
    }


    public override void OnEnter()
    {
        _action.Invoke();
        // Finishing at once lets the state move on after the delegate returns.
        Finish();
    }
}
