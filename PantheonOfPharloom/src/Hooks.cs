using System.Reflection;
using GlobalEnums;
using UnityEngine;

namespace PantheonOfPharloom;

/// <summary>
/// The switchable game patches behind the bindings and challenge modes. Initialize builds them
/// all switched off.
/// </summary>
public static class Hooks
{
    private static ToggleableHook _boundNail;
    private static ToggleableHook _doubleDamage;
    private static ToggleableHook _infiniteDamage;
    private static ToggleableHook _preventToolUse;

    public static void Initialize()
    {
        _boundNail = new ToggleableHook(typeof(HealthManager).GetMethod(nameof(HealthManager.Hit)), Method(nameof(BoundNailPrefix)));
        var takeDamage = typeof(HeroController).GetMethod(nameof(HeroController.TakeDamage));
        _doubleDamage = new ToggleableHook(takeDamage, Method(nameof(DoubleDamagePrefix)));
        _infiniteDamage = new ToggleableHook(takeDamage, Method(nameof(InfiniteDamagePrefix)));
        _preventToolUse = new ToggleableHook(typeof(HeroController).GetMethod(nameof(HeroController.ThrowTool)), Method(nameof(PreventToolUsePrefix)));
    }

    private static MethodInfo Method(string name) => typeof(Hooks).GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic);

    public static void EnableBoundNail() => _boundNail.Enable();
    public static void DisableBoundNail() => _boundNail.Disable();
    public static void EnableDoubleDamage() => _doubleDamage.Enable();
    public static void DisableDoubleDamage() => _doubleDamage.Disable();
    public static void EnableInfiniteDamage() => _infiniteDamage.Enable();
    public static void DisableInfiniteDamage() => _infiniteDamage.Disable();
    public static void EnablePreventToolUse() => _preventToolUse.Enable();
    public static void DisablePreventToolUse() => _preventToolUse.Disable();

    // the hero's nail hits deal only a part of their damage
    private static void BoundNailPrefix(ref HitInstance hitInstance)
    {
        if (hitInstance.IsHeroDamage && hitInstance.AttackType == AttackTypes.Nail)
            hitInstance.DamageDealt = Mathf.CeilToInt(hitInstance.DamageDealt * Bindings.NailBindings.Multiplier);
    }

    private static void DoubleDamagePrefix(ref int damageAmount)
    {
        damageAmount *= 2;
    }

    // any hit takes all the health there is, blue health included
    private static void InfiniteDamagePrefix(ref int damageAmount, HeroController __instance)
    {
        if (damageAmount > 0)
            damageAmount = __instance.playerData.health + __instance.playerData.healthBlue;
    }

    // skills stay usable, as the tool binding leaves them equipped
    private static bool PreventToolUsePrefix(ToolItem tool)
    {
        return tool.type == ToolItemType.Skill;
    }
}
