/*
 * Adds one icon button to a CircularFloatingWindow, and each press toggles the static Target,
 * calling OnActivate when Target is inactive in the hierarchy and OnDeactivate otherwise. Target
 * and both callbacks are static and must be set before a press, and destroying any Activator
 * clears Target.
 */
using System;
using System.IO;
using HutongGames.PlayMaker;
using UnityEngine;

namespace PantheonOfPharloom;

internal class Activator : MonoBehaviour
{
    private static bool _activated = false;

    public static GameObject Target { get; set; }
    public static Action<GameObject> OnActivate { get; set; }
    public static Action<GameObject> OnDeactivate { get; set; }

    private static bool _setupButtons = false;

    private void Start()
    {
        // _setupButtons is static, so only the first Activator that finds a window registers the
        // button; if no window is found, later instances try again.
        if (_setupButtons)
        {
            return;
        }
        var bitmap = new Texture2D(2, 2);
        byte[] bytes = File.ReadAllBytes(BepInEx.Paths.PluginPath + "/PantheonOfPharloom/icon.png");
        bitmap.LoadImage(bytes);


        var floatingWindow = FindFirstObjectByType<CircularFloatingWindow>();
        if (floatingWindow == false) return;
            
        _setupButtons = true;
        floatingWindow.RegisterButton(new CircularButtonItem(
            Sprite.Create(bitmap, new Rect(0, 0, bitmap.width, bitmap.height), new Vector2(0.5f, 0.5f)),
            "",
            Color.white,
            ToggleBoss));
    }

    private void OnDestroy()
    {
        Target = null;
    }

    private static void ToggleBoss()
    {
        if (!Target) return;
        // While the inventory is open, a press goes through only when _activated is still set from
        // an earlier activation.
        if (PlayerData.instance.isInventoryOpen && !_activated) return;
        if (PlayerData.instance.disableInventory) return;
        if (GameManager.instance.isPaused) return;
        if (!GameManager.instance.hasFinishedEnteringScene) return;

        if (!Target.activeInHierarchy)
        {
            OnActivate(Target);
            _activated = true;
        }
        else
        {
            OnDeactivate(Target);
            _activated = false;
        }
    }
}
