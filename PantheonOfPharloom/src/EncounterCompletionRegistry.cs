/*
 * Attaches the component that tells the rush an encounter is complete. An encounter whose name is
 * in the table gets its own notification type. Otherwise SpecialDeath picks a zero-HP watcher, and
 * every other encounter gets a death watcher. Both generic watchers are given the encounter's boss
 * paths.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PantheonOfPharloom;

public static class EncounterCompletionRegistry
{
    /// <summary>
    /// Keys are matched exactly against Encounter.Name, and both Conchfly variants share one type.
    /// </summary>
    private static readonly Dictionary<string, Type> _customNotifications = new Dictionary<string, Type>
    {
        { "Widow", typeof(WidowDeadNotification) },
        { "Phantom", typeof(PhantomDeadNotification) },
        { "Last Judge", typeof(LastJudgeDeadNotification) },
        { "Cogwork Dancers", typeof(CogworkDancersDeadNotification) },
        { "Single Conchfly", typeof(ConchflyDeadNotification) },
        { "Double Conchfly", typeof(ConchflyDeadNotification) },
        { "Unravelled", typeof(UnravelledDeadNotification) },
        { "First Sinner", typeof(FirstSinnerDeadNotification) },
        { "Grandmother", typeof(GrandmotherDeadNotification) },
        { "Father of Flame", typeof(FatherDeadNotification) },
        { "Bell Eater", typeof(BelleaterDeadNotification) },
        { "Clover Dancer", typeof(CloverDancersDeadNotification) },
        { "Lost Lace", typeof(LostLaceDeadNotification) },
        { "Bench", typeof(BenchTransitionNotification)},
        { "Shakra", typeof(ShakraDeadNotification) }
    };
    public static IEncounterCompletedNotification AddEncounterCompletion(GameObject root, Encounter encounter)
    {
        // A name match wins even when SpecialDeath is set. The as-cast yields null if the mapped
        // type does not implement the interface.
        if (_customNotifications.TryGetValue(encounter.Name, out var t))
        {
            return root.AddComponent(t) as IEncounterCompletedNotification;
        }
        else if (encounter.SpecialDeath)
        {
            // SpecialDeath encounters are treated as done when the listed bosses reach zero HP,
            // not when they die.
            var zeroHpNotification = root.AddComponent<BossZeroHPNotification>();
            zeroHpNotification.bossPaths = encounter.BossPathFromRoot;
            return zeroHpNotification;
        }
        var deathNotification = root.AddComponent<BossDeathNotification>();
        deathNotification.bossPaths = encounter.BossPathFromRoot;
        return deathNotification;
    }
}
