/*
 * Delays a callback by a given time. The coroutine runs on GameManager, so it outlives the caller
 * being disabled, uses scaled time and tolerates a null action.
 */
using System.Collections;
using UnityEngine;

namespace PantheonOfPharloom;

public static class CoroutineUtil
{
    public static void WaitAndExecute(float delay, System.Action action)
    {
        IEnumerator WaitThenInvoke()
        {
            yield return new WaitForSeconds(delay);
            action?.Invoke();
        }
        GameManager.instance.StartCoroutine(WaitThenInvoke());
    }
}
