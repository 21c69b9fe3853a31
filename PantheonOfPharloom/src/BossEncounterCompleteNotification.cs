/*
 * Base for components that raise OnEncounterCompleted when a boss fight is won: subclasses call
 * BossDead to raise it, and GetHealthManagers resolves the bosses from bossPaths.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PantheonOfPharloom;

public class BossEncounterCompleteNotification : MonoBehaviour, IEncounterCompletedNotification
{
    public event Action OnEncounterCompleted;
    public string[] bossPaths;

    private static IEnumerable<HealthManager> FindBossesAutomatic()
    {
        // The automatic search returns every HealthManager that shares the highest hp, so with hp
        // values 500, 500 and 40, both 500s are returned.
        var group = FindObjectsByType<HealthManager>(FindObjectsSortMode.None)
            .OrderByDescending(x => x.hp).GroupBy(x => x.hp).FirstOrDefault();
        if (group == null)
        {
            PopLogger.LogError("Could not automatically find boss, set the boss path.");
            return [];
        }

        PopLogger.Log("Found boss automatically: " + string.Join(",", group.Select(x => x.name)));

        return group;
    }

    public static IEnumerable<HealthManager> GetHealthManagers(string[] bossPaths)
    {
        // bossPaths must not be null, and an empty array switches to the automatic search.
        if(bossPaths.Length == 0) {
            PopLogger.Log("Boss paths were empty, trying to find automatically...");
            return FindBossesAutomatic();
        }

        return StringUtils.GetComponentFromPaths<HealthManager>(bossPaths);
    }

    protected void BossDead()
    {
        PopLogger.Log("called BossDead()");
        OnEncounterCompleted?.Invoke();
    }
}
