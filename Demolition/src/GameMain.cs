using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace Demolition
{
    /// <summary>
    /// The game: a 1280x720 HiDef window whose root holds the levels, the game state, the sounds
    /// and the particle effects; it starts on the logo screen.
    /// </summary>
    public class GameMain : FrameworkGame
    {
        public GameMain()
        {
            m_Graphics.PreferredBackBufferWidth = 1280;
            m_Graphics.PreferredBackBufferHeight = 720;
            m_Graphics.GraphicsProfile = GraphicsProfile.HiDef;
        }

        protected override void Initialize()
        {
            base.Initialize();

            // The game state reads the level count, so the levels come first.
            Root.AddComponent(new LevelManagerComponent());
            Root.AddComponent(new GameStateComponent(Root));
            Root.AddComponent(new SoundBankComponent());

            ParticleBankComponent particles = new ParticleBankComponent();
            Root.AddComponent(particles);
            particles.Add("WoodShatter", new SmokePlumeParticleSystem(this, Content), 8);
            particles.Add("ExplosivePack", new SmokePlumeParticleSystem(this, Content), 20);
            particles.Add("10PointIcon", new IconParticleSystem(this, Content, "Content/Textures/10PointIcon", 0.5f), 1);
            particles.Add("50PointIcon", new IconParticleSystem(this, Content, "Content/Textures/50PointIcon", 0.5f), 1);

            RenderTargets.Initialize(GraphicsDevice);
            RenderManager.HdrPostProcess.InitializeTargets(RenderTargets.Scene3d);
            RenderManager.Stages.Add(new Scene3d(RenderManager));
            RenderManager.Stages.Add(new Scene3dPost(RenderManager));

            new LogoScreen(ScreenManager);
        }

        protected override void UnloadContent()
        {
            RenderTargets.Dispose();
            base.UnloadContent();
        }
    }
}
