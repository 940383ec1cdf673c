using Demolition.BuildingParts.Player.HumanHead;
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;

namespace Demolition
{
    /// <summary>
    /// The human that the launcher fires.
    /// </summary>
    public class HumanProjectile : GameObject
    {
        public HumanProjectile(GameObject parent)
            : base("HumanProjectile", parent)
        {
            Ragdoll = new Ragdoll();
        }

        public Ragdoll Ragdoll { get; private set; }

        public void ApplyLaunchImpulse(Vector3 impulse)
        {
        }

        public void SetPositionOnLauncher(Matrix transform)
        {
        }
    }
}
