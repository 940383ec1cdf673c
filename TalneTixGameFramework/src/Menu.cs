using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// A list of menu items with one selected. While the menu is on and its screen is on top and
    /// fully on, Up/Down (DPad, left stick) move the selection, Left/Right go to the selected
    /// item (or move along a row when there are several columns), Enter/Space/A click the
    /// selected item and Escape/B call OnMenuBack. The items hang under ItemRoot.
    /// </summary>
    public class Menu : GameObject
    {
        public Menu(GameObject parent)
            : base("Menu", parent)
        {
            ItemRoot = new GameObject("MenuItems", this);
            AddComponent(new InputHandlerComponent(HandleInput));
        }

        #region Public Properties

        public Vector2 Position { get; set; }

        public GameObject ItemRoot { get; private set; }

        public int SelectedIndex { get; set; }

        /// <summary>
        /// Called when the player moves the selection.
        /// </summary>
        public Action OnItemChanged;

        public Action OnMenuBack;

        #endregion

        #region Public Methods

        /// <summary>
        /// Places the items; it also runs every frame.
        /// </summary>
        public virtual void UpdateLayout()
        {
        }

        public void UpdateItemSelectedStates()
        {
            for (int i = 0; i < ItemRoot.Children.Count; i++)
            {
                ((SimpleMenuItem)ItemRoot.Children[i]).IsSelected = i == SelectedIndex;
            }
        }

        public void SelectFirstItem()
        {
            SelectedIndex = 0;
            UpdateItemSelectedStates();
        }

        /// <summary>
        /// Takes the menu off at once, with no transition.
        /// </summary>
        public void Hide()
        {
            TransitionOff();
            foreach (SimpleMenuItem item in ItemRoot.Children)
            {
                item.m_TransitionPosition = 0;
            }
        }

        public void TransitionOn()
        {
            IsOn = true;
        }

        public void TransitionOff()
        {
            IsOn = false;
            m_TakesInput = false;
        }

        #endregion

        #region Protected and Internal Members

        internal bool IsOn { get; private set; }

        /// <summary>
        /// Items per row: with one, Left and Right go to the selected item.
        /// </summary>
        protected int m_Columns = 1;

        /// <summary>
        /// A menu takes input from the frame after it was put on, so the press that put it on
        /// does not also click it.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            UpdateLayout();
            m_TakesInput = IsOn;
        }

        #endregion

        #region Private Methods

        private void HandleInput(InputContext input)
        {
            GameScreenComponent screen = Nearest<GameScreenComponent>();
            if (!m_TakesInput || ItemRoot.Children.Count == 0 || !screen.IsOnTop || screen.TransitionPosition < 1)
            {
                return;
            }
            SimpleMenuItem item = (SimpleMenuItem)ItemRoot.Children[SelectedIndex];
            if (IsPressed(input, Keys.Up, Buttons.DPadUp, Buttons.LeftThumbstickUp))
            {
                Move(-m_Columns, false);
            }
            else if (IsPressed(input, Keys.Down, Buttons.DPadDown, Buttons.LeftThumbstickDown))
            {
                Move(m_Columns, false);
            }
            else if (IsPressed(input, Keys.Left, Buttons.DPadLeft, Buttons.LeftThumbstickLeft))
            {
                if (m_Columns > 1)
                {
                    Move(-1, true);
                }
                else
                {
                    item.ChangeValue(-1);
                }
            }
            else if (IsPressed(input, Keys.Right, Buttons.DPadRight, Buttons.LeftThumbstickRight))
            {
                if (m_Columns > 1)
                {
                    Move(1, true);
                }
                else
                {
                    item.ChangeValue(1);
                }
            }
            else if (input.IsSinglePress(Keys.Enter) || input.IsSinglePress(Keys.Space) || input.IsSinglePress(Buttons.A))
            {
                item.Click();
            }
            else if ((input.IsSinglePress(Keys.Escape) || input.IsSinglePress(Buttons.B)) && OnMenuBack != null)
            {
                OnMenuBack();
            }
        }

        private static bool IsPressed(InputContext input, Keys key, Buttons button, Buttons stick)
        {
            return input.IsSinglePress(key) || input.IsSinglePress(button) || input.IsSinglePress(stick);
        }

        /// <summary>
        /// Moves the selection by step unless that leaves the items or, sideways, the row.
        /// </summary>
        private void Move(int step, bool sideways)
        {
            int index = SelectedIndex + step;
            if (index < 0 || index >= ItemRoot.Children.Count || (sideways && index / m_Columns != SelectedIndex / m_Columns))
            {
                return;
            }
            SelectedIndex = index;
            UpdateItemSelectedStates();
            if (OnItemChanged != null)
            {
                OnItemChanged();
            }
        }

        #endregion

        #region Private Fields

        private bool m_TakesInput;

        #endregion
    }
}
