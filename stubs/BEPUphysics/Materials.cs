// Replacement for BEPUphysics v1 over Jitter2 2.13.0: only the types and members the game calls.
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace BEPUphysics.Materials
{
    /// <summary>
    /// Surface properties of an entity or static mesh. Jitter2 has one friction coefficient, the
    /// mean of the static and kinetic ones, and mixes a pair by taking the larger friction and the
    /// larger restitution.
    /// </summary>
    public class Material
    {
        public Material(float staticFriction, float kineticFriction, float bounciness)
        {
            Friction = ToFriction(staticFriction, kineticFriction);
            Restitution = ToRestitution(bounciness);
        }

        /// <summary>
        /// The material every new entity and static mesh gets its own copy of.
        /// </summary>
        internal Material()
            : this(0.6f, 0.3f, 0f)
        {
        }

        internal float Friction { get; private set; }
        internal float Restitution { get; private set; }

        internal static float ToFriction(float staticFriction, float kineticFriction)
        {
            return (staticFriction + kineticFriction) / 2;
        }

        internal static float ToRestitution(float bounciness)
        {
            return MathHelper.Clamp(bounciness, 0, 1);
        }
    }

    /// <summary>
    /// Two materials, as a key of MaterialManager.MaterialInteractions; the order does not matter.
    /// </summary>
    public readonly record struct MaterialPair(Material MaterialA, Material MaterialB);

    /// <summary>
    /// The friction and bounciness to use between the two materials of a MaterialPair instead of
    /// the mixed ones.
    /// </summary>
    public class InteractionProperties
    {
        public float Bounciness { get; set; }
        public float KineticFriction { get; set; }
        public float StaticFriction { get; set; }
    }

    public static class MaterialManager
    {
        public static Dictionary<MaterialPair, InteractionProperties> MaterialInteractions { get; } =
            new Dictionary<MaterialPair, InteractionProperties>();

        internal static bool TryGetInteraction(Material a, Material b, out InteractionProperties properties)
        {
            return MaterialInteractions.TryGetValue(new MaterialPair(a, b), out properties) ||
                MaterialInteractions.TryGetValue(new MaterialPair(b, a), out properties);
        }
    }
}
