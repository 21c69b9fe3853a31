// Stand-in for the game's hunter's journal: its enemy records, the manager that holds them and the
// journal pane that lists the records the player has seen.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TeamCherry.Localization;
using UnityEngine;

public class EnemyJournalRecord : ScriptableObject
{
    public LocalisedString displayName;
    public bool isAlwaysUnlocked;
    public int kills;

    public bool IsVisible => isAlwaysUnlocked || kills > 0;
}

public class EnemyJournalManager : ManagerSingleton<EnemyJournalManager>
{
    public List<EnemyJournalRecord> records = new();

    public static List<EnemyJournalRecord> GetAllEnemies() => new(Instance.records);
}

public class JournalItemManager : InventoryItemManager
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public List<EnemyJournalRecord> GetItems() => EnemyJournalManager.GetAllEnemies().FindAll(x => x.IsVisible);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void SetDisplay(InventoryItemSelectable selectable)
    {
    }
}

public class JournalEntryItem : InventoryItemSelectableDirectional
{
    public EnemyJournalRecord Record;

    public string DisplayName => Record.displayName;
}
