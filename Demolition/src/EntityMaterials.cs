using BEPUphysics;
using BEPUphysics.Entities;
using BEPUphysics.Entities.Prefabs;
using BEPUphysics.MathExtensions;
using BEPUphysics.Materials;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Demolition
{
    public static class EntityMaterials
    {
        /// <summary>
        /// Constructor arguments are static friction, kinetic friction, bounciness; terrain bounces
        /// slightly.
        /// </summary>
        public static Material TerrainDefault = new Material(1f, 1f, 0.1f);
        /// <summary>
        /// Wood has no bounce.
        /// </summary>
        public static Material Wood = new Material(1f, 1f, 0f);
        /// <summary>
        /// Ordinary friction, no bounce.
        /// </summary>
        public static Material NormalFirm = new Material(0.6f, 0.5f, 0f);
        /// <summary>
        /// High friction, no bounce.
        /// </summary>
        public static Material RoughFirm = new Material(1f, 0.9f, 0f);
        /// <summary>
        /// Almost no friction, no bounce.
        /// </summary>
        public static Material SlipperyFirm = new Material(0.05f, 0.02f, 0f);
        /// <summary>
        /// High friction and a strong bounce.
        /// </summary>
        public static Material StickyBouncy = new Material(1.2f, 1f, 0.9f);
    }
}
