/*
 * Answers per-frame camera movement questions from an input context: each method returns true when
 * any of its bindings is held. It checks a keyboard key or the right mouse button first, and then,
 * for four of the methods, a left-stick direction. The methods are independent of each other, so
 * opposite directions can both report true in the same frame.
 */
using Microsoft.Xna.Framework.Input;

namespace TalneTix.GameFramework
{
    public class DebugCameraInputTranslator
    {
        #region CONSTRUCTION
        public DebugCameraInputTranslator(InputContext context)
        {
            m_Context = context;
        }
        #endregion //CONSTRUCTION
        #region INTERFACE
        public bool IsMoveBackward()
        {
            if (m_Context.IsDown(Keys.LeftControl))
            {
                return true;
            }

            if (m_Context.IsDown(Buttons.LeftThumbstickDown))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Vertical movement has keyboard bindings only, so no gamepad input moves the camera up or
        /// down.
        /// </summary>
        public bool IsMoveDown()
        {
            if (m_Context.IsDown(Keys.S))
            {
                return true;
            }

            return false;
        }

        public bool IsMoveForward()
        {
            // Reads the right mouse button from CurrentMouseState directly rather than through
            // IsDown, so forward stays true on every frame the button is held.
            if (m_Context.CurrentMouseState.RightButton == ButtonState.Pressed)
            {
                return true;
            }

            if (m_Context.IsDown(Buttons.LeftThumbstickUp))
            {
                return true;
            }

            return false;
        }

        public bool IsMoveUp()
        {
            if (m_Context.IsDown(Keys.A))
            {
                return true;
            }
            return false;
        }

        public bool IsStrafeLeft()
        {
            if (m_Context.IsDown(Keys.Z))
            {
                return true;
            }

            if (m_Context.IsDown(Buttons.LeftThumbstickLeft))
            {
                return true;
            }

            return false;
        }

        public bool IsStrafeRight()
        {
            if (m_Context.IsDown(Keys.X))
            {
                return true;
            }

            if (m_Context.IsDown(Buttons.LeftThumbstickRight))
            {
                return true;
            }

            return false;
        }
        #endregion //INTERFACE
        #region MEMBERS
        private InputContext m_Context;
        #endregion //MEMBERS
    }
}
