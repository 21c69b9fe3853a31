/*
 * On Start, inserts BossDead as the first action of the Break 4 state in the Last Judge corpse's
 * Control FSM; a missing corpse or FSM only logs an error.
 */
using HutongGames.PlayMaker;

namespace PantheonOfPharloom;

internal class LastJudgeDeadNotification : BossEncounterCompleteNotification
{
    void Start()
    {
        var corpse = GameObjectUtil.FindGameObjectFromScene("Boss Scene/Last Judge/Corpse Last Judge(Clone)");
        var fsm = corpse != null ? FSMUtility.LocateMyFSM(corpse, "Control") : null;
        if (fsm == null)
        {
            PopLogger.LogError("Could not find last judge corpse fsm");
            return;
        }

        FsmUtil.InsertMethod(FsmUtil.GetState(fsm, "Break 4"), 0, BossDead);
        PopLogger.Log("patched last judge");
    }
}
