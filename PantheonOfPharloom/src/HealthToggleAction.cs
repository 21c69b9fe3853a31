/*
 * Toggles Bindings.HealthBindings, using the child bound_overlay's visibility, found in Start, as
 * the on/off state: a shown overlay means restore, a hidden one means apply, each with its sound.
 * The overlay flips only after the shake, so a Toggle started during the shake still sees the old
 * state.
 */
using System.Collections;
using UnityEngine;

namespace PantheonOfPharloom;

internal class HealthToggleAction : ToggleAction
{
    private GameObject _boundOverlay;

    public override IEnumerator Toggle()
    {
        if (_boundOverlay.activeSelf)
        {
            Bindings.HealthBindings.RestoreBindings();
            AudioUtil.PlayUI(AudioUtil.UIBarbedBraceletUnequip, transform);
        }
        else
        {
            Bindings.HealthBindings.ApplyBindings();
            AudioUtil.PlayUI(AudioUtil.UIBarbedBraceletEquip, transform);
        }

        yield return AnimationUtil.Shake(gameObject, 0.1f, new Vector3(0.3f, 0f, 0f));
        _boundOverlay.SetActive(!_boundOverlay.activeSelf);
    }

    private void Start()
    {
        _boundOverlay = transform.Find("bound_overlay").gameObject;
    }
}
