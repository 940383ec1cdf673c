/*
 * Each system builds one on first use and sizes its buffers from MaxParticles; every Min/Max pair
 * bounds a uniform random pick made per particle.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.Particle3DSample
{
    /// <summary>
    /// The settings a particle system's particles share.
    /// </summary>
    public class ParticleSettings
    {
        public string TextureName;
        /// <summary>
        /// Capacity of the particle ring; emitting into a full ring drops the oldest particle.
        /// </summary>
        public int MaxParticles = 100;
        public TimeSpan Duration = TimeSpan.FromSeconds(1);
        public float MinHorizontalVelocity;
        public float MaxHorizontalVelocity;
        public float MinVerticalVelocity;
        public float MaxVerticalVelocity;
        public Vector3 Gravity;
        /// <summary>
        /// Velocity multiple reached at end of life: 1 keeps the speed, 0 stops the particle.
        /// </summary>
        public float EndVelocity = 1;
        public float MinRotateSpeed;
        public float MaxRotateSpeed;
        public float MinStartSize = 1;
        public float MaxStartSize = 1;
        public float MinEndSize = 1;
        public float MaxEndSize = 1;
        public Vector4 MinColor = Vector4.One;
        public Vector4 MaxColor = Vector4.One;
        public float AlphaAdjustment = 1;
        public DepthStencilState DepthState = DepthStencilState.DepthRead;
    }
}
