using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// A texture drawn on the screen, centred at Position. Position and Size are fractions of the
    /// screen: (.5, .5) is the centre and a size of (1, 1) fills it.
    /// </summary>
    public class SpriteComponent : RenderableComponent
    {
        public SpriteComponent()
        {
            Alpha = 1;
        }

        public Vector2 Position { get; set; }

        public Vector2 Size { get; set; }

        public float Alpha { get; set; }

        public Texture2D Texture { get; set; }

        /// <summary>
        /// Sizes the sprite so that the texture shows at its own pixel size.
        /// </summary>
        public void SetNaturalSize()
        {
            Viewport viewport = Owner.Game.GraphicsDevice.Viewport;
            Size = new Vector2((float)Texture.Width / viewport.Width, (float)Texture.Height / viewport.Height);
        }

        internal void Draw(SpriteBatch spriteBatch)
        {
            if (Texture == null)
            {
                return;
            }
            Vector2 screen = new Vector2(spriteBatch.GraphicsDevice.Viewport.Width, spriteBatch.GraphicsDevice.Viewport.Height);
            Vector2 textureSize = new Vector2(Texture.Width, Texture.Height);
            spriteBatch.Draw(Texture, Position * screen, null, Color.White * Alpha, 0, textureSize / 2,
                Size * screen / textureSize, SpriteEffects.None, 0);
        }
    }
}
