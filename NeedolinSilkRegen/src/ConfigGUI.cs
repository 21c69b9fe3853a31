/*
 * Draws an in-game settings window for the plugin and writes every change straight into the
 * plugin's static config entries. SetVisible turns the window on or off, and it saves the config
 * when the window is hidden. While the window is visible, OnGUI scales the GUI to the screen
 * height, draws the window with ConfigWindow as its content callback, keeps it on screen, and then
 * restores the matrix. ConfigWindow reads and writes the config entries on every GUI pass, so the
 * game logic sees a change as soon as a control moves, even before anything is saved.
 */
using UnityEngine;
using BepInEx;

namespace NeedolinSilkRegen
{
    public class ConfigGUI : MonoBehaviour
    {
        private bool showGUI = false;
        /// <summary>
        /// A width and height of 0 let GUILayout.Window size the window to its contents; the rect
        /// it returns is stored back here so that position and size carry over between frames.
        /// </summary>
        private Rect windowRect = new Rect(20, 20, 0, 0);
        private Vector2 scrollPosition = Vector2.zero;
        private bool isEnglish = false;
        /// <summary>
        /// Reference screen height for the scale factor in OnGUI.
        /// </summary>
        private const float NativeHeight = 1080f;

        /// <summary>
        /// Appends "_cn" or "_en" to the key, depending on isEnglish, and returns the key itself
        /// when no entry exists. For example, "window_title" with English selected looks up
        /// "window_title_en".
        /// </summary>
        private string GetText(string key)
        {
            string suffix = isEnglish ? "_en" : "_cn";
            if (!texts.ContainsKey(key + suffix)) return key;
            return texts[key + suffix];
        }

        private System.Collections.Generic.Dictionary<string, string> texts = new System.Collections.Generic.Dictionary<string, string>()
        {
            { "window_title_cn", "尼多林丝绸回复配置" },
            { "window_title_en", "Needolin Silk Regen Config" },
            { "general_settings_cn", "=== 常规设置 ===" },
            { "general_settings_en", "=== General Settings ===" },
            { "amounts_cn", "=== 丝绸数量 ===" },
            { "amounts_en", "=== Silk Amounts ===" },
            { "require_strings_cn", "需要蜘蛛丝工具" },
            { "require_strings_en", "Require Spider Strings Tool" },
            { "play_sound_cn", "播放回复音效" },
            { "play_sound_en", "Play Regen Sound" },
            { "ignore_limit_cn", "忽略最大丝绸限制" },
            { "ignore_limit_en", "Ignore Max Silk Limit" },
            { "base_regen_cn", "丝绸回复量 (基础)" },
            { "base_regen_en", "Silk Regen (Base)" },
            { "extra_regen_cn", "丝绸回复量 (额外/敌人)" },
            { "extra_regen_en", "Silk Regen (Extra/Enemies)" },
            { "regen_limit_cn", "回复上限 (0=无限制)" },
            { "regen_limit_en", "Regen Limit (0=No Limit)" },
            { "save_and_close_cn", "保存并关闭" },
            { "save_and_close_en", "Save and Close" }
        };

        /// <summary>
        /// Only hiding the window triggers a save; showing it just sets the flag.
        /// </summary>
        public void SetVisible(bool visible)
        {
            showGUI = visible;
            if (!showGUI && NeedolinSilkRegenPlugin.Instance != null)
            {
                NeedolinSilkRegenPlugin.Instance.Config.Save();
            }
        }

        void OnGUI()
        {
            if (!showGUI) return;

            // Preserve existing GUI Matrix and apply scale
            Matrix4x4 oldMatrix = GUI.matrix;
            // At a screen height of 1080 the scale is 2.4; at 720 it is 1.6, so the window keeps
            // the same share of the screen.
            float scale = (Screen.height / NativeHeight) * 2.4f;
            GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(scale, scale, 1f));

            // The window id is derived from the type's hash. ConfigWindow is called back to lay
            // out the contents.
            windowRect = GUILayout.Window(GetType().GetHashCode(), windowRect, ConfigWindow, GetText("window_title"));

            // Clamp window to screen boundaries
            float logicalWidth = Screen.width / scale;
            // Clamping works in unscaled units because the matrix multiplies every coordinate by
            // scale. For example, on a 1920×1080 screen the logical area is 800×450.
            float logicalHeight = Screen.height / scale;
            windowRect.x = Mathf.Clamp(windowRect.x, 0, logicalWidth - windowRect.width);
            windowRect.y = Mathf.Clamp(windowRect.y, 0, logicalHeight - windowRect.height);

            // Restore original GUI Matrix
            GUI.matrix = oldMatrix;
        }

        void ConfigWindow(int windowID)
        {
            GUILayout.BeginHorizontal();
            // The active language's button is drawn in box style to mark it as selected.
            if (GUILayout.Button("中文", !isEnglish ? GUI.skin.box : GUI.skin.button)) isEnglish = false;
            if (GUILayout.Button("ENGLISH", isEnglish ? GUI.skin.box : GUI.skin.button)) isEnglish = true;
            GUILayout.EndHorizontal();

            GUILayout.Space(5);

            GUILayout.Label(GetText("general_settings"), GUI.skin.box);
            
            // Each toggle writes its result straight back to the ConfigEntry on every pass, so
            // Patches reads the new value immediately.
            NeedolinSilkRegenPlugin.PlayRegenSound.Value = GUILayout.Toggle(NeedolinSilkRegenPlugin.PlayRegenSound.Value, GetText("play_sound"));
            NeedolinSilkRegenPlugin.RequireSpiderStrings.Value = GUILayout.Toggle(NeedolinSilkRegenPlugin.RequireSpiderStrings.Value, GetText("require_strings"));
            NeedolinSilkRegenPlugin.IgnoreRegenMax.Value = GUILayout.Toggle(NeedolinSilkRegenPlugin.IgnoreRegenMax.Value, GetText("ignore_limit"));
            
            GUILayout.Space(10);
            GUILayout.Label(GetText("amounts"), GUI.skin.box);
            
            GUILayout.Label($"{GetText("base_regen")}: {NeedolinSilkRegenPlugin.SilkRegen.Value}");
            // The (int) cast truncates the float from the slider, so the stored value is a whole
            // number from 0 to 10; for example, 3.7 becomes 3.
            NeedolinSilkRegenPlugin.SilkRegen.Value = (int)GUILayout.HorizontalSlider(NeedolinSilkRegenPlugin.SilkRegen.Value, 0, 10, GUILayout.MinWidth(400));

            GUILayout.Label($"{GetText("extra_regen")}: {NeedolinSilkRegenPlugin.SilkRegenExtra.Value}");
            NeedolinSilkRegenPlugin.SilkRegenExtra.Value = (int)GUILayout.HorizontalSlider(NeedolinSilkRegenPlugin.SilkRegenExtra.Value, 0, 10, GUILayout.MinWidth(400));
            
            GUILayout.Label($"{GetText("regen_limit")}: {NeedolinSilkRegenPlugin.SilkRegenLimit.Value}");
            // The slider runs from 0 to 100, and 0 means no cap, as the label says and as the
            // checks in Patches treat it.
            NeedolinSilkRegenPlugin.SilkRegenLimit.Value = (int)GUILayout.HorizontalSlider(NeedolinSilkRegenPlugin.SilkRegenLimit.Value, 0, 100, GUILayout.MinWidth(400));

            GUILayout.Space(10);
            // Saves and then sets showGUI directly, which matches what SetVisible(false) does.
            if (GUILayout.Button(GetText("save_and_close")))
            {
                if (NeedolinSilkRegenPlugin.Instance != null)
                {
                    NeedolinSilkRegenPlugin.Instance.Config.Save();
                }
                showGUI = false;
            }

            // Called last so the whole window acts as a drag handle without taking input from the
            // controls above.
            GUI.DragWindow();
        }
    }
}
