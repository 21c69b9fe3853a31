// Stand-in for the game's health of enemies and bosses: hits take hp, and at zero the enemy dies.
using System;
using System.Runtime.CompilerServices;
using GlobalEnums;
using UnityEngine;

public struct HitInstance
{
    public GameObject Source;
    public bool IsHeroDamage;
    public AttackTypes AttackType;
    public int DamageDealt;
}

public class HealthManager : MonoBehaviour
{
    public int hp;
    public int initHp;
    public bool isDead;

    public event Action OnDeath;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Hit(HitInstance hitInstance)
    {
        if (isDead) return;
        hp -= hitInstance.DamageDealt;
        if (hp > 0) return;
        isDead = true;
        OnDeath?.Invoke();
    }
}
