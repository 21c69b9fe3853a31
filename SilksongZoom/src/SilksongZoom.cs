/*
 * Finds the game's camera objects by name and, once they exist, applies a user-set zoom level to
 * them every frame, with an in-game settings window for changing that level. Awake binds the
 * shared static config entry, applies Harmony patches and adds the window component. The window
 * writes the entry directly, Update reads it each frame, and hiding the window saves the config.
 */
using System;
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine;

namespace SilksongZoom
{
    public class ConfigGUI : MonoBehaviour
    {
        private bool showGUI;
        /// <summary>
        /// Size and position are in unscaled units; the matrix set in OnGUI enlarges the drawn
        /// window.
        /// </summary>
        private Rect windowRect = new Rect(40f, 40f, 300f, 140f);

        public void SetVisible(bool visible)
        {
            showGUI = visible;
            if (!showGUI)
            {
                // Because of this save, slider changes reach the config file only when the window
                // is hidden.
                SilksongZoom.Instance.Config.Save();
            }
        }

        private void OnGUI()
        {
            if (!showGUI) return;

            Matrix4x4 oldMatrix = GUI.matrix;
            // Keeps the window a fixed share of the screen: 1080 px tall gives scale 3, 720 px
            // gives 2.
            float scale = Screen.height / 1080f * 3f;
            GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(scale, scale, 1f));

            windowRect = GUILayout.Window(1002, windowRect, DrawConfigWindow, "Silksong Zoom Configuration");
            GUI.matrix = oldMatrix;
        }

        private void DrawConfigWindow(int windowID)
        {
            GUILayout.Label($"Zoom Level: {SilksongZoom.ConfigZoom.Value:F2}");
            // The slider writes the entry on every GUI pass, and its 0.2–3.0 range matches the
            // clamp in Update.
            SilksongZoom.ConfigZoom.Value = GUILayout.HorizontalSlider(SilksongZoom.ConfigZoom.Value, 0.2f, 3.0f);

            GUILayout.Space(10);
            if (GUILayout.Button("Reset to Default (1.00)"))
            {
                SilksongZoom.ConfigZoom.Value = 1.0f;
            }

            GUILayout.Space(10);
            if (GUILayout.Button("Close / Save"))
            {
                SetVisible(false);
            }

            GUI.DragWindow();
        }
    }

    [BepInPlugin("SilksongZoom", "Silksong Camera Zoom", "1.0.0")]
    public class SilksongZoom : BaseUnityPlugin
    {
        public static SilksongZoom Instance;
        internal static BepInEx.Logging.ManualLogSource Log;

        internal static ConfigEntry<float> ConfigZoom;
        public tk2dCamera cam;
        public Camera BlurCamera;
        public Camera DarknessCamera;

        private void Awake()
        {
            Instance = this;
            Log = Logger;
            ConfigZoom = Config.Bind("General", "ZoomLevel", 1.0f, "Value between 0.2 and 3. Less value = more view.");

            new Harmony("SilksongZoom").PatchAll(Assembly.GetExecutingAssembly());
            InitializeConfigGUI();
            Log.LogInfo("Plugin SilksongZoom is loaded!");
        }

        private void Update()
        {
            if (cam == null)
            {
                // GameObject.Find searches the scene, so the lookup runs only once every 100
                // frames until the camera is found.
                if (Time.frameCount % 100 == 0)
                {
                    GameObject cameraObject = GameObject.Find("tk2dCamera");
                    if (cameraObject != null)
                    {
                        cam = cameraObject.GetComponent<tk2dCamera>();
                        BlurCamera = GameObject.Find("BlurCamera")?.GetComponent<Camera>();
                        DarknessCamera = GameObject.Find("Darkness Camera")?.GetComponent<Camera>();
                        Log.LogInfo("Camera Found!");
                    }
                }
                return;
            }

            // The clamp also covers values typed into the config file by hand.
            float zoom = Mathf.Clamp(ConfigZoom.Value, 0.2f, 3.0f);
            cam.ZoomFactor = zoom;

            // Dividing narrows the field of view as zoom grows: zoom 2 gives 12 for blur and 24.5
            // for darkness.
            if (BlurCamera != null) BlurCamera.fieldOfView = 24 / zoom;
            if (DarknessCamera != null) DarknessCamera.fieldOfView = 49 / zoom;
        }

        private void InitializeConfigGUI()
        {
            try {
                ConfigGUI gui = gameObject.AddComponent<ConfigGUI>();
                // If registration throws, the error is only logged, so the window has no way to be
                // shown.
                BepInEx.PluginLoader.RegisterEditor("SilksongZoom", gui.SetVisible);
                Log.LogInfo("Registered with PluginLoader successfully.");
            } catch (Exception ex) {
                Log.LogError("PluginLoader direct call failed. Error: " + ex.Message);
            }
        }
    }
}
