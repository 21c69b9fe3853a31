/*
 * On start, finds the Conductor Boss's Control FSM and inserts BossDead just before the final
 * action of its Death Blow state, logging an error if missing.
 */
using UnityEngine;

namespace PantheonOfPharloom;

internal class UnravelledDeadNotification : BossEncounterCompleteNotification
{
    private void Start()
    {
        var bossControl = GameObject.Find("Boss Scene/Conductor Boss")?.LocateMyFSM("Control");

        if (bossControl == null)
        {
            PopLogger.LogError("Could not find control for Unravelled");
            return;
        }

        var deathBlow = bossControl.GetState("Death Blow");
        deathBlow.InsertMethod(deathBlow.Actions.Length - 1, BossDead);
        PopLogger.Log("Patched Unravelled");
    }
}
