/*
 * Reports the end of the Cogwork Dancers fight by hooking the "End" state of the dancer
 * controller's "Control" FSM. If the controller is missing, it logs and leaves the scene
 * unpatched.
 */
namespace PantheonOfPharloom;

internal class CogworkDancersDeadNotification : BossEncounterCompleteNotification
{

    private void Start()
    {
        
        var danceControl = GameObjectUtil.FindGameObjectFromScene("Dancer Control");
        var danceControlFSM = danceControl != null ? FSMUtility.LocateMyFSM(danceControl, "Control") : null;

        if (danceControlFSM == null)
        {
            PopLogger.LogError("Could not find last judge corpse fsm");
            return;
        }

        // Inserting at index 0 makes BossDead run before the state's existing actions.
        FsmUtil.InsertMethod(FsmUtil.GetState(danceControlFSM, "End"), 0, BossDead);

        PopLogger.Log("patched cogwork dancers");
    }
}
