using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.Particle3DSample
{
    /// <summary>
    /// A set of billboard particles that share their settings, simulated on the CPU and drawn as
    /// camera-facing quads with MonoGame's BasicEffect. The settings are read on first use, after
    /// the subclass's constructor has run.
    /// </summary>
    public abstract class ParticleSystem
    {
        protected ParticleSystem(Game game, ContentManager content)
        {
            m_Game = game;
            m_Content = content;
        }

        protected abstract void InitializeSettings(ParticleSettings settings);

        /// <summary>
        /// Removes every particle.
        /// </summary>
        public void Clear()
        {
            m_Count = 0;
        }

        /// <summary>
        /// Emits a particle at position that moves with velocity plus a random velocity of the
        /// settings. With MaxParticles alive, the oldest one gives way.
        /// </summary>
        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            Initialize();
            float horizontal = RandomBetween(m_Settings.MinHorizontalVelocity, m_Settings.MaxHorizontalVelocity);
            double angle = s_Random.NextDouble() * MathHelper.TwoPi;
            velocity.X += horizontal * (float)Math.Cos(angle);
            velocity.Z += horizontal * (float)Math.Sin(angle);
            velocity.Y += RandomBetween(m_Settings.MinVerticalVelocity, m_Settings.MaxVerticalVelocity);

            Particle particle;
            particle.Position = position;
            particle.Velocity = velocity;
            particle.Age = 0;
            particle.StartSize = RandomBetween(m_Settings.MinStartSize, m_Settings.MaxStartSize);
            particle.EndSize = RandomBetween(m_Settings.MinEndSize, m_Settings.MaxEndSize);
            particle.RotateSpeed = RandomBetween(m_Settings.MinRotateSpeed, m_Settings.MaxRotateSpeed);
            particle.Color = Vector4.Lerp(m_Settings.MinColor, m_Settings.MaxColor, (float)s_Random.NextDouble());

            if (m_Count == m_Particles.Length)
            {
                m_First = (m_First + 1) % m_Particles.Length;
                m_Count--;
            }
            m_Particles[(m_First + m_Count) % m_Particles.Length] = particle;
            m_Count++;
        }

        /// <summary>
        /// Ages the particles by the elapsed time; those older than Duration are gone.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            Initialize();
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            for (int i = 0; i < m_Count; i++)
            {
                m_Particles[(m_First + i) % m_Particles.Length].Age += elapsed;
            }
            // All particles live equally long, so the oldest, at the front, go first.
            while (m_Count > 0 && m_Particles[m_First].Age >= m_Settings.Duration.TotalSeconds)
            {
                m_First = (m_First + 1) % m_Particles.Length;
                m_Count--;
            }
        }

        /// <summary>
        /// Draws the particles with the settings' depth state and the caller's blend state. Over
        /// its life a particle's velocity goes from its start velocity to EndVelocity times it,
        /// Gravity accelerates it, its size goes from start to end size, and its alpha (its colour's
        /// times AlphaAdjustment) fades to zero.
        /// </summary>
        public void Draw(Matrix view, Matrix projection)
        {
            Initialize();
            if (m_Count == 0)
            {
                return;
            }
            Matrix viewInverse = Matrix.Invert(view);
            float duration = (float)m_Settings.Duration.TotalSeconds;
            for (int i = 0; i < m_Count; i++)
            {
                Particle particle = m_Particles[(m_First + i) % m_Particles.Length];
                float age = particle.Age;
                float normalizedAge = age / duration;
                Vector3 position = particle.Position
                    + particle.Velocity * (age + (m_Settings.EndVelocity - 1) * age * normalizedAge / 2)
                    + m_Settings.Gravity * (age * age / 2);
                float halfSize = MathHelper.Lerp(particle.StartSize, particle.EndSize, normalizedAge) / 2;
                float cos = (float)Math.Cos(particle.RotateSpeed * age);
                float sin = (float)Math.Sin(particle.RotateSpeed * age);
                Vector3 right = (viewInverse.Right * cos + viewInverse.Up * sin) * halfSize;
                Vector3 up = (viewInverse.Up * cos - viewInverse.Right * sin) * halfSize;
                Vector4 color = particle.Color;
                color.W *= m_Settings.AlphaAdjustment * (1 - normalizedAge);

                // Top left, top right, bottom right, bottom left: clockwise, the front face.
                m_Vertices[i * 4] = new VertexPositionColorTexture(position - right + up, new Color(color), Vector2.Zero);
                m_Vertices[i * 4 + 1] = new VertexPositionColorTexture(position + right + up, new Color(color), Vector2.UnitX);
                m_Vertices[i * 4 + 2] = new VertexPositionColorTexture(position + right - up, new Color(color), Vector2.One);
                m_Vertices[i * 4 + 3] = new VertexPositionColorTexture(position - right - up, new Color(color), Vector2.UnitY);
            }
            m_Effect.View = view;
            m_Effect.Projection = projection;
            m_Game.GraphicsDevice.DepthStencilState = m_Settings.DepthState;
            m_Effect.CurrentTechnique.Passes[0].Apply();
            m_Game.GraphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, m_Vertices, 0, m_Count * 4, m_Indices, 0, m_Count * 2);
        }

        /// <summary>
        /// Whether the particles are hidden behind scene geometry.
        /// </summary>
        internal bool ReadsDepth
        {
            get
            {
                Initialize();
                return m_Settings.DepthState.DepthBufferEnable;
            }
        }

        private void Initialize()
        {
            if (m_Settings != null)
            {
                return;
            }
            m_Settings = new ParticleSettings();
            InitializeSettings(m_Settings);
            m_Particles = new Particle[m_Settings.MaxParticles];
            m_Vertices = new VertexPositionColorTexture[m_Settings.MaxParticles * 4];
            m_Indices = new short[m_Settings.MaxParticles * 6];
            for (int i = 0; i < m_Settings.MaxParticles; i++)
            {
                m_Indices[i * 6] = (short)(i * 4);
                m_Indices[i * 6 + 1] = (short)(i * 4 + 1);
                m_Indices[i * 6 + 2] = (short)(i * 4 + 2);
                m_Indices[i * 6 + 3] = (short)(i * 4);
                m_Indices[i * 6 + 4] = (short)(i * 4 + 2);
                m_Indices[i * 6 + 5] = (short)(i * 4 + 3);
            }
            m_Effect = new BasicEffect(m_Game.GraphicsDevice);
            m_Effect.TextureEnabled = true;
            m_Effect.VertexColorEnabled = true;
            m_Effect.Texture = m_Content.Load<Texture2D>(m_Settings.TextureName);
        }

        private static float RandomBetween(float min, float max)
        {
            return min + (max - min) * (float)s_Random.NextDouble();
        }

        private struct Particle
        {
            public Vector3 Position;
            public Vector3 Velocity;
            public float Age;
            public float StartSize;
            public float EndSize;
            public float RotateSpeed;
            public Vector4 Color;
        }

        protected ContentManager m_Content;
        protected Game m_Game;
        private int m_Count;
        private BasicEffect m_Effect;
        private int m_First;
        private short[] m_Indices;
        private Particle[] m_Particles;
        private ParticleSettings m_Settings;
        private VertexPositionColorTexture[] m_Vertices;
        private static Random s_Random = new Random();
    }
}
