/*
 * On start, patches the Spinner Boss Control FSM: zeroes two waits, adds a Custom Boss Dead state
 * calling BossDead, and routes Fade To Black's finish there.
 */
using HutongGames.PlayMaker.Actions;
using UnityEngine;

namespace PantheonOfPharloom;

internal class WidowDeadNotification : BossEncounterCompleteNotification
{
    private void Start()
    {
        var boss       = GameObject.Find("Boss Scene/Spinner Boss");
        var controller = boss != null ? boss.LocateMyFSM("Control") : null;
        if (controller == null)
        {
            PopLogger.LogError("could not finnd window");
            return;
        }

        var fade = controller.GetState("Fade To Black");
        fade.GetAction<Wait>(6).time = 0;
        controller.GetState("Fade")
            .GetAction<Wait>()
            .time = 0;
        var deadState = controller.CreateState("Custom Boss Dead");
        deadState.InsertMethod(0, BossDead);
        // Clearing existing transitions makes FINISHED lead only to the custom state.
        fade.Transitions = [];
        fade.AddTransition("FINISHED", "Custom Boss Dead");
        PopLogger.Log("patched fssm");
    }
}
