/*
 * Helpers for switching crests and for stripping and restoring equipped tools.
 * ChangeWithHudEffects equips a crest by name with instant HUD frame updates. Cursed and Restore
 * build on it to switch to the cursed crest and back. RemoveAllTools and RestoreAllTools are a
 * pair: the first clears the tools on every crest except those the predicate skips and returns
 * what each slot held. The second puts those tools back, and should be given the same predicate.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PantheonOfPharloom;

public static class CrestUtil
{
    public static void ChangeWithHudEffects(string name, bool removeTools = false)
    {
        // The flag is set only around AutoEquip and cleared right after, so only this crest change
        // skips the HUD frame animation.
        BindOrbHudFrame.ForceNextInstant = true;
        // attune the crest
        ToolItemManager.AutoEquip(ManagerSingleton<ToolItemManager>.Instance.crestList.First(x => x.name == name), true, removeTools);
        BindOrbHudFrame.ForceNextInstant = false;
    }

    private static string _previousCrest;

    public static void Cursed()
    {
        // The current crest ID is saved before the switch overwrites it.
        _previousCrest = PlayerData.instance.CurrentCrestID;
        ChangeWithHudEffects(GlobalSettings.Gameplay.CursedCrest.name);
    }

    public static void Restore()
    {
        ChangeWithHudEffects(PlayerData.instance.PreviousCrestID);
    }

    /// <summary>
    /// The returned map lists each crest's original slot contents in order, with an empty string
    /// for an empty slot, including tools that were kept. For example, slots [A (skipped type), B,
    /// empty] become [A, "", ""] and record [A, B, ""].
    /// </summary>
    public static Dictionary<string, List<string>> RemoveAllTools(Func<ToolItemType, bool> skip)
    {
        var removedTools = new Dictionary<string, List<string>>();
        foreach (var crest in ToolItemManager.GetAllCrests())
        {
            if (crest == null)
                continue;

            var currentCrest = PlayerData.instance.ToolEquips.GetData(crest.name).Slots;
            
            if (currentCrest != null)
            {
                removedTools[crest.name] = new List<string>();
                var emptySlots = new List<string>();
                PopLogger.Log("Slots: " + crest.name + ", " + string.Join(", ", currentCrest.Select(x => x.EquippedTool ?? "Empty tool")));
                foreach (var item in currentCrest)
                {
                    var tool = ToolItemManager.GetToolByName(item.EquippedTool);
                    // Slots with no known tool also fall into this branch, but tool?.name gives an
                    // empty string, so they stay empty. Only tools of a skipped type keep their
                    // name.
                    if (tool == null || skip(tool.type))
                    {
                        // keep this
                        emptySlots.Add(tool?.name ?? string.Empty);
                    }
                    else
                    {
                        emptySlots.Add(string.Empty);
                    }
                    removedTools[crest.name].Add(tool?.name ?? string.Empty);
                }
                PopLogger.Log(string.Format(
                    "New info for crest: {0}, {1}, {2}", 
                    crest.name, emptySlots.Count, string.Join(", ", emptySlots)));
                ToolItemManager.SetEquippedTools(crest.name, emptySlots);
            }
        }
        return removedTools;
    }

    /// <summary>
    /// For each crest in the map, the current slots are walked by index. A saved tool is written
    /// back only if it resolves to a known tool whose type is not skipped.
    /// </summary>
    public static void RestoreAllTools(Dictionary<string, List<string>> removedTools, Func<ToolItemType, bool> skip)
    {
        foreach (var crest in ToolItemManager.GetAllCrests())
        {
            if (crest == null) 
                continue;
            
            if (!removedTools.ContainsKey(crest.name))
                continue;

            var toRestore = removedTools[crest.name];
            var slots = new List<string>();
            var data = PlayerData.instance.ToolEquips.GetData(crest.name).Slots;
            if (data.Count != toRestore.Count)
            {
                PopLogger.LogError($"Tool equip data doesn't match..");
            }

            for (int i = 0; i < data.Count; i++)
            {
                var d = data[i];
                var at_i = ToolItemManager.GetToolByName(toRestore[i]);

                // A saved empty slot or unknown name keeps whatever is equipped now, and so do
                // skipped types, because RemoveAllTools left them in place.
                if (at_i == null)
                {
                    slots.Add(d.EquippedTool);
                }
                else if (skip(at_i.type))
                {
                    slots.Add(d.EquippedTool);
                }
                else
                {
                    slots.Add(at_i.name);
                }
            }

            PopLogger.Log($"New info for {crest.name}: " + string.Join(", ", slots));
            ToolItemManager.SetEquippedTools(crest.name, slots);
        }
    }
}
