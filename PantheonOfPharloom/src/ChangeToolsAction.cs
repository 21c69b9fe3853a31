/*
 * Toggle steps the tool kit upgrade level and Extra steps the tool pouch level, each wrapping
 * below five. Both then play a shared effect that shakes the item, redraws it and refreshes the
 * description objects. Start must run first. It looks up the extra description already spawned for
 * this item's prefab in a static table and raises it. It hooks that description to the item's
 * select and deselect events and finds the manager's "Description Pane" for the refresh.
 */
using System.Collections;
using UnityEngine;


namespace PantheonOfPharloom;

internal class ChangeToolsAction : ToggleAction
{
    private InventoryItemCollectable _inventoryItemCollectable;
    private InventoryItemExtraDescription _desc;
    private GameObject _desc_go;
    public bool ready = false;
    private GameObject _descPane;
    private readonly int MAX_UPGRADES = 5;

    IEnumerator DoUpdateEffect()
    {
        yield return AnimationUtil.Shake(gameObject, 0.1f, new (0.3f, 0, 0));
        _inventoryItemCollectable.UpdateItemDisplay();

        // Turning the description and pane off and then on runs their Unity disable and enable
        // handlers again, so they redraw with the new upgrade level.
        var desc = _desc_go;
        if (desc != null)
        {
            desc.SetActive(false);
        }
        if (desc != null)
        {
            desc.SetActive(true);
        }
        _descPane.SetActive(false);
        _descPane.SetActive(true);
    }

    public override IEnumerator Toggle() 
    {
        int cur = PlayerData.instance.ToolKitUpgrades;
        // With MAX_UPGRADES of 5, a level of 4 wraps to 0.
        int next = (cur+1) % MAX_UPGRADES;
        PopLogger.Log($"{cur} -> {next}");
        PlayerData.instance.ToolKitUpgrades = next;
        yield return DoUpdateEffect();
    }


    public override IEnumerator Extra() 
    {
        int cur = PlayerData.instance.ToolPouchUpgrades;
        int next = (cur + 1) % MAX_UPGRADES;
        PopLogger.Log($"{cur} -> {next}");
        PlayerData.instance.ToolPouchUpgrades = next;
        yield return DoUpdateEffect();
    }

    private void Start()
    {
        _inventoryItemCollectable = gameObject.GetComponent<InventoryItemCollectable>();
        _desc = gameObject.GetComponent<InventoryItemExtraDescription>();
        PopLogger.Log(_desc.extraDescPrefab);
        PopLogger.Log(_desc.descSectionParent);
        // The lookup is keyed by the prefab, so an item whose description was never spawned keeps
        // _desc_go null, and every later use checks for that.
        if (InventoryItemExtraDescription._spawnedExtraDescriptions.TryGetValue(_desc.ExtraDescPrefab, out var spawned))
        {
            spawned.transform.position += new Vector3(0, 3, 0);
            this._desc_go = spawned;
        }
        // Like the deselect handler below, the selection handler skips a description not found here.
        _inventoryItemCollectable.OnSelected += (_) =>
        {
            var desc = _desc_go;
            if (desc != null)
            {
                desc.SetActive(true);
            }
        };
        _inventoryItemCollectable.OnDeselected += (_) =>
        {
            var desc = _desc_go;
            if (desc != null)
            {
                desc.SetActive(false);
            }
        };

        // GetComponentInParent requires the item to sit below an InventoryItemCollectableManager,
        // and the pane must be a direct child of it.
        var t = gameObject.GetComponentInParent<InventoryItemCollectableManager>().transform.Find("Description Pane");
        _descPane = t != null ? t.gameObject : null;
    }
}
