/*
 * While the boss rush disallows UI, this shows a "Disabled Overlay" and turns off the "Inventory
 * Proxy" FSM whenever the inventory is enabled, and undoes both when it is disabled.
 */
using InControl;
using TMProOld;
using UnityEngine;

namespace PantheonOfPharloom;

internal class DisableInventory : MonoBehaviour
{
    private GameObject _msg;
    private TextMeshPro _displayText;
    private PlayMakerFSM _inventoryProxy;

    private void Awake()
    {
        _msg = transform.Find("Disabled Overlay").gameObject;
        _displayText = _msg.transform.Find("Text").GetComponent<TextMeshPro>();
        _inventoryProxy = FSMUtility.LocateMyFSM(gameObject, "Inventory Proxy");
    }

    private void OnEnable()
    {
        // Unity calls Awake before OnEnable, so the cached overlay and FSM are ready here.
        if (!BossRushController.Instance.AllowUI)
        {
           _msg.SetActive(true);
           _inventoryProxy.enabled = false;
        }
    }

    private void OnDisable()
    {
        _inventoryProxy.enabled = true;
        _msg.SetActive(false);
    }
}
