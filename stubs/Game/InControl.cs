// Stand-in for the game's input: InControl's player actions, each bound to a key of the engine's
// Input, and the hero's action set the game's input handler holds.
using UnityEngine;

namespace InControl
{
    public class PlayerAction
    {
        private readonly KeyCode _key;
        private int _clearedFrame = -1;

        public PlayerAction(KeyCode key)
        {
            _key = key;
        }

        public bool WasPressed => Input.GetKeyDown(_key) && _clearedFrame != Time.frameCount;

        /// <summary>The press is not seen again in this frame.</summary>
        public void ClearInputState() => _clearedFrame = Time.frameCount;
    }
}

public class HeroActions
{
    public InControl.PlayerAction Jump = new(KeyCode.Z);
    public InControl.PlayerAction Dash = new(KeyCode.C);
    public InControl.PlayerAction MenuSubmit = new(KeyCode.Return);
    public InControl.PlayerAction MenuCancel = new(KeyCode.Escape);
    public InControl.PlayerAction Left = new(KeyCode.LeftArrow);
    public InControl.PlayerAction Right = new(KeyCode.RightArrow);
    public InControl.PlayerAction Up = new(KeyCode.UpArrow);
    public InControl.PlayerAction Down = new(KeyCode.DownArrow);
}

public class InputHandler
{
    public HeroActions inputActions = new();
}
