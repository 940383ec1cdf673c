using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace TalneTix.Particle3DSample
{
    /// <summary>
    /// A set of billboard particles that share their settings.
    /// </summary>
    public abstract class ParticleSystem
    {
        protected ParticleSystem(Game game, ContentManager content)
        {
            m_Game = game;
            m_Content = content;
        }

        protected abstract void InitializeSettings(ParticleSettings settings);

        public void AddParticle(Vector3 position, Vector3 velocity)
        {
        }

        protected ContentManager m_Content;
        protected Game m_Game;
    }
}
