/*
 * Holds the plugin's identity constants and the static state shared by loading and the Harmony
 * prefixes. That state is the sorted list of main clip file names, the map from file name to
 * loaded AudioClip, the resolved up, down and background file names, the rotation index and the
 * count of loads still pending.
 */
using BepInEx;
using BepInEx.Logging;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace NeedolinCustomSong;

// Keeps BepInEx and static config initialization logic.
public partial class NeedolinCustomSongPlugin : BaseUnityPlugin
{
    public const string PLUGIN_GUID = "Silksong.NeedolinCustomSong";
    public const string PLUGIN_NAME = "Needolin Custom Song";
    public const string PLUGIN_VERSION = "1.2.1";

    // --- State & Configuration ---
    public static NeedolinCustomSongPlugin? Instance;
    internal static ManualLogSource Log = null!; // initialized by BepInEx
    private const string AUDIO_FOLDER_NAME = "NeedolinCustomSong";
    /// <summary>
    /// Resolved under the BepInEx plugins folder; every clip key elsewhere is a bare file name
    /// relative to this folder.
    /// </summary>
    private readonly string _AudioDir = Path.Combine(Paths.PluginPath, AUDIO_FOLDER_NAME);

    // --- Static Lists & Dictionaries ---
    private static List<string> CustomClipPathList = [];
    internal static Dictionary<string, AudioClip> CustomClips = [];

    // Fixed Clip Paths (e.g., needolin_up.mp3/wav, etc.)
    internal static string? FoundUpSoundPath = null;
    internal static string? FoundDownSoundPath = null;
    internal static string? FoundBgLoopPath = null;

    internal static int currentIndex = 0;
    /// <summary>
    /// Counts coroutine loads still outstanding; the patches are applied when it drops to zero.
    /// </summary>
    private static int clipsToLoad = 0;

    // Supported extensions for dynamic scanning
    private static readonly string[] SupportedExtensions = [".mp3", ".wav", ".ogg"];
    internal static FieldInfo? AmplifyAudioSourceFieldInfo;
}
