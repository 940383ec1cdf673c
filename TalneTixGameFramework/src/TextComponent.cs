using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// A line of text drawn on the screen. Position is the top of the line, at its left end, middle
    /// or right end as HorizontalAlignment says; Size is the line's height, both as fractions of
    /// the screen.
    /// </summary>
    public class TextComponent : RenderableComponent
    {
        public TextComponent()
            : this(32)
        {
        }

        /// <summary>
        /// Capacity is the number of characters the text builder holds before it grows.
        /// </summary>
        public TextComponent(int capacity)
        {
            TextBuilder = new StringBuilder(capacity);
            // A tenth of the screen's height until a size is set.
            Size = 0.1f;
            Alpha = 1;
            Color = Color.White;
        }

        #region Public Properties

        public StringBuilder TextBuilder { get; private set; }

        public SpriteFont Font { get; set; }

        public float Size { get; set; }

        public Vector2 Position { get; set; }

        public TextHorizontalAlignment HorizontalAlignment { get; set; }

        /// <summary>
        /// Draws a dark copy of the text a little below and to the right, under the text.
        /// </summary>
        public bool IsShadowed { get; set; }

        public float Alpha { get; set; }

        public Color Color { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// The Size at which the font draws at its own pixel size.
        /// </summary>
        public static float GetNaturalSize(SpriteFont font, GraphicsDevice device)
        {
            return (float)font.LineSpacing / device.Viewport.Height;
        }

        public void SetNaturalSize(GraphicsDevice device)
        {
            Size = GetNaturalSize(Font, device);
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// The text's width in pixels on the given viewport.
        /// </summary>
        internal float GetWidth(Viewport viewport)
        {
            if (Font == null)
            {
                return 0;
            }
            return Font.MeasureString(TextBuilder).X * Size * viewport.Height / Font.LineSpacing;
        }

        internal void Draw(SpriteBatch spriteBatch)
        {
            if (Font == null || TextBuilder.Length == 0)
            {
                return;
            }
            Viewport viewport = spriteBatch.GraphicsDevice.Viewport;
            float scale = Size * viewport.Height / Font.LineSpacing;
            Vector2 position = Position * new Vector2(viewport.Width, viewport.Height);
            position.X -= GetWidth(viewport) * (int)HorizontalAlignment / 2;
            if (IsShadowed)
            {
                Vector2 offset = new Vector2(System.Math.Max(1, Size * viewport.Height / 16));
                spriteBatch.DrawString(Font, TextBuilder, position + offset, Color.Black * (Alpha * .6f), 0,
                    Vector2.Zero, scale, SpriteEffects.None, 0);
            }
            spriteBatch.DrawString(Font, TextBuilder, position, Color * Alpha, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
        }

        #endregion
    }
}
