/*
 * Acts as the BepInEx entry point. Awake publishes the instance and logger in static fields, binds
 * six settings under the "Global" section, adds the ConfigGUI component, and installs Harmony
 * prefixes from Patches on two game methods that are found by name. Both the GUI and the prefixes
 * read the static ConfigEntry fields, and the prefixes call PlaySound through Instance, so
 * everything relies on Awake having run first. The sound player is built on first use and kept
 * across scene loads.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using HutongGames.PlayMaker.Actions;
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace NeedolinSilkRegen
{
    [BepInPlugin(PLUGIN_GUID, PLUGIN_NAME, PLUGIN_VERSION)]
    public class NeedolinSilkRegenPlugin : BaseUnityPlugin
    {
        public const string PLUGIN_GUID = "Silksong.NeedolinSilkRegen";
        public const string PLUGIN_NAME = "NeedolinSilkRegen";
        public const string PLUGIN_VERSION = "1.2.1";

        /// <summary>
        /// Assigned in Awake. Patches dereferences it with the null-forgiving operator, so it
        /// depends on that assignment.
        /// </summary>
        public static NeedolinSilkRegenPlugin? Instance = null;
        internal static ManualLogSource Log = null!;

        /// <summary>
        /// These are static so that ConfigGUI and Patches can read them without a plugin reference.
        /// They stay null until Awake binds them.
        /// </summary>
        public static ConfigEntry<bool> RequireSpiderStrings = null!;
        public static ConfigEntry<bool> PlayRegenSound = null!;
        public static ConfigEntry<int> SilkRegen = null!;
        public static ConfigEntry<int> SilkRegenExtra = null!;
        public static ConfigEntry<int> SilkRegenLimit = null!;
        public static ConfigEntry<bool> IgnoreRegenMax = null!;

        private AudioSource? _audioPlayer = null;

        private void Awake()
        {
            Instance = this;
            Log = Logger;

            // Bind returns the value saved in the config file when one exists and the default
            // otherwise. The binding happens before the GUI and the patches are set up because
            // both read these entries.
            RequireSpiderStrings = Config.Bind("Global", nameof(RequireSpiderStrings), false, "Require Spider Strings tool to enable.");
            PlayRegenSound = Config.Bind("Global", nameof(PlayRegenSound), true, "Play a sound when silk regenerates.");
            SilkRegen = Config.Bind("Global", nameof(SilkRegen), 1, "Base amount of silk regenerated.");
            SilkRegenExtra = Config.Bind("Global", nameof(SilkRegenExtra), 0, "Extra silk regenerated when affecting enemies.");
            SilkRegenLimit = Config.Bind("Global", nameof(SilkRegenLimit), 0, "Maximum silk amount that can be restored using Needolin.");
            IgnoreRegenMax = Config.Bind("Global", nameof(IgnoreRegenMax), false, "Ignore max silk limit.");

            Log.LogInfo($"Plugin {PLUGIN_NAME} version {PLUGIN_VERSION} is starting up!");
            InitializeConfigGUI();
            ApplyHarmonyPatches();
        }

        private void InitializeConfigGUI()
        {
            try 
            {
                var gui = gameObject.AddComponent<ConfigGUI>();
                // Hands gui.SetVisible to the loader. Any exception is only logged, and Awake
                // still goes on to apply the patches.
                BepInEx.PluginLoader.RegisterEditor(PLUGIN_NAME, gui.SetVisible);
                Log.LogInfo("GUI Registered with PluginLoader successfully.");
            }
            catch (Exception ex) 
            {
                Log.LogError($"Failed to register GUI with PluginLoader. Error: {ex.Message}");
            }
        }

        private void ApplyHarmonyPatches()
        {
            try
            {
                var harmony = new Harmony(PLUGIN_GUID);

                // 补丁 1: TakeSilkV2.OnEnter (控制玩家吸纳/回复)
                MethodInfo takeSilkTarget = AccessTools.Method(AccessTools.TypeByName("HutongGames.PlayMaker.Actions.TakeSilkV2"), "OnEnter", null, null);
                // Non-public flags are included because the Patches class is internal.
                MethodInfo takeSilkPrefix = typeof(Patches).GetMethod("Patch_TakeSilkV2_OnEnter_Prefix", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                if (takeSilkTarget == null) {
                    Log.LogError("CRITICAL: TakeSilkV2.OnEnter not found.");
                } else {
                    // Installed as a prefix, so it runs before the game's OnEnter and can change
                    // the action's Amount first.
                    harmony.Patch(takeSilkTarget, takeSilkPrefix, null);
                }

                // 补丁 2: EnemySingControl.PlaySing (控制击中敌人回复)
                MethodInfo singTarget = AccessTools.Method(AccessTools.TypeByName("EnemySingControl"), "PlaySing", null, null);
                MethodInfo singPrefix = typeof(Patches).GetMethod("Patch_EnemySingControl_PlaySing_Prefix", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                if (singTarget == null) {
                    Log.LogError("CRITICAL: EnemySingControl.PlaySing not found.");
                } else {
                    harmony.Patch(singTarget, singPrefix, null);
                }

                Log.LogInfo("Needolin Silk Regen initialized successfully.");
            }
            catch (Exception ex)
            {
                Log.LogError($"CRITICAL: Harmony Patching FAILED! Error: {ex.Message}");
            }
        }

        internal void PlaySound(int regenAmount)
        {
            // Nothing plays when sound is turned off or when the amount is zero or negative, so
            // silk drains are silent.
            if (!PlayRegenSound.Value || regenAmount <= 0) return;
            try { GetAudioPlayer().Play(); }
            catch (Exception ex) { Log.LogError($"Error playing sound: {ex.Message}"); }
        }

        private AudioSource GetAudioPlayer()
        {
            if (_audioPlayer == null)
            {
                GameObject soundPlayerObj = new GameObject($"{PLUGIN_GUID}.AudioPlayer");
                _audioPlayer = soundPlayerObj.AddComponent<AudioSource>();
                // The clip is searched for by name among loaded assets only once, while the player
                // is created. If the clip is not found then, it stays unset on later calls.
                AudioClip? sound = Resources.FindObjectsOfTypeAll<AudioClip>().FirstOrDefault(x => x.name == "hornet_bind_ready");
                _audioPlayer.clip = sound;
                // Keeps the player object alive through scene loads so the cached reference stays
                // valid.
                DontDestroyOnLoad(_audioPlayer.gameObject);
            }
            return _audioPlayer;
        }
    }
}
