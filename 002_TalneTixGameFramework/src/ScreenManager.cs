using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    public class ScreenManager
    {
        public ScreenManager(FrameworkGame game)
        {
        }

        /// <summary>
        /// Draws the screens and popups over what the render stages drew.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
        }
    }
}
