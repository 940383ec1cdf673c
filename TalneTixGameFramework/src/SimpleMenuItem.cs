using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// A menu item that shows its label centred at Position (the top of the line), highlighted
    /// while selected, and fades with its menu's transition.
    /// </summary>
    public class SimpleMenuItem : GameObject
    {
        public SimpleMenuItem(Menu parent, string label)
            : base("MenuItem", parent.ItemRoot)
        {
            m_Menu = parent;
            m_Text = new TextComponent();
            m_Text.HorizontalAlignment = TextHorizontalAlignment.Center;
            m_Text.IsShadowed = true;
            m_Text.Alpha = 0;
            AddComponent(m_Text);
            TransitionOnTime = TransitionOffTime = .25f;
            Label = label;
        }

        public SimpleMenuItem(Menu parent, string label, Action onClick)
            : this(parent, label)
        {
            OnClick = onClick;
        }

        #region Public Properties

        public SpriteFont Font
        {
            get { return m_Text.Font; }
            set { m_Text.Font = value; }
        }

        /// <summary>
        /// The text height as a fraction of the screen height.
        /// </summary>
        public float FontSize
        {
            get { return m_Text.Size; }
            set { m_Text.Size = value; }
        }

        public string Label
        {
            get { return m_Label; }
            set
            {
                m_Label = value;
                UpdateText();
            }
        }

        public float TransitionOnTime { get; set; }

        public float TransitionOffTime { get; set; }

        public virtual Vector2 Position
        {
            get { return m_Text.Position; }
            set { m_Text.Position = value; }
        }

        /// <summary>
        /// The text's width and height as fractions of the screen.
        /// </summary>
        public virtual Vector2 Size
        {
            get
            {
                Viewport viewport = Game.GraphicsDevice.Viewport;
                return new Vector2(m_Text.GetWidth(viewport) / viewport.Width, FontSize);
            }
        }

        public Action OnClick;

        #endregion

        #region Protected and Internal Members

        protected Menu m_Menu;

        /// <summary>
        /// 0 while the menu is off, 1 once it is fully on.
        /// </summary>
        protected internal float m_TransitionPosition;

        internal bool IsSelected { get; set; }

        /// <summary>
        /// The text shown; the label unless a subclass adds to it.
        /// </summary>
        protected virtual string GetText()
        {
            return m_Label;
        }

        protected void UpdateText()
        {
            m_Text.TextBuilder.Length = 0;
            m_Text.TextBuilder.Append(GetText());
        }

        internal virtual void Click()
        {
            if (OnClick != null)
            {
                OnClick();
            }
        }

        /// <summary>
        /// Left (-1) or Right (1) on the selected item of a list.
        /// </summary>
        internal virtual void ChangeValue(int direction)
        {
        }

        protected override void Update(GameTime gameTime)
        {
            float seconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (m_Menu.IsOn)
            {
                m_TransitionPosition = Math.Min(1, m_TransitionPosition + (TransitionOnTime > 0 ? seconds / TransitionOnTime : 1));
            }
            else
            {
                m_TransitionPosition = Math.Max(0, m_TransitionPosition - (TransitionOffTime > 0 ? seconds / TransitionOffTime : 1));
            }
            m_Text.Alpha = m_TransitionPosition;
            m_Text.Color = IsSelected ? SELECTED_COLOR : Color.White;
        }

        #endregion

        #region Private Fields

        private static readonly Color SELECTED_COLOR = new Color(255, 200, 40);

        private string m_Label;
        private TextComponent m_Text;

        #endregion
    }
}
