using System;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// A menu item showing its label and its value from 0 to 1 as a percentage; Left and Right
    /// step the value by a tenth and call OnChanged.
    /// </summary>
    public class SimpleFloatMenuItem : SimpleMenuItem
    {
        public SimpleFloatMenuItem(Menu parent, string label)
            : base(parent, label)
        {
        }

        public float Value
        {
            get { return m_Value; }
            set
            {
                m_Value = value;
                UpdateText();
            }
        }

        public Action<float> OnChanged;

        protected override string GetText()
        {
            return Label + (int)Math.Round(m_Value * 100) + "%";
        }

        internal override void ChangeValue(int direction)
        {
            float value = Math.Clamp((float)Math.Round(m_Value * 10 + direction) / 10, 0, 1);
            if (value != m_Value)
            {
                Value = value;
                if (OnChanged != null)
                {
                    OnChanged(value);
                }
            }
        }

        private float m_Value;
    }
}
