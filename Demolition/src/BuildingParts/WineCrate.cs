using TalneTix.GameFramework;
using Microsoft.Xna.Framework;
using BEPUphysics.Entities.Prefabs;
using BEPUphysics.Collidables;
using BEPUphysics.Collidables.Events;
using BEPUphysics.Collidables.MobileCollidables;
using BEPUphysics.NarrowPhaseSystems.Pairs;

namespace Demolition.BuildingParts
{
    /// <summary>
    /// A crate of wine bottles.
    /// Destructible. Breakable.
    /// </summary>
    public class WineCrate : BuildingPart
    {
        /// <summary>
        /// Total normal force the crate absorbs before breaking; contact forces from collisions are
        /// subtracted from it.
        /// </summary>
        private const float MAX_DAMAGE = .3f;
        private const int SCORE_FOR_DESTROYING = 50;

        private float m_DamageRemaining;
        private GameStateComponent m_GameState;

        public WineCrate(PartSettings partSettings, GameObject buildingRoot, GameObject sceneryRoot)
            : base(partSettings.SettingsString)
        {
            // Parent the entity element of the building to either the building root
            // or to the scenery root so that it moves with the hallway.
            AddPartToParent(partSettings, buildingRoot, sceneryRoot);

            // Crates can be destroyed.
            IsDestructible = true;
            AddComponent(new CrateComponent());

            // Dimensions are: width = 60cm, height = 60cm, length = 46cm; mass = .2
            float width = .6f;
            float height = .6f;
            float length = .46f;
            float mass = .2f;
            
            Box box = new Box(partSettings.Position, width, height, length, mass);
            // A zero margin keeps the box's collision surface on its stated dimensions, so stacked
            // crates rest flush against each other.
            box.CollisionInformation.Shape.CollisionMargin = 0;
            box.Material = EntityMaterials.RoughFirm;
            AddEntityComponent(box, partSettings);
            
            // Model.
            InstancedModelComponent model = new InstancedModelComponent();
            model.Model = GetContentManager().Load<Microsoft.Xna.Framework.Graphics.Model>("Content/Models/WineCrate");
            model.Material = Nearest<MaterialSetComponent>()["WineCrate"];
            AddComponent(model);

            // Prepare damageability.
            m_DamageRemaining = MAX_DAMAGE;
            // Cached once here, so the crate must be created under an object that can already
            // reach a GameStateComponent.
            m_GameState = Nearest<GameStateComponent>();

            // Subscribe to collision events.
            box.CollisionInformation.Events.InitialCollisionDetected += 
                new InitialCollisionDetectedEventHandler<EntityCollidable>(OnInitialCollisionDetected);
        }

        #region IDestructible Members

        /// <summary>
        /// Any amount that brings the remaining damage to zero or below breaks the crate. A single
        /// large hit and several smaller ones that add up to 0.3 have the same result.
        /// </summary>
        public override void ApplyDamage(float amount)
        {
            m_DamageRemaining -= amount;
            if (m_DamageRemaining <= 0.0f)
            {
                // Display the particle effect representing the broken BuildingPart.
                Vector3 entityPosition = Find<EntityComponent>().Entity.Position;
                Nearest<ParticleBankComponent>()["WoodShatter"].Do(entityPosition);
                Nearest<SoundBankComponent>().Play("GlassShatter");

                // Ensure we don't invoke this method multiple times.
                m_DamageRemaining = float.MaxValue;

                // Increase the score by 50.
                m_GameState.Score += SCORE_FOR_DESTROYING;

                // Spawn a 50 point popup.
                Nearest<ParticleBankComponent>()["50PointIcon"].Do(entityPosition);

                // This comes after the effects and the score, because those read the entity's
                // position and state, which are not available once the part is removed.
                DestroyAndRemove();
            }
        }

        #endregion

        /// <summary>
        /// Fired when any entity collision occurs. Applies the contact's
        /// normal force as damage.
        /// </summary>
        private void OnInitialCollisionDetected(EntityCollidable sender, Collidable other, CollidablePairHandler pair)
        {
            // Only the first contact of a new collision counts. Later contacts in the same pair,
            // and continued resting contact, do no damage.
            ApplyDamage(pair.Contacts[0].NormalForce);
        }
    }
}
