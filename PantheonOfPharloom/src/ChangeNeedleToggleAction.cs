/*
 * Lets one inventory item drive two effects. Extra steps the needle upgrade level through five
 * values and slides its display from the old look to the new one. Toggle switches the needle
 * bindings on or off, and a child overlay tracks which of the two is in force. Start caches the
 * overlay and the needle component, so it must run before either coroutine.
 */
using System.Collections;
using UnityEngine;

namespace PantheonOfPharloom;

internal class ChangeNeedleToggleAction : ToggleAction
{
    private const int TOTAL_NAILS = 5;
    private InventoryItemNail inventoryItemNail;
    private InventoryItemCollectableManager manager;
    private GameObject _boundOverlay;

    public override IEnumerator Extra()
    {
        int cur = PlayerData.instance.nailUpgrades;
        // The upgrade level wraps, so 4 goes to 0 rather than 5.
        int next = (cur + 1) % TOTAL_NAILS;

        PlayerData.instance.nailUpgrades = next;

        // The display states are read by index with cur and next, so they must cover levels 0 to
        // 4.
        var arr = inventoryItemNail.displayStates;

        GameObject l = arr[cur].DisplayObject;
        GameObject r = arr[next].DisplayObject;

        AudioUtil.PlayUI(GlobalSettings.Audio.InventorySelectionMoveSound, transform);

        yield return AnimationUtil.TweenHorizontal(l, r, true, 0.2f);
        inventoryItemNail.UpdateState();
    }

    public override IEnumerator Toggle()
    {
        if (_boundOverlay.activeSelf)
        {
            Bindings.NailBindings.RestoreBindings();
            AudioUtil.PlayUI(AudioUtil.UIBarbedBraceletUnequip, transform);
        }
        else
        {
            Bindings.NailBindings.ApplyBindings();
            AudioUtil.PlayUI(AudioUtil.UIBarbedBraceletEquip, transform);
        }
        yield return AnimationUtil.Shake(gameObject, 0.1f, new (0.3f, 0, 0));
        // The overlay is flipped only after the shake, so its active state records whether the
        // bindings are now applied.
        _boundOverlay.SetActive(!_boundOverlay.activeSelf);
    }

    void Start()
    {
        var t = transform.Find("bound_overlay");
        _boundOverlay = t != null ? t.gameObject : null;
        PopLogger.Log("trying to find nail");
        inventoryItemNail = gameObject.GetComponent<InventoryItemNail>();
        PopLogger.Log($"{inventoryItemNail} to find nail");
        manager = gameObject.GetComponentInParent<InventoryItemCollectableManager>();
    }
}
