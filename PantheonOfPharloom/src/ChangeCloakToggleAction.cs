/*
 * Cycles the player's umbrella and double-jump flags through three set stages each time the item
 * is toggled, then shakes the item and redraws its inventory display.
 */
using System.Collections;

namespace PantheonOfPharloom;

internal class ChangeCloakToggleAction : ToggleAction
{
    /// <summary>
    /// Stages run in array order and wrap. A pair not in the array, such as (false, true), makes
    /// IndexOf return -1, so (−1 + 1) % 3 = 0 and the next stage is (false, false).
    /// </summary>
    private readonly (bool, bool)[] _states = { (false, false), (true, false), (true, true) };
    private InventoryItemCollectable _inventoryItemCollectable;

    private (bool, bool) CurrentState => (PlayerData.instance.hasBrolly, PlayerData.instance.hasDoubleJump);
    private bool IsDisabled => !CurrentState.Item1 && !CurrentState.Item2;

    private void AssignNewState((bool, bool) state)
    {
        PlayerData.instance.hasBrolly = state.Item1;
        PlayerData.instance.hasDoubleJump = state.Item2;
    }

    public override IEnumerator Toggle()
    {
        int index = System.Array.IndexOf(_states, CurrentState);
        var next = _states[(index + 1) % _states.Length];

        PopLogger.Log($"{index} -> {next}");
        AssignNewState(next);

        yield return AnimationUtil.Shake(gameObject, 0.1f, new (0.3f, 0, 0));

        _inventoryItemCollectable.UpdateItemDisplay();
    }

    void Start()
    {
        _inventoryItemCollectable = gameObject.GetComponent<InventoryItemCollectable>();
    }
}
