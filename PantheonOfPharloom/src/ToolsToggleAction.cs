using System.Collections;
using UnityEngine;

namespace PantheonOfPharloom;

/// <summary>
/// Toggle component for tool bindings that treats its child bound_overlay's visibility as the
/// on/off state, plays an equip or unequip sound, and shakes before flipping the overlay.
/// </summary>
internal class ToolsToggleAction : ToggleAction
{
    private GameObject _boundOverlay;

    public override IEnumerator Toggle()
    {
        if (_boundOverlay.activeSelf)
        {
            Bindings.ToolBindings.RestoreBindings();
            AudioUtil.PlayUI(AudioUtil.UIBarbedBraceletUnequip, transform);
        }
        else
        {
            Bindings.ToolBindings.ApplyBindings();
            AudioUtil.PlayUI(AudioUtil.UIBarbedBraceletEquip, transform);
        }

        yield return AnimationUtil.Shake(gameObject, 0.1f, new Vector3(0.3f, 0f, 0f));
        // The overlay flips only after the shake, keeping it the state record.
        _boundOverlay.SetActive(!_boundOverlay.activeSelf);
    }

    private void Start()
    {
        // Toggle needs Start to have run first, or the overlay is null.
        _boundOverlay = transform.Find("bound_overlay").gameObject;
    }
}
