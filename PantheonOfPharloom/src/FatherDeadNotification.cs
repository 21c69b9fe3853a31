/*
 * Finds the effigy's "Summon Control" FSM and puts BossDead first in its "End" state, so the
 * encounter counts as complete as soon as that state is entered.
 */
using UnityEngine;

namespace PantheonOfPharloom;

class FatherDeadNotification : BossEncounterCompleteNotification
{
    void Start()
    {
        var obj = GameObject.Find("Boss Scene/Wisp Pyre Effigy");
        var fsm = obj != null ? FSMUtility.LocateMyFSM(obj, "Summon Control") : null;
        if (fsm == null)
        {
            PopLogger.Log("could not find father");
            return;
        }
        FsmUtil.InsertMethod(FsmUtil.GetState(fsm, "End"), 0, BossDead);
        PopLogger.Log("patched father");
    }
}
