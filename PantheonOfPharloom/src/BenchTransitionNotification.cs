/*
 * Points the scene's "left1" transition at nextScene and nextGate, and raises OnEncounterCompleted
 * just before the player passes through it.
 */
using System;
using UnityEngine;

namespace PantheonOfPharloom;

internal class BenchTransitionNotification : MonoBehaviour, IEncounterCompletedNotification
{
    public event Action OnEncounterCompleted;
    public string nextScene;
    public string nextGate;

    private void Start()
    {
        var t = GameObject.Find("left1").GetComponent<TransitionPoint>();
        t.targetScene = nextScene;
        t.entryPoint = nextGate;
        t.OnBeforeTransition += () => { OnEncounterCompleted?.Invoke(); };
    }
}
