/*
 * Draws one 3D frame. Shadow maps are drawn first. The scene target is then cleared to grey and
 * receives the sky cube, models, avatars and physics volumes with opaque blending. Two particle
 * layers follow with non-premultiplied blending: highlights are depth-tested, and particles are
 * drawn with no depth test.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace Demolition
{
    public class Scene3d : RenderingStage
    {
        #region Constructors

        public Scene3d(RenderManager renderManager)
            : base(renderManager)
        { }

        #endregion

        #region Other Methods

        public override void Draw(GameTime gameTime)
        {
            // The default depth state is set before the shadow maps are drawn.
            m_Graphics.DepthStencilState = DepthStencilState.Default;

            m_RenderManager.ShadowManager.DrawShadowMaps();

            m_Graphics.SetRenderTarget(RenderTargets.Scene3d);
            m_Graphics.Clear(Color.Gray);
            m_Graphics.BlendState = BlendState.Opaque;
            // The sky cube is drawn with no depth test or depth write, so it stays behind
            // everything drawn after it.
            m_Graphics.DepthStencilState = DepthStencilState.None;
            m_RenderManager.DrawSkyCube();
            m_Graphics.DepthStencilState = DepthStencilState.Default;
            m_RenderManager.DrawAllModels();
            m_RenderManager.DrawAvatars();
            m_RenderManager.DrawPhysicsVolumes();

            m_Graphics.BlendState = BlendState.NonPremultiplied;
            // DepthRead tests against the scene's depth without writing to it. Solid geometry can
            // hide highlights, but highlights do not block each other.
            m_Graphics.DepthStencilState = DepthStencilState.DepthRead;
            m_RenderManager.DrawParticleSystems(gameTime, 0);// Highlights
            // Layer 1 particles are drawn over everything, with no depth test.
            m_Graphics.DepthStencilState = DepthStencilState.None;
            m_RenderManager.DrawParticleSystems(gameTime, 1);// Particles
        }

        #endregion
    }
}
