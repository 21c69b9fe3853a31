using BepInEx;
using HarmonyLib;
using HutongGames.PlayMaker.Actions;
using System;
using UnityEngine;

namespace NeedolinCustomSong;

public partial class NeedolinCustomSongPlugin : BaseUnityPlugin
{
    // File name prefixes of the custom clips
    internal static class ClipPaths
    {
        public const string BG_LOOP_PREFIX = "needolin_background";
        public const string UP_SOUND_PREFIX = "needolin_up";
        public const string DOWN_SOUND_PREFIX = "needolin_down";
        public const string MAIN_PREFIX = "needolin_main";
    }

}


internal static class Patches
{
    // --- Patch Implementation ---

    // Prefix method for OverrideNeedolinLoop.StartSyncedAudio
    [HarmonyPatch(typeof(OverrideNeedolinLoop), "StartSyncedAudio")]
    internal static void Patch_StartSyncedAudio_Prefix(AudioSource targetSource, ref AudioClip defaultClip)
    {
        // With nothing loaded the prefix does nothing, leaving the game's own behaviour unchanged.
        if (NeedolinCustomSongPlugin.CustomClips.Count == 0) return;

        // Only this one game clip is swapped; every other synced audio keeps its original clip.
        if (defaultClip != null && defaultClip.name == "hornet_needolin_general_02")
        {
            // Get the next clip, advancing the index only if the player is not currently playing music.
            // If playing, get the clip for the current index.
            var nextClip = NeedolinCustomSongPlugin.StaticGetNextClip(!targetSource.isPlaying);

            if (nextClip != null)
            {
                // Assigning the ref parameter replaces the clip the original method receives.
                defaultClip = nextClip;
            }
        }
    }


    // Prefix method for SetAudioClip.OnEnter (For "Needolin Mem In" and "Up/Down" SFX)
    [HarmonyPatch(typeof(SetAudioClip), "OnEnter")]
    internal static void Patch_SetAudioClip_OnEnter_Prefix(SetAudioClip __instance)
    {
        if (NeedolinCustomSongPlugin.CustomClips.Count == 0) return;

        try
        {
            // The cast yields null for a missing or non-clip value, which returns early below.
            var newClip = __instance.audioClip.Value as AudioClip;

            if (newClip == null) return;

            // An AudioClip might be visible in two separate configurations: "Needolin FT In" and "Needolin Mem In".
            // "needolin_bell_beast_v2" -> replaced by the custom "up" clip
            // "needolin_alt_melodies_deep" -> replaced by the custom "down" clip
            var currentName = __instance.State.Name;  // "Needolin Mem In" or "Needolin FT In" in defaults (so harmfree)

            var patchedClip = NeedolinCustomSongPlugin.CustomClipUpPath;
            var bellBeast = "needolin_bell_beast_v2";
            // Both the state name and the clip name must match, so the same clip used in other
            // states is left alone.
            if (currentName == "Needolin FT In" && newClip.name == bellBeast && !string.IsNullOrEmpty(patchedClip))
            {
                var customClip = NeedolinCustomSongPlugin.TryGetAudioClip(patchedClip);
                // If the custom clip failed to load, the original value is written back unchanged.
                __instance.audioClip.Value = customClip ?? newClip;
            }

            // Checked against the original clip name, so the down swap is unaffected by the up
            // swap above.
            patchedClip = NeedolinCustomSongPlugin.CustomClipDownPath;
            var memOrnamental = "needolin_alt_melodies_deep";
            if (currentName == "Needolin Mem In" && newClip.name == memOrnamental && !string.IsNullOrEmpty(patchedClip))
            {
                var customClip = NeedolinCustomSongPlugin.TryGetAudioClip(patchedClip);
                __instance.audioClip.Value = customClip ?? newClip;
            }
        }
        catch (Exception ex)
        {
            NeedolinCustomSongPlugin.Log.LogError($"Error in Patch_SetAudioClip_OnEnter_Prefix: {ex.Message}");
        }
    }

    [HarmonyPatch(typeof(HeroPerformanceRegion), "SetIsPerforming")]
    internal static class SetIsPerformingPatch
    {
        internal static void Prefix(HeroPerformanceRegion __instance, bool __0)
        {
            var patchedClip = NeedolinCustomSongPlugin.CustomBackgroundClipPath; // needolin_background

            // Missing config or clips return before any reflection, so the game's layer plays as
            // normal.
            if (NeedolinCustomSongPlugin.CustomClips.Count == 0 || string.IsNullOrEmpty(patchedClip)) return;

            var customClip = NeedolinCustomSongPlugin.TryGetAudioClip(patchedClip);

            if (customClip == null) return;

            try
            {
                // Use reflection for private access to 'amplifyAudioSource'
                if (NeedolinCustomSongPlugin.AmplifyAudioSourceFieldInfo == null)
                {
                    NeedolinCustomSongPlugin.Log.LogError($"Error: Failed reflection when getting 'amplifyAudioSource'.");
                    return;
                }

                var amplifyAudioSource =
                    NeedolinCustomSongPlugin.AmplifyAudioSourceFieldInfo.GetValue(__instance) as AudioSource;

                // Only the charm music layer is replaced; other clips on this source are kept.
                if (amplifyAudioSource != null && amplifyAudioSource.clip != null && amplifyAudioSource.clip.name == "hornet_needolin_musicians_charm_layer")
                {
                    // Override the character charm music clip with the custom background loop
                    amplifyAudioSource.clip = customClip;
                }
            }
            catch (Exception ex)
            {
                NeedolinCustomSongPlugin.Log.LogError($"Error in SetIsPerformingPrefix: {ex.Message}");
            }
        }
    }
}
