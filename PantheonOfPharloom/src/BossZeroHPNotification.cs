/*
 * Watches the encounter's boss HealthManagers every frame and calls BossDead once, on the first
 * frame in which every one of them has hp at or below zero.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PantheonOfPharloom;

public class BossZeroHPNotification: BossEncounterCompleteNotification{
    private HealthManager[] _bosses;
    private bool _triggered = false;

    private void Start(){
        //by the time this function is called bosspath should have already been set
        _bosses = GetHealthManagers(bossPaths).ToArray();
    }

    private void Update(){
        if(_triggered){
            return;
        }

        // If no bosses were found, allZero stays true and BossDead fires on the first Update.
        bool allZero = true;

        foreach(HealthManager boss in _bosses){
            if (boss.hp > 0)
            {
                allZero = false;
                break;
            }
        }

        if (allZero)
        {
            _triggered = true;
            PopLogger.Log("Bosses reached zero hp....");
            BossDead();
        }
    }
}
