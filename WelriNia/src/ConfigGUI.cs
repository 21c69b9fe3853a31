/*
 * Draws a window, scaled to screen height, where the player picks one of four damage modes and
 * switches labels between Chinese and English. Another component shows or hides it through
 * SetVisible, and hiding it saves the plugin's config file. Each frame, OnGUI scales the GUI
 * matrix, lays out the window through ConfigWindow, keeps the window inside the scaled screen,
 * then restores the matrix. Picking a mode writes the shared config entry that the damage prefixes
 * read, and also sends the matching protection type to the hero if one exists.
 */
using System.Collections.Generic;
using BepInEx;
using UnityEngine;

public class ConfigGUI : MonoBehaviour
{
    private bool showGUI = false;
    /// <summary>
    /// Width and height start at 0, so GUILayout.Window sizes the window to its contents; all
    /// values are in scaled units, not pixels.
    /// </summary>
    private Rect windowRect = new Rect(20, 20, 0, 0);
    private Vector2 scrollPosition = Vector2.zero;
    private const float NativeHeight = 1080f;

    private bool isEnglish = true;

    /// <summary>
    /// Keys are a base key plus "_cn" or "_en", and GetText adds the suffix for the current
    /// language.
    /// </summary>
    private Dictionary<string, string> texts = new Dictionary<string, string>
    {
        {"window_title_cn", "Untouchable 增强配置"},
        {"window_title_en", "Untouchable Enhanced"},
        {"off_cn",         "默认 (正常模式)"},
        {"off_en",         "NORMAL (Default)"},
        {"untouchable_cn", "虚无 (无视碰撞/伤害)"},
        {"untouchable_en", "ETHEREAL (No Hit)"},
        {"invincible_cn",  "真·无敌 (上帝模式)"},
        {"invincible_en",  "GOD MODE (Invincible)"},
        {"never_below_one_cn", "不屈 (锁1血)"},
        {"never_below_one_en", "ENDURE (1 HP Limit)"},
        {"save_and_close_cn", "确定并返回"},
        {"save_and_close_en", "Save and Close"}
    };

    private string GetText(string key)
    {
        string suffix = isEnglish ? "_en" : "_cn";
        // An unknown key is shown as its base name instead of throwing; for example, "foo"
        // displays "foo".
        if (!texts.ContainsKey(key + suffix)) return key;
        return texts[key + suffix];
    }

    public void SetVisible(bool visible)
    {
        showGUI = visible;
        // The config is only written when the window closes, and only once the plugin instance
        // exists, so mode changes made while the window is open reach disk here.
        if (!showGUI && WelriNia.UntouchablePlugin.Instance != null)
        {
            WelriNia.UntouchablePlugin.Instance.Config.Save();
        }
    }

    private void OnGUI()
    {
        if (!showGUI) return;
        
        Matrix4x4 originalMatrix = GUI.matrix;
        
        // 按屏幕高度固定 2.6 倍等比缩放，让按钮保持比例
        float uiScale = Screen.height / NativeHeight * 2.6f;
        // At a 1080 px screen height uiScale is 2.6, and at 2160 px it is 5.2; z stays 1 so only x
        // and y are stretched.
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(uiScale, uiScale, 1f));

        // The window id comes from the hash of the Type object, so it stays the same every frame;
        // the returned rect carries any drag movement.
        windowRect = GUILayout.Window(GetType().GetHashCode(), windowRect, ConfigWindow, GetText("window_title"));
        
        // 动态获取虚拟屏幕的真实可用尺寸 (把缩放抹去，这样矩形就不会卡在半路了)
        float virtualScreenW = Screen.width / uiScale;
        float virtualScreenH = Screen.height / uiScale;

        // On a 1920x1080 screen the scaled area is about 738x415, so a 300-unit-wide window can
        // only have x from 0 to about 438.
        windowRect.x = Mathf.Clamp(windowRect.x, 0, virtualScreenW - windowRect.width);
        windowRect.y = Mathf.Clamp(windowRect.y, 0, virtualScreenH - windowRect.height);
        
        // The matrix is restored so other GUI code drawn later is not scaled.
        GUI.matrix = originalMatrix;
    }

    private void ConfigWindow(int windowID)
    {
        GUILayout.BeginHorizontal();
        
        // The active language uses the box style, so it looks pressed while still acting as a
        // button.
        GUIStyle cnStyle = !isEnglish ? GUI.skin.box : GUI.skin.button;
        if (GUILayout.Button("中文", cnStyle, GUILayout.Height(25))) { isEnglish = false; }
        GUIStyle enStyle = isEnglish ? GUI.skin.box : GUI.skin.button;
        if (GUILayout.Button("ENGLISH", enStyle, GUILayout.Height(25))) { isEnglish = true; }
        
        GUILayout.EndHorizontal();
        GUILayout.Space(8);

        DrawModeButton(WelriNia.UntouchablePlugin.DamageMode.Off, "off");
        DrawModeButton(WelriNia.UntouchablePlugin.DamageMode.Untouchable, "untouchable");
        DrawModeButton(WelriNia.UntouchablePlugin.DamageMode.Invincible, "invincible");
        DrawModeButton(WelriNia.UntouchablePlugin.DamageMode.NeverBelowOne, "never_below_one");

        GUILayout.Space(12);
        
        if (GUILayout.Button(GetText("save_and_close"), GUILayout.Height(35)))
        {
            SetVisible(false);
        }
        // DragWindow is called last, so the buttons above get their clicks first and the rest of
        // the window acts as a drag handle.
        GUI.DragWindow();
    }
    
    private void DrawModeButton(WelriNia.UntouchablePlugin.DamageMode targetMode, string textKey)
    {
        // The button for the current mode is drawn as a box to mark it as selected.
        GUIStyle style = (WelriNia.UntouchablePlugin.mode.Value == targetMode) ? GUI.skin.box : GUI.skin.button;
        if (GUILayout.Button(GetText(textKey), style, GUILayout.Height(32), GUILayout.ExpandWidth(true)))
        {
            ChangeMode(targetMode);
        }
    }

    private void ChangeMode(WelriNia.UntouchablePlugin.DamageMode newMode)
    {
        // The config value is written before the hero calls, so the SetDamageMode prefix already
        // sees the new mode; leaving Untouchable lets type 0 through.
        WelriNia.UntouchablePlugin.mode.Value = newMode;
        if (HeroController.instance != null)
        {
            // Only Untouchable maps to protection type 2; every other mode sends 0.
            int targetProtectionType = (newMode == WelriNia.UntouchablePlugin.DamageMode.Untouchable) ? 2 : 0;
            HeroController.instance.SetDamageMode(targetProtectionType);
            HeroController.instance.SetDamageModeFSM(targetProtectionType);
        }
    }
}
