/*
 * Implements a one-use explosive carried by a human projectile. It can fire only while the
 * projectile's ragdoll body is dynamic. When the primary player presses X, or Left Alt is pressed,
 * it marks active equipment as used, plays a sound and spawns particles just in front of the pack.
 * It then triggers the shared explosion handler at that point and removes itself.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using TalneTix.GameFramework;

namespace Demolition
{
    public class ExplosivePack : GameObject
    {
        /// <summary>
        /// A small shift along the pack's local -Z axis, which is rotated into world space when the
        /// pack fires.
        /// </summary>
        private readonly Vector3 EXPLODE_OFFSET = new Vector3(0, 0, -.1f);
        #region Instance Fields

        private ExplosionHandlerComponent m_ExplosionHandler;
        private PreTransformComponent m_Transform;

        #endregion

        #region Constructors

        public ExplosivePack(GameObject parent)
            : base("ExplosivePack", parent)
        {
            ModelComponent pack = new ModelComponent();
            pack.Model = GetContentManager().Load<Microsoft.Xna.Framework.Graphics.Model>("Content/Models/ExplosivePack");
            pack.Material = Nearest<MaterialSetComponent>()["ExplosivePack"];
            AddComponent(pack);

            m_Transform = new PreTransformComponent();
            AddComponent(m_Transform);

            AddComponent(new InputHandlerComponent(HandleInput));

            // The explosion handler is looked up once, when the pack is created.
            m_ExplosionHandler = Nearest<ExplosionHandlerComponent>();
        }

        #endregion

        #region Event Handling Methods

        private void HandleInput(InputContext input)
        {
            if (IsAvailableToUse())
            {
                if (input.IsSinglePress(Buttons.X, Game.PrimaryPlayer) ||
                    input.IsSinglePress(Keys.LeftAlt))
                {
                    Nearest<GameStateComponent>().ActiveEquipmentUsed = true;
                    Nearest<SoundBankComponent>().Play("ExplosivePack");
                    Vector3 particlePosition = m_Transform.World.Translation;
                    Quaternion rotation = Quaternion.CreateFromRotationMatrix(m_Transform.World);
                    // Example: with no rotation, the particles and blast sit 0.1 units toward -Z
                    // from the pack's position.
                    particlePosition += Vector3.Transform(EXPLODE_OFFSET, rotation);
                    Nearest<ParticleBankComponent>()["ExplosivePack"].Do(particlePosition);
                    // Radius 3 and strength 2: a part whose surface is 1.5 away receives an
                    // impulse of 1 and takes 0.5 damage.
                    m_ExplosionHandler.Explode(3f, 2f, particlePosition);
                    // Removing the pack right after firing means each pack explodes only once.
                    Remove();
                }
            }
        }

        /// <summary>
        /// Returns false whenever the parent is not a HumanProjectile, and otherwise follows
        /// whether the ragdoll body is dynamic.
        /// </summary>
        private bool IsAvailableToUse()
        {
            HumanProjectile humanProjectile = Parent as HumanProjectile;
            if (humanProjectile == null)
            {
                return false;
            }

            if (humanProjectile.Ragdoll.Body.IsDynamic)
            {
                return true;
            }

            return false;
        }

        #endregion
    }
}
