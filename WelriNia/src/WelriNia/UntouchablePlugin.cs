/*
 * BepInEx entry point that binds the damage-mode config entry, attaches the config window to the
 * plugin's own GameObject, registers that window with PluginLoader, and installs the Harmony
 * prefixes. Awake sets the static Instance, Log and mode first, so the window and the prefixes can
 * reach them once they run. Each patch is applied only when both the game method and the prefix
 * are found by reflection; otherwise that patch is skipped without a message. Failures are caught
 * and logged by message only.
 */
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;
using System.Reflection;
using BepInEx.Configuration;
using System;
using UnityEngine;

namespace WelriNia
{
    [BepInPlugin("com.melritor.untouchable", "Untouchable", "1.3.0")]
    public class UntouchablePlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Set in Awake; ConfigGUI checks it for null before saving.
        /// </summary>
        public static UntouchablePlugin? Instance;
        internal static ManualLogSource? Log;
        
        public enum DamageMode 
        {
            Off,
            Untouchable, 
            Invincible,
            NeverBelowOne
        }

        internal static ConfigEntry<DamageMode>? mode;
        /// <summary>
        /// Written by the TakeDamage prefix on every call.
        /// </summary>
        internal static bool isHazardous = false;

        private void Awake()
        {
            Instance = this;
            Log = this.Logger;
            // Section "General", key "Mode", default Off; a value already in the config file takes
            // precedence.
            mode = Config.Bind("General", "Mode", DamageMode.Off);
            InitializeConfigGUI();
            ApplyHarmonyPatches();
        }

        private void InitializeConfigGUI()
        {
            try
            {
                var guiComponent = gameObject.AddComponent<ConfigGUI>();
                // SetVisible is passed as the callback registered under this name.
                PluginLoader.RegisterEditor("Untouchable", guiComponent.SetVisible);
            }
            catch (Exception ex)
            {
                // Catching here means the Harmony patches are still applied if the window setup
                // fails.
                Log?.LogError(ex.Message);
            }
        }

        private void ApplyHarmonyPatches()
        {
            try
            {
                Harmony harmony = new Harmony("com.melritor.untouchable");

                var heroType = typeof(HeroController);
                var playerDataType = typeof(PlayerData);
                // NonPublic and Static are needed because the prefixes are internal static
                // methods.
                BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static;

                // Listing the parameter types picks this exact TakeDamage overload.
                MethodInfo originalTakeDamage = AccessTools.Method(heroType, "TakeDamage", new Type[] { 
                    typeof(GameObject), typeof(GlobalEnums.CollisionSide), typeof(int), 
                    typeof(GlobalEnums.HazardType), typeof(GlobalEnums.DamagePropertyFlags) 
                });
                MethodInfo patchTakeDamagePrefix = typeof(UntouchablePatches).GetMethod("TakeDamagePrefix", flags);
                if (originalTakeDamage != null && patchTakeDamagePrefix != null)
                {
                    harmony.Patch(originalTakeDamage, prefix: new HarmonyMethod(patchTakeDamagePrefix));
                }

                MethodInfo originalTakeHealth = AccessTools.Method(playerDataType, "TakeHealth", new Type[] { 
                    typeof(int), typeof(bool), typeof(bool) 
                });
                MethodInfo patchTakeHealthPrefix = typeof(UntouchablePatches).GetMethod("TakeHealthPrefix", flags);
                if (originalTakeHealth != null && patchTakeHealthPrefix != null)
                {
                    harmony.Patch(originalTakeHealth, prefix: new HarmonyMethod(patchTakeHealthPrefix));
                }

                MethodInfo originalSetMode = AccessTools.Method(heroType, "SetDamageMode", new Type[] { typeof(int) });
                MethodInfo patchSetModePrefix = typeof(UntouchablePatches).GetMethod("SetDamageModeIntPrefix", flags);
                if (originalSetMode != null && patchSetModePrefix != null)
                {
                    harmony.Patch(originalSetMode, prefix: new HarmonyMethod(patchSetModePrefix));
                }

                // The same prefix is reused here. Harmony matches prefix parameters to the
                // original's parameters by name, so this relies on both methods naming their int
                // parameter invincibilityType.
                MethodInfo originalSetModeFSM = AccessTools.Method(heroType, "SetDamageModeFSM", new Type[] { typeof(int) });
                if (originalSetModeFSM != null && patchSetModePrefix != null)
                {
                    harmony.Patch(originalSetModeFSM, prefix: new HarmonyMethod(patchSetModePrefix));
                }

                // No parameter types are given, so the method is found by name alone.
                MethodInfo originalCanTakeDamage = AccessTools.Method(heroType, "CanTakeDamage");
                MethodInfo patchCanTakeDamagePrefix = typeof(UntouchablePatches).GetMethod("CanTakeDamagePrefix", flags);
                if (originalCanTakeDamage != null && patchCanTakeDamagePrefix != null)
                {
                    harmony.Patch(originalCanTakeDamage, prefix: new HarmonyMethod(patchCanTakeDamagePrefix));
                }
            }
            catch (Exception ex) 
            { 
                // All patches share one try block, so one exception stops every patch after it
                // from being applied.
                Log?.LogError(ex.Message); 
            }
        }
    }
}
