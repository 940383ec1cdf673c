using System;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Receives the frame's input before the updates, while active and while its owner hangs
    /// under the game's root.
    /// </summary>
    public class InputHandlerComponent : FrameworkComponent
    {
        public InputHandlerComponent()
        {
            IsActive = true;
        }

        public InputHandlerComponent(Action<InputContext> handleInput)
            : this()
        {
            HandleInput = handleInput;
        }

        public Action<InputContext> HandleInput;

        public bool IsActive { get; set; }
    }
}
