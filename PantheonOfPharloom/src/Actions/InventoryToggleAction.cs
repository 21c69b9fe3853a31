/*
 * PlayMaker state action that, on entering, steps the given inventory controller back for Left or
 * forward for Right, exactly once, then finishes.
 */
using HutongGames.PlayMaker;

namespace PantheonOfPharloom.Actions;

public class InventoryToggleAction : FsmStateAction
{
    private readonly InventoryUIController _controller;
    private readonly MoveDirection        _direction;

    public InventoryToggleAction(InventoryUIController controller, MoveDirection direction)
    {
        _controller = controller;
        _direction  = direction;
    }

    public enum MoveDirection
    {
        Left,
        Right,
    }

    public override void OnEnter()
    {
        if (_direction == MoveDirection.Left)
        {
            _controller.Previous();
        }
        else
        {
            _controller.Next();
        }

        // Finishing at once lets the FSM leave this state after the single step.
        Finish();
    }
}
