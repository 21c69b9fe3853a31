/*
 * Harmony postfix on the hero controller's Start that adds the afterimage controller, skipping it
 * if the hero already has one.
 */
using HarmonyLib;
using UnityEngine;

namespace AfterimageMod;

internal class Patch
{
    [HarmonyPostfix]
    [HarmonyPatch(typeof(HeroController), "Start")]
    private static void StartPostfix(HeroController __instance)
    {
        if (__instance.gameObject.GetComponent<AfterimageController>() == null)
            __instance.gameObject.AddComponent<AfterimageController>();
    }
}
