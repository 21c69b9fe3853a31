/*
 * Holds two Harmony prefixes that turn Needolin use into silk gain. The first rewrites the Amount
 * of a TakeSilkV2 action in the Needolin FSM before it runs, so that "taking" a negative amount
 * gives silk. The second adds extra silk directly when an enemy sing plays for an owner on layer
 * 11. Both cap gains at the smaller of SilkRegenLimit (when it is nonzero) and CurrentSilkMax,
 * unless IgnoreRegenMax is set. LastTakeSilkV2 keeps the action's original Amount so it can be put
 * back.
 */
using HarmonyLib;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using System;
using System.Linq;
using UnityEngine;

namespace NeedolinSilkRegen
{
    internal static class Patches
    {
        /// <summary>
        /// Remembers the last action instance seen and the Amount it had when first seen.
        /// </summary>
        private static (object? Action, int Amount) LastTakeSilkV2 = (null, 0);

        internal static void Patch_TakeSilkV2_OnEnter_Prefix(TakeSilkV2 __instance)
        {
            // Only acts on FSMs that contain a "Play Needolin" state.
            if (!__instance.Fsm.States.Any(x => x.Name == "Play Needolin"))
                return; // This is a different Fsm

            var hero = HeroController.instance;
            // Check if it's Needolin usage in OnEnter
            if (hero == null || !(__instance.State.Name == "Next Chunk?" || __instance.State.Name == "Next Chunk? 2") || (SilkSpool.SilkTakeSource)__instance.TakeSource.Value != SilkSpool.SilkTakeSource.NEEDOLIN)
                return;

            // Records the Amount only for a new instance. Amount is overwritten further down, so
            // reading it again on a later entry would capture the rewritten value.
            if (LastTakeSilkV2.Action != __instance)
            {
                LastTakeSilkV2.Action = __instance;
                LastTakeSilkV2.Amount = __instance.Amount.Value;
            }

            if (NeedolinSilkRegenPlugin.RequireSpiderStrings.Value && !GlobalSettings.Gameplay.MusicianCharmTool.IsEquipped)
            {
                // When the required tool is not equipped, the original Amount is put back so the
                // action behaves normally.
                __instance.Amount.Value = LastTakeSilkV2.Amount;
                return;
            }

            var playerData = hero.playerData;
            int realRegenAmount = NeedolinSilkRegenPlugin.SilkRegen.Value;
            if (realRegenAmount > 0)
            {
                if (!NeedolinSilkRegenPlugin.IgnoreRegenMax.Value)
                {
                    // For example, with a limit of 5 and a max of 9, maxSilk is 5; with 3 silk and
                    // SilkRegen 4, the gain is min(4, 5 − 3) = 2.
                    int maxSilk = NeedolinSilkRegenPlugin.SilkRegenLimit.Value > 0
                        ? Math.Min(NeedolinSilkRegenPlugin.SilkRegenLimit.Value, playerData.CurrentSilkMax)
                        : playerData.CurrentSilkMax;
                    realRegenAmount = Math.Max(0, Math.Min(realRegenAmount, maxSilk - playerData.silk));
                }
            }
            else
            {
                // A negative setting drains silk but never more than the player has; with 3 silk
                // and SilkRegen −5, the result is max(−5, −3) = −3.
                realRegenAmount = Math.Min(0, Math.Max(realRegenAmount, -playerData.silk));
            }

            // The action takes Amount, so a gain of 2 is written as −2.
            __instance.Amount.Value = -realRegenAmount;
            NeedolinSilkRegenPlugin.Instance!.PlaySound(realRegenAmount);
        }

        internal static void Patch_EnemySingControl_PlaySing_Prefix(EnemySingControl __instance)
        {
            // Runs only when the tool requirement is met, the extra amount is nonzero, and the
            // owner is on layer 11.
            if ((!NeedolinSilkRegenPlugin.RequireSpiderStrings.Value || GlobalSettings.Gameplay.MusicianCharmTool.IsEquipped) && NeedolinSilkRegenPlugin.SilkRegenExtra.Value != 0 && __instance.Owner.gameObject.layer == 11)
            {
                var hero = HeroController.instance;
                if (hero == null) return;

                // Uses the raw setting, so the sound plays for any positive value even when the
                // cap below leaves no gain.
                NeedolinSilkRegenPlugin.Instance!.PlaySound(NeedolinSilkRegenPlugin.SilkRegenExtra.Value);
                if (NeedolinSilkRegenPlugin.IgnoreRegenMax.Value || NeedolinSilkRegenPlugin.SilkRegenExtra.Value < 0)
                {
                    // Here the value goes through TakeSilk negated: an extra of −2 calls
                    // TakeSilk(2), and an extra of 3 with the max ignored calls TakeSilk(−3).
                    hero.TakeSilk(-NeedolinSilkRegenPlugin.SilkRegenExtra.Value);
                }
                else
                {
                    var playerData = hero.playerData;
                    int maxSilk = NeedolinSilkRegenPlugin.SilkRegenLimit.Value > 0
                        ? Math.Min(NeedolinSilkRegenPlugin.SilkRegenLimit.Value, playerData.CurrentSilkMax)
                        : playerData.CurrentSilkMax;
                    // For example, with maxSilk 9, 8 silk and an extra of 3, the gain is min(3, 1)
                    // = 1; when silk is already at the cap, the gain is 0 and AddSilk is skipped.
                    int realRegenAmount = Math.Max(0, Math.Min(NeedolinSilkRegenPlugin.SilkRegenExtra.Value, maxSilk - playerData.silk));
                    if (realRegenAmount > 0)
                    {
                        hero.AddSilk(realRegenAmount, false);
                    }
                }
            }
        }
    }
}
