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
    }
}
