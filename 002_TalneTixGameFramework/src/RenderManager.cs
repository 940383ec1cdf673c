using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework.Graphics;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Draws the 3D scene of the active camera through the registered rendering stages.
    /// </summary>
    public class RenderManager
    {
        public RenderManager(FrameworkGame game)
        {
            m_Game = game;
            Graphics = game.GraphicsDevice;
            Stages = new List<RenderingStage>();
            ShadowManager = new ShadowManager();
            m_SpriteBatch = new SpriteBatch(Graphics);
            HdrPostProcess = new HdrManager(game.Root, m_SpriteBatch);
            m_Copy = new CopyPostProcess(game.Root, m_SpriteBatch);
        }

        #region Public Properties

        /// <summary>
        /// The object whose CameraComponent the scene is drawn from.
        /// </summary>
        public GameObject ActiveCamera { get; set; }

        public GraphicsDevice Graphics { get; private set; }

        public HdrManager HdrPostProcess { get; private set; }

        public ShadowManager ShadowManager { get; private set; }

        /// <summary>
        /// Drawn in order each frame while the active camera hangs in the tree.
        /// </summary>
        public List<RenderingStage> Stages { get; private set; }

        #endregion

        #region Public Methods

        public void Draw(GameTime gameTime)
        {
            if (ActiveCamera == null || ActiveCamera.Game != m_Game)
            {
                return;
            }
            for (int i = 0; i < Stages.Count; i++)
            {
                Stages[i].Draw(gameTime);
            }
        }

        /// <summary>
        /// Copies source into destination (null is the back buffer) through the copy shader.
        /// </summary>
        public void CopyRenderTarget(RenderTarget2D source, RenderTarget2D destination, bool opaque)
        {
            Graphics.SetRenderTarget(destination);
            m_Copy.Apply(source);
        }

        public void DrawSkyCube()
        {
        }

        public void DrawAllModels()
        {
        }

        public void DrawAvatars()
        {
        }

        public void DrawPhysicsVolumes()
        {
        }

        public void DrawParticleSystems(GameTime gameTime, int layer)
        {
        }

        #endregion

        #region Private Fields

        private CopyPostProcess m_Copy;
        private FrameworkGame m_Game;
        private SpriteBatch m_SpriteBatch;

        #endregion
    }
}
