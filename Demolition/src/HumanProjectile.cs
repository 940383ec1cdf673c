using System.Linq;
using Demolition.BuildingParts.Player.HumanHead;
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;

namespace Demolition
{
    /// <summary>
    /// The human that the launcher fires: its ragdoll's parts hang under it, and so does an
    /// ExplosivePack if it carries one, kept on the torso's front, which faces the player.
    /// </summary>
    public class HumanProjectile : GameObject
    {
        /// <summary>
        /// The pack sits on the torso's front.
        /// </summary>
        private static readonly Matrix PACK_ON_BODY = Matrix.CreateTranslation(0, 0, -0.2f);

        public HumanProjectile(GameObject parent)
            : base("HumanProjectile", parent)
        {
            Ragdoll = new Ragdoll(this);
            AddComponent(new UpdateableComponent(OnUpdate));
        }

        public Ragdoll Ragdoll { get; private set; }

        public void ApplyLaunchImpulse(Vector3 impulse)
        {
            Ragdoll.Launch(impulse);
        }

        public void SetPositionOnLauncher(Matrix transform)
        {
            Ragdoll.SetTransform(transform);
            PlacePack();
        }

        private void OnUpdate(GameTime gameTime)
        {
            PlacePack();
        }

        /// <summary>
        /// The pack reads its own transform for the blast point.
        /// </summary>
        private void PlacePack()
        {
            ExplosivePack pack = Children.OfType<ExplosivePack>().FirstOrDefault();
            if (pack != null)
            {
                pack.Find<PreTransformComponent>().World = PACK_ON_BODY * Ragdoll.Body.WorldTransform;
            }
        }
    }
}
