/*
 * Displays textured icons as particles that never move or change: every velocity, the gravity and
 * the rotation are zero, start and end sizes equal the given icon size, the colour is white, and
 * each particle lives for a day. InitializeSettings reads the texture path and size that the
 * constructor stores.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.Particle3DSample;

namespace Demolition
{
    class IconParticleSystem : ParticleSystem
    {
        string m_TexturePath;
        float m_Size;

        public IconParticleSystem(Microsoft.Xna.Framework.Game game, 
                                 ContentManager content,
                                 string texturePath,
                                 float iconSize)
            : base(game, content) 
        { 
            m_TexturePath = texturePath;
            m_Size = iconSize;
        }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = m_TexturePath;

            // At most 100 icons can be shown at once.
            settings.MaxParticles = 100;

            // 24 × 3600 = 86,400 seconds, so icons effectively never expire during play.
            settings.Duration = TimeSpan.FromSeconds(24.0f * 3600.0f);

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 0;

            settings.MinVerticalVelocity = 0;
            settings.MaxVerticalVelocity = 0;

            settings.Gravity = new Vector3(0, 0, 0);

            settings.EndVelocity = 0.0f;

            settings.MinRotateSpeed = 0;
            settings.MaxRotateSpeed = 0;

            // Set the particle size
            settings.MinStartSize = m_Size;
            settings.MaxStartSize = m_Size;

            settings.MinEndSize = m_Size;
            settings.MaxEndSize = m_Size;

            settings.MinColor = Color.White.ToVector4();
            settings.MaxColor = Color.White.ToVector4();

            settings.AlphaAdjustment = 1f;
            // Depth testing is off, so icons draw over scene geometry.
            settings.DepthState = DepthStencilState.None;
        }

    }
}
