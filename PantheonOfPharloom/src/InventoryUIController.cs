/*
 * Keeps a table of inventory panes keyed by InventoryType and moves between them. RegisterEntry
 * fills the table and can pick the starting pane. Next and Previous step through the keys with
 * wrap-around and start SwitchInventory as a coroutine, which resets the old pane, slides both
 * panes, then disables the old one and enables the new one. EnableUI and DisableUI open and close
 * the whole screen around the active pane, and both need Border and ScreenPlane assigned first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Effects;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using Reflection;
using TeamCherry.NestedFadeGroup;
using TMProOld;
using UnityEngine;

namespace PantheonOfPharloom;

public class InventoryUIController : MonoBehaviour
{
    /// <summary>
    /// One entry per type; registering a type again replaces its entry.
    /// </summary>
    private readonly Dictionary<InventoryType, InventoryEntry> _entries = new();

    public GameObject Border { get; set; }
    public GameObject ScreenPlane { get; set; }
    public InventoryEntry ActiveInventory { get; private set; }

    public void RegisterEntry(InventoryType type, GameObject root, bool setActive = false)
    {
        _entries[type] = new InventoryEntry(type, root);
        // Without setActive the active pane is left as it was, possibly null, in which case Next
        // and Previous return early.
        if (setActive)
        {
            ActiveInventory = _entries[type];
            Activator.Target = ActiveInventory.Root;
        }
    }

    public IEnumerator SwitchInventory(InventoryType newType, bool toRight)
    {
        // An unregistered type only logs an error and leaves the active pane unchanged.
        if (_entries.TryGetValue(newType, out var newInv))
        {
            var oldInventory = ActiveInventory;
            ActiveInventory = newInv;
            Activator.Target = newInv.Root;
            // The new root is shown before the tween so both panes are on screen while they slide.
            ActiveInventory.Root.SetActive(true);
            // The old pane's FSMs are reset now, but its root stays active until the tween ends.
            oldInventory.SetupFSMDisable();
            AudioUtil.PlayUI(AudioUtil.UIChangePane, transform);
            yield return AnimationUtil.TweenHorizontal(oldInventory.Root, ActiveInventory.Root, toRight);
            oldInventory.Disable();
            // Sliding right brings the new pane in with its selection at Left, sliding left at
            // Right.
            ActiveInventory.Enable(toRight
                ? InventoryItemManager.SelectedActionType.Left
                : InventoryItemManager.SelectedActionType.Right);
            Border.gameObject.transform.Find("Pane Name").GetComponent<TextMeshPro>().text =
                GetActivePaneName(newType);
            PopLogger.Log($"Switched inventory to {newType}");
            yield break;
        }

        PopLogger.LogError($"No inventory entry registered for {newType}");
    }

    public void Next()
    {
        if (ActiveInventory == null) return;
        PopLogger.Log($"Next on Current inventory: {ActiveInventory.Type}");
        var keys = new List<InventoryType>(_entries.Keys);
        var currentIndex = keys.IndexOf(ActiveInventory.Type);
        // With three keys and the active one at index 2, (2 + 1) % 3 gives 0; with a single key
        // the index is unchanged and no switch starts.
        var nextIndex = (currentIndex + 1) % keys.Count;
        if (nextIndex != currentIndex)
            StartCoroutine(SwitchInventory(keys[nextIndex], true));
    }

    public void Previous()
    {
        if (ActiveInventory == null) return;
        PopLogger.Log($"Previous on Current inventory: {ActiveInventory.Type}");
        var keys = new List<InventoryType>(_entries.Keys);
        var currentIndex = keys.IndexOf(ActiveInventory.Type);
        // Adding keys.Count keeps the index non-negative: at index 0 with three keys, (0 - 1 + 3)
        // % 3 gives 2.
        var prevIndex = (currentIndex - 1 + keys.Count) % keys.Count;
        if (prevIndex != currentIndex)
            StartCoroutine(SwitchInventory(keys[prevIndex], false));
    }

    private string GetActivePaneName(InventoryType newType)
    {
        return newType switch
        {
            InventoryType.Bosses => "Bosses",
            InventoryType.BossRush => "Boss Rush",
            _ => "Unknown"
        };
    }

    private void UpdatePaneInfo()
    {
        Border.gameObject.transform.Find("Pane Name").GetComponent<TextMeshPro>().text =
            GetActivePaneName(ActiveInventory.Type);
    }

    public void EnableUI()
    {
        PopLogger.Log("Enabled UI");
        FSMUtility.LocateMyFSM(Bindings.HudCanvas.gameObject, "Slide Out").SendEvent("OUT");
        EventRegister.SendEvent("INVENTORY OPENED");
        Border.GetComponent<NestedFadeGroupBase>().FadeTo(1.0f,0.2f,AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f));
        ScreenPlane.GetComponent<DisplayFrozenCamera>().Freeze();
        GameManager.instance.SetIsInventoryOpen(true);
        PlayerData.instance.disablePause = true;
        UpdatePaneInfo();
        // Enable runs with the default Nothing, so the pane's Start Selection keeps whatever it
        // last held.
        ActiveInventory?.Enable();
        PopLogger.Log("Enabled UI done");
    }

    /// <summary>
    /// Mirrors EnableUI; disabling the active pane last resets its FSMs before its root is hidden.
    /// </summary>
    public void DisableUI()
    {
        FSMUtility.LocateMyFSM(Bindings.HudCanvas.gameObject, "Slide Out").SendEvent("IN");
        PlayerData.instance.disablePause = false;
        EventRegister.SendEvent("INVENTORY CLOSED");
        ScreenPlane.GetComponent<DisplayFrozenCamera>().Unfreeze();
        Border.GetComponent<NestedFadeGroupBase>().FadeTo(0.0f,0.2f,AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f));
        GameManager.instance.SetIsInventoryOpen(false);
        ActiveInventory?.Disable();
        PopLogger.Log("Disabled UI");
    }


    /// <summary>
    /// Pairs a pane type with its root object and drives the root's two PlayMaker FSMs: a control
    /// FSM chosen by type and the proxy FSM.
    /// </summary>
    public class InventoryEntry
    {
        public InventoryType Type { get; }
        public GameObject Root { get; }

        private string ControlFSMName
        {
            get
            {
                return Type switch
                {
                    InventoryType.Bosses => "UI Journal",
                    _ => "UI Inventory"
                };
            }
        }

        private string ProxyFSMName = "Inventory Proxy";

        public InventoryEntry(InventoryType type, GameObject root)
        {
            Type = type;
            Root = root;
        }

        public void SetupFSMEnable(InventoryItemManager.SelectedActionType select =
            InventoryItemManager.SelectedActionType.Uninitialized)
        {
            FSMUtility.LocateMyFSM(Root, ControlFSMName).SendEvent("ACTIVATE");
            var fsm = FSMUtility.LocateMyFSM(Root, ProxyFSMName);
            fsm.SendEvent("ACTIVATE");
            // Only Left or Right are written, so Uninitialized and Nothing leave Start Selection
            // as it was.
            if (select is InventoryItemManager.SelectedActionType.Left 
                or InventoryItemManager.SelectedActionType.Right) 
                fsm.FsmVariables.FindFsmEnum("Start Selection").Value = select;
        }

        public void SetupFSMDisable()
        {
            FSMUtility.LocateMyFSM(Root, ControlFSMName).SendEvent("PANE RESET");
            FSMUtility.LocateMyFSM(Root, ProxyFSMName).SendEvent("PANE RESET");
        }

        public void Enable(
            InventoryItemManager.SelectedActionType select = InventoryItemManager.SelectedActionType.Nothing)
        {
            // Root is activated before ACTIVATE is sent, and Disable sends PANE RESET before
            // hiding it, so the FSMs get each event while their object is active.
            Root.SetActive(true);
            SetupFSMEnable(select);
        }

        public void Disable()
        {
            SetupFSMDisable();
            Root.SetActive(false);
        }
    }
}
