/*
 * Defines a breakable wooden plank with the same 1×1×0.1, 0.2-mass body as the metal plank. Each
 * initial collision feeds the first contact's normal force into ApplyDamage, which drains a damage
 * budget. Once the budget is spent, the plank spawns shatter and score particles at its position,
 * adds 10 to the shared game score and removes itself.
 */
using System;
using BEPUphysics;
using BEPUphysics.Entities.Prefabs;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace Demolition.BuildingParts
{
    public class SmallPlankA : BuildingPart
    {
        /// <summary>
        /// Total normal force the plank absorbs across separate collisions before it breaks: hits
        /// of 0.2 and 0.2 leave 0.15 and then -0.05, so the second hit breaks it.
        /// </summary>
        private const float MAX_DAMAGE = 0.35f;
        private const Int32 SCORE_FOR_DESTROYING = 10;

        private Single m_DamageRemaining;
        private GameStateComponent m_GameState;

        public SmallPlankA(PartSettings partSettings, GameObject buildingRoot, GameObject sceneryRoot)
            : base(partSettings.SettingsString)
        {
            AddPartToParent(partSettings, buildingRoot, sceneryRoot );
            IsDestructible = true;

            Single sizeX = 1.0f;
            Single sizeY = 1.0f;
            Single length = 0.1f;
            Single mass = 0.2f;

            Box entity = new Box(partSettings.Position, sizeX, sizeY, length, mass);
            entity.PositionUpdateMode = BEPUphysics.PositionUpdating.PositionUpdateMode.Continuous;
            entity.CollisionInformation.Shape.CollisionMargin = 0;
            entity.Material = EntityMaterials.RoughFirm;

            AddEntityComponent(entity, partSettings);

            InstancedModelComponent instancedModel = new InstancedModelComponent();
            instancedModel.Model = GetContentManager().Load<Model>("Content/Models/SmallPlankA");
            instancedModel.Material = Nearest<MaterialSetComponent>()["OldWood"];
            AddComponent(instancedModel);

            m_DamageRemaining = MAX_DAMAGE;
            m_GameState = Nearest<GameStateComponent>();

            entity.CollisionInformation.Events.InitialCollisionDetected += new BEPUphysics.Collidables.Events.InitialCollisionDetectedEventHandler<BEPUphysics.Collidables.MobileCollidables.EntityCollidable>(OnInitialCollisionDetected);
        }

        /// <summary>
        /// Damage accumulates over calls; only the call that takes the budget to zero or below
        /// triggers destruction.
        /// </summary>
        public override void ApplyDamage(float amount)
        {
            m_DamageRemaining -= amount;
            if (m_DamageRemaining <= 0.0f)
            {
                // The position is read before DestroyAndRemove so the effects appear where the
                // plank was.
                Vector3 position = Find<EntityComponent>().Entity.Position;

                Nearest<ParticleBankComponent>()["WoodShatter"].Do(position);
                // Parking the budget at MaxValue keeps any further damage that arrives before
                // removal from repeating the effects and the score.
                m_DamageRemaining = Single.MaxValue;

                m_GameState.Score += SCORE_FOR_DESTROYING;
                Nearest<ParticleBankComponent>()["10PointIcon"].Do(position);

                DestroyAndRemove();
            }
        }

        private void OnInitialCollisionDetected(BEPUphysics.Collidables.MobileCollidables.EntityCollidable sender, BEPUphysics.Collidables.Collidable other, BEPUphysics.NarrowPhaseSystems.Pairs.CollidablePairHandler pair)
        {
            // Only the first contact of the pair supplies the damage amount.
            ApplyDamage(pair.Contacts[0].NormalForce);
        }


    }
}
