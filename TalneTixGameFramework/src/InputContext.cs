using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// The keyboard, mouse and pad states of this frame and the last one. A single press is a
    /// key or button that is down now and was up last frame.
    /// </summary>
    public class InputContext
    {
        public InputContext()
        {
            CurrentGamePadStates = new GamePadState[PAD_COUNT];
            m_LastGamePadStates = new GamePadState[PAD_COUNT];
        }

        #region Public Properties

        public MouseState CurrentMouseState { get; private set; }

        /// <summary>
        /// Indexed by PlayerIndex.
        /// </summary>
        public GamePadState[] CurrentGamePadStates { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Makes the given states this frame's; the current ones become last frame's.
        /// </summary>
        public void Update(KeyboardState keyboard, MouseState mouse, GamePadState[] gamePads)
        {
            m_LastKeyboardState = m_CurrentKeyboardState;
            m_CurrentKeyboardState = keyboard;
            CurrentMouseState = mouse;
            for (int i = 0; i < PAD_COUNT; i++)
            {
                m_LastGamePadStates[i] = CurrentGamePadStates[i];
                CurrentGamePadStates[i] = gamePads[i];
            }
        }

        public bool IsDown(Keys key)
        {
            return m_CurrentKeyboardState.IsKeyDown(key);
        }

        /// <summary>
        /// True if the button is down on any pad.
        /// </summary>
        public bool IsDown(Buttons button)
        {
            return WhosPressing(button) != null;
        }

        public bool IsSinglePress(Keys key)
        {
            return m_CurrentKeyboardState.IsKeyDown(key) && m_LastKeyboardState.IsKeyUp(key);
        }

        /// <summary>
        /// True if the button was just pressed on any pad.
        /// </summary>
        public bool IsSinglePress(Buttons button)
        {
            return IsSinglePress(button, null);
        }

        /// <summary>
        /// True if the button was just pressed on the player's pad, or on any pad for null.
        /// </summary>
        public bool IsSinglePress(Buttons button, PlayerIndex? player)
        {
            for (int i = 0; i < PAD_COUNT; i++)
            {
                if ((player == null || (int)player.Value == i) &&
                    CurrentGamePadStates[i].IsButtonDown(button) && m_LastGamePadStates[i].IsButtonUp(button))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The first player whose pad holds the button down, or null.
        /// </summary>
        public PlayerIndex? WhosPressing(Buttons button)
        {
            for (int i = 0; i < PAD_COUNT; i++)
            {
                if (CurrentGamePadStates[i].IsButtonDown(button))
                {
                    return (PlayerIndex)i;
                }
            }
            return null;
        }

        #endregion

        #region Private Fields

        private const int PAD_COUNT = 4;

        private KeyboardState m_CurrentKeyboardState;
        private KeyboardState m_LastKeyboardState;
        private GamePadState[] m_LastGamePadStates;

        #endregion
    }
}
