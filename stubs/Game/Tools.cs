// Stand-in for the game's tools and crests: the tool and crest assets, the manager that holds them
// and equips crests, the player's saved tool amounts and equipped slots, and the singleton base of
// the game's managers.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>A manager of the game, found through the one instance that woke last.</summary>
public class ManagerSingleton<T> : MonoBehaviour where T : ManagerSingleton<T>
{
    public static T Instance { get; private set; }

    protected virtual void Awake() => Instance = (T)this;
}

/// <summary>Saved data by item name; a name never set gives the default.</summary>
public class NamedData<T>
{
    private readonly Dictionary<string, T> _data = new();

    public T GetData(string itemName) => _data.GetValueOrDefault(itemName);

    public void SetData(string itemName, T data) => _data[itemName] = data;

    public IEnumerable<string> GetValidNames() => _data.Keys;
}

public enum ToolItemType
{
    Red,
    Blue,
    Yellow,
    Skill
}

public class ToolItem : ScriptableObject
{
    public ToolItemType type;

    public int MaxAmount;

    public bool IsEquipped { get; set; }
}

public class ToolCrest : ScriptableObject
{
}

public class ToolItemsData : NamedData<ToolItemsData.Data>
{
    public struct Data
    {
        public int AmountLeft;
    }
}

public class ToolCrestsData : NamedData<ToolCrestsData.Data>
{
    public struct Data
    {
        public List<SlotData> Slots;
    }

    public struct SlotData
    {
        public string EquippedTool;
    }
}

public class ToolItemManager : ManagerSingleton<ToolItemManager>
{
    public List<ToolCrest> crestList = new();
    public List<ToolItem> toolItems = new();

    public static List<ToolCrest> GetAllCrests() => Instance.crestList;

    public static ToolItem GetToolByName(string itemName) => Instance.toolItems.Find(x => x.name == itemName);

    /// <summary>Whether a tool was short of its max; with doReplenish every tool is filled.</summary>
    public static bool TryReplenishTools(bool doReplenish)
    {
        var tools = PlayerData.instance.Tools;
        var anyShort = Instance.toolItems.Any(t => tools.GetData(t.name).AmountLeft < t.MaxAmount);
        if (doReplenish)
            foreach (var tool in Instance.toolItems)
                tools.SetData(tool.name, new ToolItemsData.Data { AmountLeft = tool.MaxAmount });
        return anyShort;
    }

    /// <summary>Fills the crest's slots, in order, with the named tools ("" or null for none).</summary>
    public static void SetEquippedTools(string crestId, List<string> equippedTools) =>
        PlayerData.instance.ToolEquips.SetData(crestId, new ToolCrestsData.Data
        {
            Slots = equippedTools.Select(x => new ToolCrestsData.SlotData { EquippedTool = x }).ToList()
        });

    /// <summary>Makes the crest the current one, the old one the previous; removeTools empties its slots.</summary>
    public static void AutoEquip(ToolCrest crest, bool markTemp, bool removeTools)
    {
        var data = PlayerData.instance;
        data.PreviousCrestID = data.CurrentCrestID;
        data.CurrentCrestID = crest.name;
        if (removeTools)
            SetEquippedTools(crest.name, (data.ToolEquips.GetData(crest.name).Slots ?? []).Select(x => "").ToList());
    }
}
