/*
 * Reports the end of the Clover Dancers fight by patching the return step of dancer A's corpse
 * death FSM, so that step reports completion and no longer starts a scene transition.
 */
using HutongGames.PlayMaker.Actions;

namespace PantheonOfPharloom;

internal class CloverDancersDeadNotification : BossEncounterCompleteNotification
{

    private void Start()
    {
        
        var corpse = GameObjectUtil.FindGameObjectFromScene("Boss Scene/Dancer Control/Dancer A/Corpse Green Prince(Clone)");
        var corpseControl = corpse != null ? FSMUtility.LocateMyFSM(corpse, "Death") : null;

        if (corpseControl == null)
        {
            PopLogger.Log("could not find corpse control for clover dancers");
            return;
        }

        // The return state lives in the sub-FSM that the "Heart Death" state's RunFSM action runs,
        // not in the corpse FSM itself.
        var scene = FsmUtil.GetAction<RunFSM>(FsmUtil.GetState(corpseControl, "Heart Death")).runFsm.GetState("Return");
        FsmUtil.RemoveAction<BeginSceneTransition>(scene);
        FsmUtil.AddMethod(scene, BossDead);
    }
}
