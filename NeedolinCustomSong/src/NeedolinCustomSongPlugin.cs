/*
 * Starts the plugin on Awake: ensures the audio folder exists, looks up the game's
 * amplifyAudioSource field by reflection, then scans the folder and loads clips. Main clips are
 * found by prefix and ordered by the number after it, while the up, down and background clips are
 * each the first match of a fixed prefix over mp3, wav and ogg. Each distinct file is loaded by
 * its own coroutine through UnityWebRequest, and only when the last callback runs are the three
 * Harmony prefixes installed. Afterwards the prefixes read clips back through the path getters,
 * TryGetAudioClip and the rotating GetNextClip.
 */
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;
using HutongGames.PlayMaker.Actions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;

namespace NeedolinCustomSong;

[BepInPlugin(PLUGIN_GUID, PLUGIN_NAME, PLUGIN_VERSION)]
public partial class NeedolinCustomSongPlugin : BaseUnityPlugin
{
    public string? AudioDir
    {
        get
        {
            return _AudioDir;
        }
    }

    private void Awake()
    {
        Instance = this;
        Log = Logger;
        Log.LogInfo($"Plugin {PLUGIN_NAME} version {PLUGIN_VERSION} is starting up!");
        // The folder must exist before ScanCustomClips, whose Directory.GetFiles would otherwise
        // throw, and that exception would only be logged.
        if (!Directory.Exists(AudioDir))
        {
            Directory.CreateDirectory(AudioDir!);
        }

         // --- Reflection Setup (Needed for SetIsPerformingPatch) ---
        AmplifyAudioSourceFieldInfo = typeof(HeroPerformanceRegion).GetField(
            "amplifyAudioSource",
            BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public
        );

        // A null result is only logged here; loading and patching still go ahead, and the
        // background prefix checks the field again and skips its work.
        if (AmplifyAudioSourceFieldInfo == null)
        {
            Log.LogError("CRITICAL ERROR: Failed reflection when getting 'amplifyAudioSource'. Mod will not function correctly.");
        }

        LoadClips();
    }

    /// <summary>
    /// Tries extensions in SupportedExtensions order, so if both needolin_up.mp3 and
    /// needolin_up.wav exist the mp3 wins. Returns the bare file name, which is also the key
    /// LoadClips stores the clip under.
    /// </summary>
    private string? FindFixedClipPath(string prefix)
    {
        foreach (var ext in SupportedExtensions)
        {
            string fileName = prefix + ext;
            string fullPath = Path.Combine(AudioDir!, fileName);
            if (File.Exists(fullPath))
            {
                return fileName; // Return relative path
            }
        }
        Log.LogWarning($"Fixed clip '{prefix}' not found with any supported extension.");

        return null;
    }


    /// <summary>
    /// Keeps files whose names start with the main prefix (case-insensitive) and have a supported
    /// extension, then sorts them by the integer between the prefix and the first dot. For example,
    /// needolin_main2.wav sorts before needolin_main10.mp3, and needolin_main_a.ogg, whose number
    /// does not parse, counts as 0. OrderBy is stable, so ties keep GetFiles order.
    /// </summary>
    private void ScanCustomClips()
    {
        // Clearing first means a failed scan leaves an empty list rather than entries from an
        // earlier scan.
        CustomClipPathList.Clear();
        try
        {
            // Scan for files matching the main prefix AND supported extensions
            CustomClipPathList = Directory.GetFiles(AudioDir!)
                .Select(Path.GetFileName)
                .Where(fileName => fileName.StartsWith(ClipPaths.MAIN_PREFIX, StringComparison.OrdinalIgnoreCase) &&
                                   SupportedExtensions.Contains(Path.GetExtension(fileName).ToLowerInvariant()))
                .ToList()
                // Sorting logic uses the file name itself (s), which now includes the number before the extension
                .OrderBy(s =>
                {
                    var numberPart = s.Substring(ClipPaths.MAIN_PREFIX.Length).Split('.').First();
                    return int.TryParse(numberPart, out var n) ? n : 0;
                })
                .ToList();

            if (CustomClipPathList.Count == 0)
            {
                Log.LogWarning($"No main clips found with prefix '{ClipPaths.MAIN_PREFIX}'.");
            }
        }
        catch (Exception ex)
        {
            Log.LogError($"Error scanning clips in {AudioDir}: {ex.Message}");
        }
    }

    private void LoadClips()
    {
        ScanCustomClips();

        FoundUpSoundPath = FindFixedClipPath(ClipPaths.UP_SOUND_PREFIX);
        FoundDownSoundPath = FindFixedClipPath(ClipPaths.DOWN_SOUND_PREFIX);
        FoundBgLoopPath = FindFixedClipPath(ClipPaths.BG_LOOP_PREFIX);

        // Rotation restarts at index 0, but the first request that advances moves it before
        // reading. With three main clips, the first song played is index 1.
        currentIndex = 0; // reset index

        // Combine paths of all clips to load (main, up, down, background)
        var clipsToLoadPaths = new List<string?>();
        if (FoundUpSoundPath != null) clipsToLoadPaths.Add(FoundUpSoundPath);
        if (FoundDownSoundPath != null) clipsToLoadPaths.Add(FoundDownSoundPath);
        if (FoundBgLoopPath != null) clipsToLoadPaths.Add(FoundBgLoopPath);
        
        // The HashSet drops duplicate names, so clipsToLoad equals the number of coroutines
        // started and the countdown in the callbacks ends at exactly zero.
        var uniqueClipPaths = CustomClipPathList.Concat(clipsToLoadPaths)
            .Where(s => !string.IsNullOrWhiteSpace(s))
            .ToHashSet();

        clipsToLoad = uniqueClipPaths.Count;

        if (clipsToLoad > 0)
        {
            Log.LogInfo($"Starting asynchronous loading of {clipsToLoad} custom clips.");
            foreach (var path in uniqueClipPaths)
            {
                // Each callback captures its own path. A failed load passes null and is not
                // stored, but it still counts down, so patching happens even when some files fail.
                StartCoroutine(LoadClip(path!, (AudioClip clip) =>
                {
                    if (clip != null)
                    {
                        CustomClips[path!] = clip;
                    }

                    // Decrement load count
                    clipsToLoad--;
                    // True once, on whichever callback finishes last, which need not belong to the
                    // last coroutine started.
                    if (clipsToLoad <= 0)
                    {
                        Log.LogInfo("All audio clips processed. Applying patches.");
                        ApplyHarmonyPatches();
                    }
                }));
            }
        }
        else
        {
            // Nothing is loaded, so no coroutine would ever reach the countdown; patching has to
            // happen here instead.
            Log.LogWarning("No custom clips found. Applying patches immediately.");
            // Apply patches even if no clips were found, so the patch logic can fall back to the default clips.
            ApplyHarmonyPatches();
        }
    }

    /// <summary>
    /// Installs three prefixes in turn. If a target method is not found, the method returns, which
    /// keeps the earlier patches and skips the later ones. Any exception is logged, not rethrown.
    /// </summary>
    private void ApplyHarmonyPatches()
    {
        try
        {
            var harmony = new Harmony(PLUGIN_GUID);

            // Patch 1: HeroPerformanceRegion.SetIsPerforming (Background Music)
            var setIsPerformingOriginal = AccessTools.Method(typeof(HeroPerformanceRegion), nameof(HeroPerformanceRegion.SetIsPerforming), new[] { typeof(bool) });
            // Reference the nested static class patch
            var setIsPerformingPrefix = typeof(Patches.SetIsPerformingPatch).GetMethod(nameof(Patches.SetIsPerformingPatch.Prefix), BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (setIsPerformingOriginal == null)
            {
                Log.LogError("CRITICAL: HeroPerformanceRegion.SetIsPerforming not found.");
                return;
            }
            harmony.Patch(setIsPerformingOriginal, prefix: new HarmonyMethod(setIsPerformingPrefix));

            // Patch 2: OverrideNeedolinLoop.StartSyncedAudio (Needolin Play/Loop)
            var startSyncedAudioOriginal = AccessTools.Method(typeof(OverrideNeedolinLoop), nameof(OverrideNeedolinLoop.StartSyncedAudio), new[] { typeof(AudioSource), typeof(AudioClip) });
            var startSyncedAudioPrefix = typeof(Patches).GetMethod(nameof(Patches.Patch_StartSyncedAudio_Prefix), BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (startSyncedAudioOriginal == null)
            {
                Log.LogError("CRITICAL: OverrideNeedolinLoop.StartSyncedAudio not found.");
                return;
            }
            harmony.Patch(startSyncedAudioOriginal, prefix: new HarmonyMethod(startSyncedAudioPrefix));

            // Patch 3: SetAudioClip.OnEnter (SFX Up/Down)
            var setAudioClipOriginal = AccessTools.Method(typeof(SetAudioClip), nameof(SetAudioClip.OnEnter));
            var setAudioClipPrefix = typeof(Patches).GetMethod(nameof(Patches.Patch_SetAudioClip_OnEnter_Prefix), BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (setAudioClipOriginal == null)
            {
                 Log.LogError("CRITICAL: SetAudioClip.OnEnter not found.");
                 return;
            }
            harmony.Patch(setAudioClipOriginal, prefix: new HarmonyMethod(setAudioClipPrefix));

            Log.LogInfo("Needolin Custom Song initialized successfully.");
        }
        catch (Exception ex)
        {
            Log.LogError($"CRITICAL: Harmony Patching FAILED! Error: {ex.Message}");
        }
    }

    private IEnumerator LoadClip(string filePath, Action<AudioClip?> onLoaded)
    {
        var fullPath = Path.Combine(AudioDir!, filePath);
        var url = "file://" + fullPath.Replace("\\", "/");
        // Every early exit still invokes the callback with null, so the pending count in LoadClips
        // always reaches zero.
        if (!File.Exists(fullPath))
        {
            Log.LogError($"Failed to load clip: {filePath}. File not found.");
            onLoaded?.Invoke(null);
            yield break;
        }

        AudioType audioType = GetAudioType(filePath);

        if (audioType == AudioType.UNKNOWN)
        {
            Log.LogError($"Skipping clip {filePath}. Unknown audio type.");
            onLoaded?.Invoke(null);
            yield break;
        }

        // The using declaration disposes the request when the coroutine finishes, including after
        // the early yield breaks below.
        using var audioClipWebRequest = UnityWebRequestMultimedia.GetAudioClip(url, audioType);
        // Suspends the coroutine across frames until the request completes, so loading never
        // blocks Awake.
        yield return audioClipWebRequest.SendWebRequest();

        if (audioClipWebRequest.result != UnityWebRequest.Result.Success)
        {
            Log.LogError($"Failed to load AudioClip {filePath}: {audioClipWebRequest.error}");
            onLoaded?.Invoke(null);
            yield break;
        }

        AudioClip audioClip = DownloadHandlerAudioClip.GetContent(audioClipWebRequest);

        if (audioClip == null)
        {
            Log.LogError($"AudioClip {filePath} loaded but content is null.");
            onLoaded?.Invoke(null);
            yield break;
        }

        // Renames the clip to the GUID plus the file stem, for example
        // Silksong.NeedolinCustomSong.needolin_main3, so it never equals the game clip names the
        // prefixes look for.
        audioClip.name = $"{PLUGIN_GUID}.{Path.GetFileNameWithoutExtension(filePath)}";

        onLoaded?.Invoke(audioClip);
    }

    /// <summary>
    /// Maps the extension case-insensitively to Unity's decoder type; anything else yields UNKNOWN,
    /// which LoadClip logs and skips.
    /// </summary>
    private AudioType GetAudioType(string path)
    {
        return Path.GetExtension(path).ToLowerInvariant() switch
        {
            ".wav" => AudioType.WAV,
            ".ogg" => AudioType.OGGVORBIS,
            ".mp3" => AudioType.MPEG,
            _ => AudioType.UNKNOWN,
        };
    }

    // Keeps all user-facing logic for finding and rotating the main clip.
    // Part of the plugin body containing user-facing methods (rotation, getters).
    // --- Clip path getters ---
    // Expose the path for the 'up' sound clip
    internal static string? CustomClipUpPath
    {
        get
        {
            return FoundUpSoundPath;
        }
    }

    // Expose the path for the 'down' sound clip
    internal static string? CustomClipDownPath
    {
        get
        {
            return FoundDownSoundPath;
        }
    }

    // Expose the path for the background music clip
    internal static string? CustomBackgroundClipPath
    {
        get
        {
            return FoundBgLoopPath;
        }
    }

    // currentIndex: logic for rotating Main Clips
    // Expose the logic for rotating main clips
    internal static AudioClip? StaticGetNextClip(bool moveNext = true)
    {
        return GetNextClip(moveNext);
    }

    /// <summary>
    /// Returns a loaded main clip, starting at the current index (first advanced by one when
    /// moveNext is true) and walking forward circularly past paths whose load failed. For example,
    /// with three paths where only index 2 loaded and currentIndex is 0, moveNext gives 1, which
    /// misses, then 2 hits and currentIndex stays 2. After a full lap with no hit, the index is
    /// back where it started and null is returned.
    /// </summary>
    private static AudioClip? GetNextClip(bool moveNext = true)
    {
        // CustomClips also holds the up, down and background clips, so a nonzero count does not
        // prove a main clip loaded; the loop below covers that case.
        if (CustomClipPathList.Count == 0 || CustomClips.Count == 0) return null;

        // Only advance the index if explicitly requested
        if (moveNext)
        {
            // The modulo wraps the last index back to 0; the Count check above rules out division
            // by zero.
            currentIndex = (currentIndex + 1) % CustomClipPathList.Count;
        }

        // Circular index logic.
        int startIndex = currentIndex;
        do
        {
            var currentPath = CustomClipPathList[currentIndex];

            if (CustomClips.TryGetValue(currentPath, out var clip) && clip != null)
            {
                return clip;
            }

            // Failsafe: Move to the next index if the current path failed to map to a clip
            currentIndex = (currentIndex + 1) % CustomClipPathList.Count;
        } while (currentIndex != startIndex);

        Log.LogWarning("Failed to find any custom main clips for rotation.");
        return null;
    }


    // useful to try retrieve a single clip in patching
    // Allows patches to view if a clip needs a custom style replacement
    internal static AudioClip? TryGetAudioClip(string path)
    {
        // Returns null for an unknown key. Failed loads are never stored, so a found path can
        // still have no clip here.
        if (CustomClips.TryGetValue(path, out var clip))
        {
            return clip;
        }
        return null;
    }
}
