/*
 * Builds a physics platform hung from four ropes that a moving object can cut. The constructor
 * creates a dynamic platform box, an anchor box made without a mass 2.5 units above it, and a
 * distance joint from each corner up to that anchor. It also adds a stretched rope model and a
 * thin trigger box for each joint. Each time the platform's position updates, every remaining
 * rope's model and trigger box are re-aimed between the joint's two current end points. When a
 * dynamic entity first touches a trigger box, that rope's joint, box and model are removed and its
 * array slots are set to null, which the position handler then skips.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;
using TalneTix.GameFramework.Graphics;
using BEPUphysics;
using BEPUphysics.AnisotropicFriction;
using BEPUphysics.Collidables;
using BEPUphysics.Collidables.Events;
using BEPUphysics.Collidables.MobileCollidables;
using BEPUphysics.CollisionRuleManagement;
using BEPUphysics.CollisionShapes.ConvexShapes;
using BEPUphysics.Constraints.SingleEntity;
using BEPUphysics.Constraints.TwoEntity.Joints;
using BEPUphysics.Constraints.TwoEntity.Motors;
using BEPUphysics.Constraints.TwoEntity.Motors.Servo;
using BEPUphysics.DataStructures;
using BEPUphysics.EntityStateManagement;
using BEPUphysics.Entities;
using BEPUphysics.Entities.Prefabs;
using BEPUphysics.NarrowPhaseSystems.Pairs;
using BEPUphysics.PhysicsDrawer.Lines;
using BEPUphysics.PositionUpdating;
using BEPUphysics.MaterialMixing;
using BEPUphysics.NarrowPhaseSystems.Manifolds;
using BEPUphysics.CollisionTests;

namespace Demolition.BuildingParts
{
    public class HangingPlatform : BuildingPart
    {
        Box m_PlatformBox;
        Space m_Space;
        /// <summary>
        /// Index i in the rope, model and volume arrays refers to the same corner, and a cut rope
        /// leaves null at that index in all three.
        /// </summary>
        DistanceJoint[] m_Ropes = new DistanceJoint[4];
        InstancedModelComponent[] m_RopeModels = new InstancedModelComponent[4];
        Box[] m_RopeVolumes = new Box[4];

        public HangingPlatform(PartSettings partSettings, GameObject buildingRoot, GameObject sceneryRoot)
            :
            base(partSettings.SettingsString)
        {
            AddPartToParent(partSettings, buildingRoot, sceneryRoot);

            float width = 4.0f;
            float height = 0.2f;
            float length = 4.0f;
            float mass = 1.0f;
            m_PlatformBox = new Box(partSettings.Position, width, height, length, mass);
            m_PlatformBox.CollisionInformation.Shape.CollisionMargin = 0.01f;
            m_PlatformBox.LinearDamping = 0.5f;
            m_PlatformBox.AngularDamping = 0.5f;

            AddEntityComponent(m_PlatformBox, partSettings);

            m_Space = Nearest<PhysicsSpaceComponent>().Space;
            var anchorParentOffset = new Vector3(0, 2.5f, 0);
            // Made without a mass, so in BEPU this anchor is kinematic and stays where it is while
            // the ropes hang from it.
            var anchorParent = new Box(partSettings.Position + anchorParentOffset, width, height, length);
            m_Space.Add(anchorParent);

            Vector3[] worldAnchorOffsets = new Vector3[4];
            const float Shortener = 0.95f;
            // Corners sit at 95% of the half width, inside the edges: a half width of 2 gives
            // offsets of ±1.9 in X and Z. Z also uses HalfWidth, which matches the half length
            // here because both sizes are 4.
            worldAnchorOffsets[0] = new Vector3(1, 0, 1) * m_PlatformBox.HalfWidth * Shortener + partSettings.Position;
            worldAnchorOffsets[1] = new Vector3(-1, 0, 1) * m_PlatformBox.HalfWidth * Shortener + partSettings.Position;
            worldAnchorOffsets[2] = new Vector3(-1, 0, -1) * m_PlatformBox.HalfWidth * Shortener + partSettings.Position;
            worldAnchorOffsets[3] = new Vector3(1, 0, -1) * m_PlatformBox.HalfWidth * Shortener + partSettings.Position;
            for (int i = 0; i < worldAnchorOffsets.Length; i++)
            {
                // Raising each point by the half height puts it on the top face, 0.1 above the
                // centre. The other end is exactly 2.5 higher, so each joint starts with a rope
                // length of 2.5.
                worldAnchorOffsets[i].Y += m_PlatformBox.HalfHeight;
                m_Ropes[i] = new DistanceJoint
                (
                    m_PlatformBox, anchorParent,
                    worldAnchorOffsets[i], worldAnchorOffsets[i] + anchorParentOffset
                );
                m_Space.Add(m_Ropes[i]);
            }

            var ropeModel = GetContentManager().Load<Model>("Content/Models/Rope");
            var ropeMaterial = Nearest<MaterialSetComponent>()["Rope"];
            for (int i = 0; i < m_RopeModels.Length; i++)
            {
                m_RopeModels[i] = new InstancedModelComponent();
                m_RopeModels[i].Material = ropeMaterial;
                m_RopeModels[i].Model = ropeModel;
                Add(new ComponentWrapper<InstancedModelComponent>(this, m_RopeModels[i]));
                // Stretches the mesh along Y to the 2.5 rope length. The translation set next is
                // only a starting value, because Platform_PositionUpdated replaces this
                // component's World each time the platform moves.
                m_RopeModels[i].Owner.AddComponent(new PreTransformComponent(Matrix.CreateScale(new Vector3(1, anchorParentOffset.Y, 1))));
                m_RopeModels[i].Owner.AddComponent(new PostTransformComponent(Matrix.CreateTranslation(worldAnchorOffsets[i] + anchorParentOffset / 2)));
            }

            for (int i = 0; i < m_RopeVolumes.Length; i++)
            {
                // The trigger box covers the rope: 0.05 thick, 2.5 tall and centred midway between
                // the rope's two ends.
                m_RopeVolumes[i] = new Box(worldAnchorOffsets[i] + anchorParentOffset / 2, 0.05f, anchorParentOffset.Y, 0.05f);
                m_RopeVolumes[i].CollisionInformation.Tag = new EntityTag() { NotTargetable = true };
                // Each box's ends reach the platform and the anchor, and the platform is dynamic.
                // Without these rules the collision handler below would cut every rope at once.
                CollisionRules.AddRule(m_RopeVolumes[i], m_PlatformBox, CollisionRule.NoBroadPhase);
                CollisionRules.AddRule(m_RopeVolumes[i], anchorParent, CollisionRule.NoBroadPhase);
                m_RopeVolumes[i].CollisionInformation.Events.InitialCollisionDetected += new InitialCollisionDetectedEventHandler<EntityCollidable>(RopeVolume_InitialCollisionDetected);
                m_Space.Add(m_RopeVolumes[i]);
            }

            m_PlatformBox.PositionUpdated += new Action<Entity>(Platform_PositionUpdated);

            var platformModel = new ModelComponent();
            platformModel.Model = GetContentManager().Load<Model>("Content/Models/HangingPlatform");
            platformModel.Material = Nearest<MaterialSetComponent>()["Carpet"];
            AddComponent(platformModel);
        }

        private void Platform_PositionUpdated(Entity entity)
        {
            for (int i = 0; i < m_Ropes.Length; i++)
            {
                if (m_Ropes[i] != null)
                {
                    // Both ends are recomputed in world space from the joint's local anchors, so
                    // the drawn rope follows the platform as it swings.
                    var worldA = Vector3.Transform(m_Ropes[i].LocalAnchorA, m_Ropes[i].ConnectionA.WorldTransform);
                    var worldB = Vector3.Transform(m_Ropes[i].LocalAnchorB, m_Ropes[i].ConnectionB.WorldTransform);
                    var middle = (worldA + worldB) / 2f;
                    var direction = worldA - worldB;
                    direction.Normalize();
                    // Gives the angle between the rope and straight down, in radians: a rope
                    // hanging straight down has a dot product of 1 and an angle of 0.
                    var angle = (float)Math.Acos(Vector3.Dot(direction, Vector3.Down));
                    var axis = Vector3.Cross(Vector3.Down, direction);
                    axis.Normalize();
                    // When the rope is exactly vertical the cross product is zero and normalizing
                    // it gives NaN. Any axis works in that case because the angle is 0.
                    if (float.IsNaN(axis.X))
                        axis = Vector3.Right;
                    var t = m_RopeModels[i].Owner.Find<PostTransformComponent>();
                    t.World = Matrix.CreateFromAxisAngle(axis, angle);
                    t.World.Translation = middle;
                    // The trigger box takes the same rotation and centre, so it stays over the
                    // visible rope.
                    m_RopeVolumes[i].WorldTransform = t.World;
                }
            }
        }

        private void RopeVolume_InitialCollisionDetected(EntityCollidable sender, Collidable other, CollidablePairHandler pair)
        {
            var otherEntity = other as EntityCollidable;
            if (otherEntity != null && otherEntity.Entity.IsDynamic)
            {
                // Finds which rope the touched box belongs to. If that slot has already been
                // cleared, nothing is found and the event is ignored.
                int index = -1;
                for (int i = 0; i < m_RopeVolumes.Length; i++)
                {
                    if (m_RopeVolumes[i] == sender.Entity)
                    {
                        index = i;
                    }
                }
                if (index == -1)
                {
                    return;
                }
                
                // Removing the joint is what lets that corner drop, and nulling each slot makes
                // Platform_PositionUpdated skip it from then on.
                m_Space.Remove(m_RopeVolumes[index]);
                m_RopeVolumes[index] = null;
                m_Space.Remove(m_Ropes[index]);
                m_Ropes[index] = null;
                m_RopeModels[index].Visible = false;
                m_RopeModels[index].Owner.Remove();
                m_RopeModels[index].Owner.Components.Remove(m_RopeModels[index]);
                m_RopeModels[index] = null;
                // Wakes the platform so it reacts to the lost support instead of staying at rest
                // where it hung.
                m_PlatformBox.IsActive = true;
                Nearest<SoundBankComponent>().Play("CableSnap");
                
            }
        }
    }
}
