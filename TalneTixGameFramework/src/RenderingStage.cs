/*
 * Base of the stages that the render manager draws in order each frame. A stage keeps the manager,
 * whose shared drawing helpers it calls, and the manager's graphics device, read once at
 * construction.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// One step of the render manager's frame.
    /// </summary>
    public abstract class RenderingStage
    {
        protected RenderingStage(RenderManager renderManager)
        {
            m_RenderManager = renderManager;
            m_Graphics = renderManager.Graphics;
        }

        public abstract void Draw(GameTime gameTime);

        protected GraphicsDevice m_Graphics;
        protected RenderManager m_RenderManager;
    }
}
