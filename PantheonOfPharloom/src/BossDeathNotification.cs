/*
 * Hooks OnDeath on every boss HealthManager resolved from bossPaths and counts the deaths down to
 * the final one.
 */
using System.Linq;
using UnityEngine;

namespace PantheonOfPharloom;

public class BossDeathNotification : BossEncounterCompleteNotification
{
    private int _bossesLeft;

    private void Start()
    {
        var healthManagers = GetHealthManagers(bossPaths).ToArray();
        _bossesLeft = healthManagers.Length;
        foreach (var hm in healthManagers)
        {
            hm.OnDeath += () =>
            {
                _bossesLeft--;
                PopLogger.Log("Boss death event received....");
                // The check is for exactly zero, so BossDead fires on the last death; with two
                // bosses it fires on the second.
                if (_bossesLeft == 0)
                {
                    BossDead();
                }
            };
            PopLogger.Log($"Added received death hook for {hm}");
        }
    }
}
