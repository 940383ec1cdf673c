/*
 * Holds three full-screen render targets as static fields that the rendering stages share.
 * Initialize must run before any use; Dispose frees them.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Demolition {
    /// <summary>
    /// Manages screen render targets.
    /// </summary>
    public static class RenderTargets {
        public static RenderTarget2D Scene3d;
        public static RenderTarget2D SceneTemp;
        public static RenderTarget2D SceneTemp2;

        /// <summary>
        /// Releases all three targets.
        /// </summary>
        public static void Dispose() {
            // If Initialize has not run, these fields are null and Dispose throws.
            Scene3d.Dispose();
            SceneTemp.Dispose();
            SceneTemp2.Dispose();
        }

        public static void Initialize(GraphicsDevice graphics) {
            if (graphics.GraphicsProfile == GraphicsProfile.HiDef) {
                // HiDef devices get an HdrBlendable target with 4 multisamples for HDR. Other
                // devices get a plain Color target without multisampling.
                Scene3d = new RenderTarget2D(graphics, graphics.PresentationParameters.BackBufferWidth, graphics.PresentationParameters.BackBufferHeight, false, SurfaceFormat.HdrBlendable, DepthFormat.Depth24, 4, RenderTargetUsage.DiscardContents);
            } else {
                Scene3d = new RenderTarget2D(graphics, graphics.PresentationParameters.BackBufferWidth, graphics.PresentationParameters.BackBufferHeight, false, SurfaceFormat.Color, DepthFormat.Depth24, 1, RenderTargetUsage.DiscardContents);                
            }
            // Both temporary targets have no depth buffer. All targets take the back-buffer size
            // at the time Initialize runs.
            SceneTemp = new RenderTarget2D(graphics, graphics.PresentationParameters.BackBufferWidth, graphics.PresentationParameters.BackBufferHeight, false, SurfaceFormat.Color, DepthFormat.None, 1, RenderTargetUsage.DiscardContents);
            SceneTemp2 = new RenderTarget2D(graphics, graphics.PresentationParameters.BackBufferWidth, graphics.PresentationParameters.BackBufferHeight, false, SurfaceFormat.Color, DepthFormat.None, 1, RenderTargetUsage.DiscardContents);
        }
    }
} // Demolition
