using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// A line of text in which marks such as {A}, {B}, {X} and {DPad} are drawn as button icons.
    /// Position is the top of the line, placed as HorizontalAlignment says; TextSize is the text's
    /// height and each icon is ButtonFontRelativeSize times as high, centred on the line.
    /// </summary>
    public class ButtonText : GameObject
    {
        public ButtonText(GameObject parent)
            : base("ButtonText", parent)
        {
            ButtonFontRelativeSize = 1.5f;
            Visible = true;
            Alpha = 1;
        }

        #region Public Properties

        /// <summary>
        /// A field, so that a caller can set one coordinate.
        /// </summary>
        public Vector2 Position;

        public float ButtonFontRelativeSize { get; set; }

        public TextHorizontalAlignment HorizontalAlignment { get; set; }

        public bool IsShadowed { get; set; }

        public SpriteFont TextFont { get; set; }

        public float TextSize { get; set; }

        public bool Visible { get; set; }

        public float Alpha { get; set; }

        #endregion

        #region Public Methods

        public void SetText(string text)
        {
            m_Text = text;
            m_Parts.Clear();
            foreach (string part in Regex.Split(text, "({[A-Za-z]+})"))
            {
                if (part.StartsWith("{"))
                {
                    SpriteComponent icon = new SpriteComponent();
                    icon.Texture = GetContentManager().Load<Texture2D>("GameFrameworkContent/Textures/Button" + part.Substring(1, part.Length - 2));
                    m_Parts.Add(icon);
                }
                else if (part.Length > 0)
                {
                    TextComponent run = new TextComponent(part.Length);
                    run.TextBuilder.Append(part);
                    m_Parts.Add(run);
                }
            }
        }

        /// <summary>
        /// Sets TextSize to the font's own pixel size.
        /// </summary>
        public void SetNaturalSize()
        {
            TextSize = TextComponent.GetNaturalSize(TextFont, Game.GraphicsDevice);
        }

        /// <summary>
        /// A copy with the same settings and text, under the same parent.
        /// </summary>
        public ButtonText Clone()
        {
            ButtonText clone = new ButtonText(Parent);
            clone.Position = Position;
            clone.ButtonFontRelativeSize = ButtonFontRelativeSize;
            clone.HorizontalAlignment = HorizontalAlignment;
            clone.IsShadowed = IsShadowed;
            clone.TextFont = TextFont;
            clone.TextSize = TextSize;
            clone.Visible = Visible;
            clone.Alpha = Alpha;
            if (m_Text != null)
            {
                clone.SetText(m_Text);
            }
            return clone;
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Lays the text runs and icons out in a row and draws them.
        /// </summary>
        internal void Draw(SpriteBatch spriteBatch)
        {
            if (!Visible)
            {
                return;
            }
            Viewport viewport = spriteBatch.GraphicsDevice.Viewport;
            float iconHeight = TextSize * ButtonFontRelativeSize;
            Vector2 iconSize = new Vector2(iconHeight * viewport.Height / viewport.Width, iconHeight);
            float width = 0;
            foreach (RenderableComponent part in m_Parts)
            {
                TextComponent run = part as TextComponent;
                if (run != null)
                {
                    run.Font = TextFont;
                    run.Size = TextSize;
                    width += run.GetWidth(viewport) / viewport.Width;
                }
                else
                {
                    width += iconSize.X;
                }
            }
            float x = Position.X - width * (int)HorizontalAlignment / 2;
            foreach (RenderableComponent part in m_Parts)
            {
                TextComponent run = part as TextComponent;
                if (run != null)
                {
                    run.Position = new Vector2(x, Position.Y);
                    run.IsShadowed = IsShadowed;
                    run.Alpha = Alpha;
                    run.Draw(spriteBatch);
                    x += run.GetWidth(viewport) / viewport.Width;
                }
                else
                {
                    SpriteComponent icon = (SpriteComponent)part;
                    icon.Position = new Vector2(x + iconSize.X / 2, Position.Y + TextSize / 2);
                    icon.Size = iconSize;
                    icon.Alpha = Alpha;
                    icon.Draw(spriteBatch);
                    x += iconSize.X;
                }
            }
        }

        #endregion

        #region Private Fields

        private List<RenderableComponent> m_Parts = new List<RenderableComponent>();
        private string m_Text;

        #endregion
    }
}
