using BepInEx;
using BepInEx.Logging;
using UnityEngine;

namespace NeedolinCustomSong;


// Keeps all user-facing logic for finding and rotating the main clip.
public partial class NeedolinCustomSongPlugin : BaseUnityPlugin
{
    // Part of the plugin body containing user-facing methods (rotation, getters).
    // --- CongifgFile "ClipName" Getters ---
    // Expose the path for the 'up' sound clip
    internal static string? ConfigCustomClipUpPath
    {
        get
        {
            return FoundUpSoundPath;
        }
    }

    // Expose the path for the 'down' sound clip
    internal static string? ConfigCustomClipDownPath
    {
        get
        {
            return FoundDownSoundPath;
        }
    }

    // Expose the path for the background music clip
    internal static string? ConfigCustomBackgroundClipPath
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

    private static AudioClip? GetNextClip(bool moveNext = true)
    {
        // Null means no usable main clip; callers then keep the default clip.
        if (CustomClipPathList.Count == 0 || CustomClips.Count == 0) return null;

        // Only advance the index if explicitly requested
        if (moveNext)
        {
            // Example: with 3 paths and index 2, advancing wraps to 0.
            currentIndex = (currentIndex + 1) % CustomClipPathList.Count;
        }

        // Circular index logic.
        int startIndex = currentIndex;
        // Paths whose load failed are skipped; the loop stops after one full circle back to the
        // start, so it always ends.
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
        // Returns null for paths that are absent or failed to load, letting callers fall back to
        // the original clip.
        if (CustomClips.TryGetValue(path, out var clip))
        {
            return clip;
        }
        return null;
    }
}
