/*
 * Ends the encounter when the Control FSM on Centipede Control enters "Bell Best Appear", by
 * inserting BossDead as that state's first action; if the FSM is missing, nothing is patched.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace PantheonOfPharloom;

internal class BelleaterDeadNotification: BossEncounterCompleteNotification
{
    
    private void Start()
    {
        var go = GameObjectUtil.FindGameObjectFromScene("Boss Scene/Centipede Control");
        var fsm = go != null ? go.LocateMyFSM("Control") : null;

        if (fsm == null)
        {
            PopLogger.LogError("Could not find cetipede control");
            return;
        }

        var state = fsm.GetState("Bell Best Appear");
        state.InsertMethod(0, BossDead);
        PopLogger.Log("Patched bellwater");

    }
}
