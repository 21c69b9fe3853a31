// Stand-in for the game's collectable items: plain items, items whose look follows a list of
// states, and the manager that holds them all.
using System;
using System.Collections.Generic;
using TeamCherry.Localization;
using UnityEngine;

public abstract class CollectableItem : ScriptableObject
{
    public bool collected;
    public UseResponse[] useResponses = [];
    public GameObject customInventoryDisplay;
    public GameObject extraDescriptionSection;

    public GameObject ExtraDescriptionSection => extraDescriptionSection;

    public abstract Sprite GetIcon();

    public abstract string GetDisplayName();

    public abstract string GetDescription();

    public class UseResponse
    {
    }
}

public class CollectableItemBasic : CollectableItem
{
    public Sprite icon;
    public LocalisedString displayName;
    public LocalisedString description;

    public override Sprite GetIcon() => icon;

    public override string GetDisplayName() => displayName;

    public override string GetDescription() => description;
}

/// <summary>Looks like the last of its states whose test is fulfilled, else the first.</summary>
public class CollectableItemStates : CollectableItem
{
    public State[] states = [];

    private State Current => Array.FindLast(states, x => x.Test.IsFulfilled) ?? states[0];

    public override Sprite GetIcon() => Current.Icon;

    public override string GetDisplayName() => Current.DisplayName;

    public override string GetDescription() => Current.Description;

    public class State
    {
        public Sprite Icon;
        public LocalisedString DisplayName;
        public LocalisedString Description;
        public PlayerDataTest Test = new();
    }
}

public class CollectableItemManager : ManagerSingleton<CollectableItemManager>
{
    public List<CollectableItem> masterList = new();

    public static CollectableItem GetItemByName(string itemName) => Instance.masterList.Find(x => x.name == itemName);
}
