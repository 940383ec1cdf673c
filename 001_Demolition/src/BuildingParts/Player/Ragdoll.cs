using BEPUphysics.Entities;

namespace Demolition.BuildingParts.Player.HumanHead
{
    /// <summary>
    /// The bodies of the human projectile.
    /// </summary>
    public class Ragdoll
    {
        public Entity Body;

        public float TotalMass;
    }
}
