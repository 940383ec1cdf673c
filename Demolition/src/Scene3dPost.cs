/*
 * Final stage that turns the 3D scene target into the output, through HDR post-processing or a
 * plain copy.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace Demolition {
    /// <summary>
    /// Post composite of multiple color buffers.
    /// </summary>
    public class Scene3dPost : RenderingStage {
        public Scene3dPost(RenderManager renderManager) : base(renderManager) {            
        }

        public override void Draw(GameTime gameTime) {
            // Perform HDR
            if (m_Graphics.GraphicsProfile == GraphicsProfile.HiDef && !DebugSettings.DisableHdr) {
                m_RenderManager.HdrPostProcess.ApplyPost(RenderTargets.Scene3d, null, (float)gameTime.ElapsedGameTime.TotalSeconds);
            } else {
                m_RenderManager.CopyRenderTarget(RenderTargets.Scene3d, null, true);
            }
        }
    }
} // Demolition
