/*
 * Reports the end of a Conchfly fight, used for both the single and double versions, by hooking
 * the boss scene's "Control" FSM.
 */
using UnityEngine;

namespace PantheonOfPharloom;

internal class ConchflyDeadNotification : BossEncounterCompleteNotification
{

    private void Start()
    {
        // GameObject.Find returns only active objects, so "Boss Scene" must be active when Start
        // runs.
        var conchBossScene = GameObject.Find("Boss Scene");
        var conchControl = conchBossScene != null ? FSMUtility.LocateMyFSM(conchBossScene, "Control") : null;

        if (conchControl == null)
        {
            PopLogger.Log("Could not find control for conchfly boss scene");
            return;
        }

        // Both end states are patched, and whichever one the fight reaches runs BossDead first.
        FsmUtil.InsertMethod(FsmUtil.GetState(conchControl, "Battle End S"), 0, BossDead);
        FsmUtil.InsertMethod(FsmUtil.GetState(conchControl, "Battle End"), 0, BossDead);

        PopLogger.Log("Patch conchflies");
    }
}
