/*
 * PlayMaker action that starts a coroutine on the FSM's owner when its state is entered; with wait
 * set it finishes once the coroutine ends, otherwise immediately.
 */
using System;
using System.Collections;
using HutongGames.PlayMaker;

namespace PantheonOfPharloom;

internal class InvokeCoroutine : FsmStateAction
{
    private readonly Func<IEnumerator> _coro;
    private readonly bool _wait;

    public InvokeCoroutine(Func<IEnumerator> f, bool wait)
    {
        _coro = f;
        _wait = wait;
    }

    IEnumerator Coroutine()
    {
        yield return _coro();
        Finish();
    }

    public override void OnEnter()
    {
        Fsm.Owner.StartCoroutine(_wait ? Coroutine() : _coro());
        if (!_wait)
            Finish();
    }
}
