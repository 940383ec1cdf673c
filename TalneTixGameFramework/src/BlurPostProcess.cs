/*
 * Loads a blur effect once, then each pass draws the whole source texture over the current
 * viewport through that effect, so it writes into whatever render target is currently set. The two
 * public passes differ only in the unit direction handed to the shader. Running the horizontal
 * pass and then the vertical pass on its output blurs both axes. The radius is 0 until
 * SetBlurRadius is called.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Blurs a texture into the current render target, one axis a pass.
    /// </summary>
    public class BlurPostProcess
    {
        public BlurPostProcess(GameObject rootObject, SpriteBatch spriteBatch)
        {
            m_RootObject = rootObject;
            m_SpriteBatch = spriteBatch;
            // Loaded through the nearest ContentManagerComponent when there is one, so the effect
            // is unloaded along with that subtree's content.
            m_Effect = rootObject.GetContentManager().Load<Effect>("GameFrameworkContent/Effects/BlurPost");
        }

        public void SetBlurRadius(float pixels)
        {
            m_BlurRadius = pixels;
        }

        public void ApplyHorizontalPass(RenderTarget2D source)
        {
            Apply(source, Vector2.UnitX);
        }

        public void ApplyVerticalPass(RenderTarget2D source)
        {
            Apply(source, Vector2.UnitY);
        }

        private void Apply(RenderTarget2D source, Vector2 direction)
        {
            m_Effect.CurrentTechnique = m_Effect.Techniques["Blur"];
            // The source size is passed separately because the drawn rectangle is the viewport,
            // not the source.
            m_Effect.Parameters["gSourceDimensions"].SetValue(new Vector2(source.Width, source.Height));
            m_Effect.Parameters["gBlurDirection"].SetValue(direction);
            m_Effect.Parameters["gBlurRadius"].SetValue(m_BlurRadius);
            // Immediate mode applies the effect parameters set just above to this draw. Opaque
            // replaces the target's pixels instead of blending with them.
            m_SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, null, null, null, m_Effect);
            m_SpriteBatch.Draw(source, m_RootObject.Game.GraphicsDevice.Viewport.Bounds, Color.White);
            m_SpriteBatch.End();
        }

        private float m_BlurRadius;
        private Effect m_Effect;
        private GameObject m_RootObject;
        private SpriteBatch m_SpriteBatch;
    }
}
