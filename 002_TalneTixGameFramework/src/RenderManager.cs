using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    public class RenderManager
    {
        public RenderManager(FrameworkGame game)
        {
        }

        /// <summary>
        /// Runs the rendering stages while the active camera hangs in the tree.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
        }
    }
}
