/*
 * Configures a smoke plume particle effect drawn with the smoke texture. Up to 200 particles live
 * ten seconds each, start rising at 3 to 5 with up to 7 sideways, spin either way, and grow from
 * size 4–8 to 10–35.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.Particle3DSample;

namespace Demolition
{
    class SmokePlumeParticleSystem : ParticleSystem
    {
        public SmokePlumeParticleSystem(Game game, ContentManager content) : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Content/Textures/Smoke";

            settings.MaxParticles = 200;

            settings.Duration = TimeSpan.FromSeconds(10);

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 7;

            settings.MinVerticalVelocity = 3;
            settings.MaxVerticalVelocity = 5;

            // Gravity drags the smoke toward negative X and slightly down, bending the plume
            // sideways as it rises.
            settings.Gravity = new Vector3(-2, -1, 0);

            settings.EndVelocity = 0.18f;

            settings.MinRotateSpeed = -1;
            settings.MaxRotateSpeed = 1;

            settings.MinStartSize = 4;
            settings.MaxStartSize = 8;

            settings.MinEndSize = 10;
            settings.MaxEndSize = 35;
        }
    }
}
