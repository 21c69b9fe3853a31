// Stand-in for the game's inventory panes: selectable items linked to their neighbours, the pane
// managers that list and show them, the cursor, the button prompts and the pane's decorations.
// Nothing is drawn: showing an item changes no picture.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GlobalEnums;
using TeamCherry.Localization;
using TMProOld;
using UnityEngine;

public class InventoryItemSelectable : MonoBehaviour
{
    public event Action<InventoryItemSelectable> OnSelected;
    public event Action<InventoryItemSelectable> OnDeselected;

    internal void SetSelected(bool selected) => (selected ? OnSelected : OnDeselected)?.Invoke(this);
}

/// <summary>Neighbours by direction: up, down, left, right.</summary>
public class InventoryItemSelectableDirectional : InventoryItemSelectable
{
    public InventoryItemSelectable[] Selectables = new InventoryItemSelectable[4];
    public SelectableList[] FallbackSelectables = new SelectableList[4];

    public class SelectableList
    {
        public List<InventoryItemSelectable> Selectables = new();
    }
}

public class InventoryItemManager : MonoBehaviour
{
    public enum SelectedActionType
    {
        Nothing,
        Uninitialized,
        Left,
        Right
    }

    public InventoryItemSelectable CurrentSelected { get; private set; }

    /// <summary>The cursor moves onto the item: the old one is left, the new one shown.</summary>
    public void SetSelected(InventoryItemSelectable selectable)
    {
        if (CurrentSelected != null) CurrentSelected.SetSelected(false);
        CurrentSelected = selectable;
        selectable.SetSelected(true);
        SetDisplay(selectable);
    }

    public virtual void SetDisplay(InventoryItemSelectable selectable)
    {
    }

    public void PlayMoveSound() =>
        GlobalSettings.Audio.InventorySelectionMoveSound.SpawnAndPlayOneShot(GlobalSettings.Audio.DefaultUIAudioSourcePrefab, transform.position);
}

public class InventoryItemCollectableManager : InventoryItemManager
{
    public InventoryItemCollectable templateItem;
    public InventoryItemSelectable[] rightMostSelectables = [];

    [MethodImpl(MethodImplOptions.NoInlining)]
    public List<CollectableItem> GetItems() => CollectableItemManager.Instance.masterList.FindAll(x => x.collected);
}

public class InventoryItemCollectable : InventoryItemSelectableDirectional
{
    public CollectableItem Item;
    public InventoryItemExtraDescription extraDesc;
    public InventoryItemButtonPromptDisplayList buttonPromptDisplay;

    public void UpdateItemDisplay()
    {
        var icon = GetComponent<SpriteRenderer>();
        if (icon != null && Item != null) icon.sprite = Item.GetIcon();
    }
}

public class InventoryItemNail : InventoryItemSelectableDirectional
{
    public DisplayState[] displayStates = [];

    public class DisplayState
    {
        public GameObject DisplayObject;
    }

    /// <summary>Shows the needle of the player's upgrade level and hides the others.</summary>
    public void UpdateState()
    {
        for (var i = 0; i < displayStates.Length; i++)
            displayStates[i].DisplayObject.SetActive(i == PlayerData.instance.nailUpgrades);
    }
}

public class InventoryItemParent : InventoryItemSelectableDirectional
{
}

public class InventoryItemSpoolPieces : InventoryItemSelectableDirectional
{
}

public class InventoryItemMainQuest : InventoryItemSelectableDirectional
{
}

/// <summary>The extra description an item shows once it has been spawned under its section.</summary>
public class InventoryItemExtraDescription : MonoBehaviour
{
    public static readonly Dictionary<GameObject, GameObject> _spawnedExtraDescriptions = new();

    public GameObject extraDescPrefab;
    public Transform descSectionParent;

    public GameObject ExtraDescPrefab
    {
        get => extraDescPrefab;
        set => extraDescPrefab = value;
    }

    private void Start()
    {
        if (extraDescPrefab != null && !_spawnedExtraDescriptions.ContainsKey(extraDescPrefab))
            _spawnedExtraDescriptions[extraDescPrefab] = Instantiate(extraDescPrefab, descSectionParent);
    }
}

public class InventoryItemButtonPromptData
{
    public HeroActionButton Action;
    public LocalisedString ResponseText;
    public LocalisedString UseText;
    public bool IsMenuButton;
}

public class InventoryItemButtonPrompt : MonoBehaviour
{
    public string hasSeenPdBool;
    public PlayerDataTest appearCondition;
    public InventoryItemButtonPromptData data;
    public InventoryItemButtonPromptDisplayList display;
}

public class InventoryItemComboButtonPrompt : MonoBehaviour
{
}

public class InventoryItemButtonPromptDisplayList : MonoBehaviour
{
    public InventoryItemComboButtonPromptDisplay promptTemplateCombo;
}

public class InventoryItemComboButtonPromptDisplay : MonoBehaviour
{
    public GameObject parentWithModifier;
    public GameObject parentWithoutModifier;
    public GameObject modifierUp;
    public GameObject modifierDown;
    public GameObject modifierHoldPrompt;
    public ActionButtonIcon actionButtonWithModifier;
    public ActionButtonIcon actionButtonWithoutModifier;
    public TextMeshPro promptText;
}

public class ActionButtonIcon : MonoBehaviour
{
    public HeroActionButton action;

    public void SetAction(HeroActionButton action) => this.action = action;
}

public abstract class Platform
{
    public enum MenuActions
    {
        Confirm,
        Back
    }
}

public class MenuButtonIcon : MonoBehaviour
{
    public Platform.MenuActions menuAction;
}

public class InventoryCursor : MonoBehaviour
{
    public Transform currentTarget { get; private set; }

    public void SetTarget(Transform target)
    {
        currentTarget = target;
        ResetClampedPos();
    }

    /// <summary>Puts the cursor back onto its target.</summary>
    public void ResetClampedPos()
    {
        if (currentTarget != null) transform.position = currentTarget.position;
    }
}

/// <summary>A row of icons, one per step up to the maximum, the first current ones shown.</summary>
public class IconCounter : MonoBehaviour
{
    public int MaxComplete { get; private set; }
    public int Current { get; private set; }
    public Color Color { get; private set; } = Color.white;

    public void SetMaxComplete(int value) => MaxComplete = value;

    public void SetCurrent(int value) => Current = value;

    public void SetColor(Color color) => Color = color;

    public void UpdateStates()
    {
        for (var i = 0; i < transform.childCount; i++)
            transform.GetChild(i).gameObject.SetActive(i < Current && i < MaxComplete);
    }
}

/// <summary>Sets its active children round a circle, starting at the top.</summary>
public class RadialLayoutUI : MonoBehaviour
{
    public float radius = 2f;
    public bool counterClockwise;

    public void UpdatePositions()
    {
        var children = new List<Transform>();
        foreach (Transform child in transform)
            if (child.gameObject.activeSelf) children.Add(child);
        for (var i = 0; i < children.Count; i++)
        {
            var angle = MathF.PI / 2 + (counterClockwise ? 1 : -1) * 2 * MathF.PI * i / children.Count;
            children[i].localPosition = new Vector3(radius * MathF.Cos(angle), radius * MathF.Sin(angle), 0f);
        }
    }
}

/// <summary>The still picture of the game behind the open inventory.</summary>
public class DisplayFrozenCamera : MonoBehaviour
{
    public bool IsFrozen { get; private set; }

    public void Freeze() => IsFrozen = true;

    public void Unfreeze() => IsFrozen = false;
}

/// <summary>Fulfilled when it has no groups, or when every bool of one group is set.</summary>
public class PlayerDataTest
{
    public TestGroup[] TestGroups = [];

    public bool IsFulfilled => TestGroups.Length == 0 || Array.Exists(TestGroups, g => Array.TrueForAll(g.boolNames, PlayerData.instance.GetBool));

    public class TestGroup
    {
        public string[] boolNames = [];
    }
}

public class PlayerDataTestResponse : MonoBehaviour
{
}
