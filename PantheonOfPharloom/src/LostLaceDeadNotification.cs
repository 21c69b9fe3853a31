/*
 * On Start, reroutes the Lost Lace superjump Control FSM so its Crash state finishes into a new
 * state that runs BossDead first; a missing object or FSM only logs an error.
 */
using System;
using HutongGames.PlayMaker;
using UnityEngine;

namespace PantheonOfPharloom;

internal class LostLaceDeadNotification : BossEncounterCompleteNotification
{
    private void Start()
    {
        var o = GameObject.Find("Boss Control/Superjump Sequence");
        PlayMakerFSM fsm = o != null ? FSMUtility.LocateMyFSM(o, "Control") : null;
        if (fsm == null)
        {
            PopLogger.LogError("could not find lost lace superjump control");
            return;
        }

        FsmUtil.InsertMethod(FsmUtil.CreateState(fsm, "Custom Boss Dead"), 0, BossDead);
        FsmState state = FsmUtil.GetState(fsm, "Crash");
        // Dropping Crash's original exits leaves FINISHED into the new state as its only way out.
        state.Transitions = Array.Empty<FsmTransition>();
        FsmUtil.AddTransition(state, "FINISHED", "Custom Boss Dead");
        PopLogger.Log("patched lost lace");
    }
}
