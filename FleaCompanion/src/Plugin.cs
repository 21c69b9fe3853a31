/*
 * Registers a BepInEx plugin whose Awake logs startup, then builds a persistent GameObject
 * carrying a FleaController and passes it the plugin's config and logger.
 */
using System;
using BepInEx;
using UnityEngine;
using BepInEx.Configuration;
using System.Collections.Concurrent;
using UnityEngine.Networking;

namespace FleaCompanion
{
    [BepInPlugin(Id, Id, "2.4.8")]
    public class Plugin : BaseUnityPlugin
    {
        public const string Id = "FleaCompanion";

        void Awake()
        {
            Debug.Log("Flea Start");

            Logger.LogInfo($"[flea] Awake v{Version}");

            GameObject controllerObject = new GameObject("flea_Controller");
            // Keeps the object through scene loads, so the controller outlives the first scene.
            DontDestroyOnLoad(controllerObject);
            FleaController controller = controllerObject.AddComponent<FleaController>();
            controller.Init(Config, Logger);
        }

        public static string Name { get { return Id; } }

        /// <summary>
        /// Repeats the attribute's version string, so change both together.
        /// </summary>
        public static string Version { get { return "2.4.8"; } }
    }
}
