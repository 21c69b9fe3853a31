/*
 * Harmony prefixes that read the shared mode entry on each call and decide whether the hero's
 * damage and health methods run; returning false skips the original method. The TakeDamage prefix
 * also records whether the hazard type is one of ten listed types. Health loss is handled in
 * PlayerData.TakeHealth: Invincible and Untouchable refill health and block the loss, while
 * NeverBelowOne stops a hit from dropping the total below one.
 */
using HarmonyLib;
using UnityEngine;

namespace WelriNia
{
    internal static class UntouchablePatches
    {
        internal static bool TakeDamagePrefix(
            HeroController __instance, 
            GameObject go, 
            GlobalEnums.CollisionSide damageSide, 
            int damageAmount, 
            GlobalEnums.HazardType hazardType, 
            GlobalEnums.DamagePropertyFlags damagePropertyFlags)
        {
            // Any hazard type not in this list of ten leaves the flag false.
            bool isActualHazard = 
                hazardType == GlobalEnums.HazardType.PIT || 
                hazardType == GlobalEnums.HazardType.STEAM || 
                hazardType == GlobalEnums.HazardType.SPIKES || 
                hazardType == GlobalEnums.HazardType.ACID || 
                hazardType == GlobalEnums.HazardType.LAVA || 
                hazardType == GlobalEnums.HazardType.HAZARD_PAIN || 
                hazardType == GlobalEnums.HazardType.ENEMY || 
                hazardType == GlobalEnums.HazardType.GHOST_HAZARD || 
                hazardType == GlobalEnums.HazardType.HIT_INSTANCE || 
                hazardType == GlobalEnums.HazardType.INSTANT_DEATH;

            // The flag is written before the mode check, so it updates even on calls that end up
            // blocked.
            UntouchablePlugin.isHazardous = isActualHazard; 

            if (UntouchablePlugin.mode.Value == UntouchablePlugin.DamageMode.Untouchable)
            {
                // In Untouchable, TakeDamage is skipped completely, so none of its effects happen.
                return false; 
            }
            return true;
        }

        internal static bool TakeHealthPrefix(PlayerData __instance, int amount, bool hasBlueHealth, bool allowFracturedMaskBreak)
        {
            UntouchablePlugin.DamageMode currentMode = UntouchablePlugin.mode.Value;
            
            if (currentMode == UntouchablePlugin.DamageMode.Off)
            {
                return true;
            }
            
            // Only positive amounts are blocked; zero or negative amounts fall through and run the
            // original. For example, with health 3, max 5 and amount 1, health becomes 5 and the
            // original is skipped.
            if ((currentMode == UntouchablePlugin.DamageMode.Invincible || currentMode == UntouchablePlugin.DamageMode.Untouchable) && amount > 0)
            {
                // 回满血并拦截这次伤害
                if (__instance.health < __instance.maxHealth)
                {
                    __instance.health = __instance.maxHealth;
                }
                return false; 
            }

            if (currentMode == UntouchablePlugin.DamageMode.NeverBelowOne && amount > 0)
            {
                // Blue health counts toward the total; with health 2, blue 1 and amount 3, the
                // total is 3, so health becomes 1, blue becomes 0 and the original is skipped. An
                // amount of 2 lets the original run.
                int currentTotal = __instance.health + __instance.healthBlue;
                if (amount >= currentTotal)
                {
                    __instance.health = 1; 
                    __instance.healthBlue = 0; 
                    return false; 
                }
            }

            return true;
        }

        internal static bool SetDamageModeIntPrefix(HeroController __instance, int invincibilityType)
        {
            // Any request for a type other than 2 is replaced by SetDamageMode(2). That call comes
            // back through this prefix with 2 and passes, so it does not loop. When this prefix
            // patches SetDamageModeFSM, the redirect still calls SetDamageMode.
            if (UntouchablePlugin.mode.Value == UntouchablePlugin.DamageMode.Untouchable && invincibilityType != 2)
            {
                __instance.SetDamageMode(2); 
                return false; 
            }
            return true; 
        }

        internal static bool CanTakeDamagePrefix(HeroController __instance)
        {
            // In Untouchable the original check never runs; in every other mode it runs unchanged.
            if (UntouchablePlugin.mode.Value == UntouchablePlugin.DamageMode.Untouchable)
            {
                return false;
            }
            return true; 
        }
    }
}
