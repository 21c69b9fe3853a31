/*
 * Loads the boss order for each of three acts from text files under the plugin's boss_list folder,
 * and falls back to built-in lists when a file can't be used. The names are then turned into
 * encounters. Initialize must run before any of the Encounters methods, because the name arrays
 * stay null until it does. Initialize also builds the full run by joining the three acts with a
 * "Bench" entry between each. The Encounters methods look up every name in BossRegistry and use a
 * "(Void)" variant when one is asked for and registered.
 */
using HutongGames.PlayMaker.Actions;
using System.Linq;
using System;
using System.IO;
using BepInEx;

namespace PantheonOfPharloom;

public static class BossLists
{
    // source of truth after loading edits or falling back to defaults.
    private static string[] PharloomBosses;
    private static string[] CitadelBosses;
    private static string[] AbyssBosses;
    private static string[] SilksongBosses;


    // directories for txt editing
    private static readonly string BossListsDir = Paths.PluginPath + "/PantheonOfPharloom/boss_list";

    // fallback defaults
    private static readonly string[] _defaultPharloomBosses = [
        "Moss Mother", "Skull Tyrant", "Bell Beast", "Savage Beastfly", "Fourth Chorus", "Fire Lace", "Bench",
        "Double Conchfly", "Moorwing", "Sister Splinter", "Widow", "Phantom", "Last Judge"];
    private static readonly string[] _defaultCitadelBosses = [
        "Garmond and Zaza", "Cogwork Dancers", "Trobbio", "Chef Lugoli", "Broodmother", "Groal", "Bench",
        "Moss Mother 2", "Single Conchfly", "Zango", "Voltvyrm", "Savage Beastfly 2", "Shakra", "Bench",
        "Father of Flame", "Signis & Gron", "Second Sentinel", "Unravelled", "Flower Lace", "First Sinner"];
    private static readonly string[] _defaultAbyssBosses = [
        "Bell Eater", "Crawfather", "Gurr", "Lost Garmond", "Pinstress", "Watcher", "Tormented Trobbio", "Bench",
        "Palestag", "Clover Dancer", "Seth", "Nyleth", "Khann", "Kramelita", "Bench",
        "Grandmother", "Lost Lace"];

    // call at some point after setup
    public static void Initialize()
    {
        // load data from external source files
        PharloomBosses = LoadBossList("act1.txt", _defaultPharloomBosses);
        CitadelBosses = LoadBossList("act2.txt", _defaultCitadelBosses);
        AbyssBosses = LoadBossList("act3.txt", _defaultAbyssBosses);
        // update the silkong boss list
        SilksongBosses = [.. PharloomBosses, "Bench", .. CitadelBosses, "Bench", .. AbyssBosses];
    }

    /// <summary>
    /// With is_void set, "Widow" is first tried as "Widow (Void)". If is_void is false or no such
    /// entry exists, the plain name is read with the registry's indexer.
    /// </summary>
    private static Encounter GetEncounterByName(string name, bool is_void)
    {
        if (is_void && BossRegistry.EncounterByName.TryGetValue(name + " (Void)", out Encounter v_encounter))
        {
            return v_encounter;
        }
        return BossRegistry.EncounterByName[name];
    }

    /// <summary>
    /// Returns fallback when the file is missing, reading it throws, or no line survives filtering.
    /// Lines are trimmed, and blank lines and lines starting with # are dropped.
    /// </summary>
    private static string[] LoadBossList(string fileName, string[] fallback)
    {
        string path = Path.Combine(BossListsDir, fileName);
        PopLogger.Log("trying to find file path: " + path);

        if (!File.Exists(path))
            return fallback;

        try
        {
            string[] result = File.ReadAllLines(path)
                .Select(l => l.Trim())
                .Where(l => !string.IsNullOrEmpty(l) && !l.StartsWith("#"))
                .ToArray();

            // A file holding only comment lines yields an empty array, which also falls back to
            // the defaults.
            return result.Length > 0 ? result : fallback;
        }
        catch
        {
            return fallback;
        }
    }

    /// <summary>
    /// Each call builds a new array in list order, so a repeated name such as "Bench" appears once
    /// per occurrence.
    /// </summary>
    public static Encounter[] PharloomEncounters(bool is_void) => PharloomBosses.Select(x => GetEncounterByName(x, is_void)).ToArray();
    public static Encounter[] CitadelEncounters(bool is_void) => CitadelBosses.Select(x => GetEncounterByName(x, is_void)).ToArray();
    public static Encounter[] AbyssEncounters(bool is_void) => AbyssBosses.Select(x => GetEncounterByName(x, is_void)).ToArray();
    public static Encounter[] SilksongEncounters(bool is_void) => SilksongBosses.Select(x => GetEncounterByName(x, is_void)).ToArray();
}
