// Replacement for BEPUphysics v1 over Jitter2 2.13.0: only the types and members the game calls.
// The game's files import these namespaces without using a type from them; a type makes each exist.

namespace BEPUphysics.AnisotropicFriction
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace BEPUphysics.CollisionTests
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace BEPUphysics.Constraints.TwoEntity.Motors.Servo
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace BEPUphysics.EntityStateManagement
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace BEPUphysics.MaterialMixing
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace BEPUphysics.NarrowPhaseSystems.Manifolds
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace BEPUphysics.PhysicsDrawer.Lines
{
    internal static class NamespacePlaceholder
    {
    }
}
