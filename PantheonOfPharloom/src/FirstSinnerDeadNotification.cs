/*
 * Replaces the NPC inspection FSM's "To First Sinner Memory" state so that it only reports the
 * boss as dead.
 */
namespace PantheonOfPharloom;

class FirstSinnerDeadNotification : BossEncounterCompleteNotification
{
    void Start()
    {
        var obj = GameObjectUtil.FindGameObjectFromScene("Boss Scene/Shrine First Weaver NPC");
        var fsm = obj != null ? FSMUtility.LocateMyFSM(obj, "Inspection") : null;
        if (fsm == null)
        {
            PopLogger.LogError("could not finnd first sinner npc");
            return;
        }

        var memoryChoice = FsmUtil.GetState(fsm, "To First Sinner Memory");
        // Clearing the state's actions removes its original behaviour, so BossDead becomes its
        // only action.
        memoryChoice.Actions = [];
        
        FsmUtil.InsertMethod(memoryChoice, 0, BossDead);
        PopLogger.Log("patched weaver fsm");
    }
}
