using System.Collections.Generic;
using Microsoft.Xna.Framework;
using TalneTix.Particle3DSample;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// The named particle effects of the game.
    /// </summary>
    public class ParticleBankComponent : FrameworkComponent
    {
        public ParticleEffect this[string effectName]
        {
            get { return m_Effects[effectName]; }
        }

        /// <summary>
        /// Names an effect that emits particleCount particles of the system each time. The system
        /// hangs under the bank's owner in a ParticleSystemWrapper, where the renderer finds its
        /// ParticleRenderingComponent; the bank must be attached first.
        /// </summary>
        public void Add(string effectName, ParticleSystem system, int particleCount)
        {
            ParticleSystemWrapper<ParticleSystem> wrapper = new ParticleSystemWrapper<ParticleSystem>(effectName, Owner, system);
            wrapper.AddComponent(new ParticleRenderingComponent(system));
            m_Effects[effectName] = new ParticleEffect(system, particleCount);
        }

        /// <summary>
        /// Removes the particles of every effect.
        /// </summary>
        public void Clear()
        {
            foreach (ParticleEffect effect in m_Effects.Values)
            {
                effect.Clear();
            }
        }

        private Dictionary<string, ParticleEffect> m_Effects = new Dictionary<string, ParticleEffect>();
    }

    /// <summary>
    /// One named effect of the particle bank.
    /// </summary>
    public class ParticleEffect
    {
        public ParticleEffect(ParticleSystem system, int particleCount)
        {
            m_System = system;
            m_ParticleCount = particleCount;
        }

        public void Do(Vector3 position)
        {
            for (int i = 0; i < m_ParticleCount; i++)
            {
                m_System.AddParticle(position, Vector3.Zero);
            }
        }

        internal void Clear()
        {
            m_System.Clear();
        }

        private int m_ParticleCount;
        private ParticleSystem m_System;
    }
}
