/*
 * Draws a texture over the whole current viewport through the TestPostProcess shader, using opaque
 * blending so the bound target's earlier pixels are replaced. The caller binds the render target
 * first, and Apply issues a single sprite draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    public class TestPostProcess
    {
        public TestPostProcess(GameObject rootObject, SpriteBatch spriteBatch)
        {
            m_RootObject = rootObject;
            m_SpriteBatch = spriteBatch;

            m_Shader = m_RootObject.GetContentManager().Load<Effect>("GameFrameworkContent/Effects/TestPostProcess");
        }

        public void Apply(Texture2D inputTexture)
        {
            m_SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, null, null, null, m_Shader);
            // The texture is stretched to the viewport bounds whatever its own size.
            m_SpriteBatch.Draw(inputTexture, m_RootObject.Game.GraphicsDevice.Viewport.Bounds, Color.White);
            m_SpriteBatch.End();
        }

        private GameObject m_RootObject;
        private Effect m_Shader;
        private SpriteBatch m_SpriteBatch;
    }
}
