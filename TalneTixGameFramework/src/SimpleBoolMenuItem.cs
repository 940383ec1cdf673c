/*
 * Keeps a boolean whose shown text is the label followed by TrueLabel or FalseLabel. The text is
 * rebuilt whenever any of the three changes.
 */
using System;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// A menu item showing its label and TrueLabel or FalseLabel; Left, Right or a click toggle
    /// the value and call OnChanged.
    /// </summary>
    public class SimpleBoolMenuItem : SimpleMenuItem
    {
        public SimpleBoolMenuItem(Menu parent, string label)
            : base(parent, label)
        {
        }

        public string TrueLabel
        {
            get { return m_TrueLabel; }
            set
            {
                m_TrueLabel = value;
                UpdateText();
            }
        }

        public string FalseLabel
        {
            get { return m_FalseLabel; }
            set
            {
                m_FalseLabel = value;
                UpdateText();
            }
        }

        public bool Value
        {
            get { return m_Value; }
            set
            {
                m_Value = value;
                UpdateText();
            }
        }

        public Action<bool> OnChanged;

        protected override string GetText()
        {
            // No separator is added, so a label "Sound: " with TrueLabel "On" shows "Sound: On"; a
            // null label for the current side adds nothing.
            return Label + (m_Value ? m_TrueLabel : m_FalseLabel);
        }

        internal override void Click()
        {
            // ChangeValue ignores its direction, so a click toggles the value just as Left or
            // Right do, and OnChanged runs before OnClick.
            ChangeValue(1);
            base.Click();
        }

        internal override void ChangeValue(int direction)
        {
            // Setting Value rather than the field refreshes the text before OnChanged receives the
            // new value.
            Value = !Value;
            if (OnChanged != null)
            {
                OnChanged(Value);
            }
        }

        private string m_FalseLabel;
        private string m_TrueLabel;
        private bool m_Value;
    }
}
