using System.Collections.Generic;
using BEPUphysics;
using BEPUphysics.CollisionRuleManagement;
using BEPUphysics.Constraints.SolverGroups;
using BEPUphysics.Constraints.TwoEntity.JointLimits;
using BEPUphysics.Entities;
using BEPUphysics.Entities.Prefabs;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace Demolition.BuildingParts.Player.HumanHead
{
    /// <summary>
    /// The bodies of the human projectile: a torso with a welded head, and arms and legs hinged
    /// at the shoulders and hips, each a box drawn with the Human model. Their masses are in
    /// scale with the building parts' (0.2 to 1). They are kinematic while the launcher holds
    /// them and become dynamic at launch.
    /// </summary>
    public class Ragdoll
    {
        /// <summary>
        /// Radians.
        /// </summary>
        private const float LIMB_SWING = 0.6f;

        /// <summary>
        /// The torso.
        /// </summary>
        public Entity Body;

        public float TotalMass;

        private readonly List<Part> m_Parts = new List<Part>();

        public Ragdoll(GameObject parent)
        {
            Space space = parent.Nearest<PhysicsSpaceComponent>().Space;

            // The parts are laid out about the torso's centre, which is the launcher's
            // attachment point.
            Body = AddPart(parent, space, Vector3.Zero, new Vector3(0.4f, 0.6f, 0.25f), 0.8f);
            Entity head = AddPart(parent, space, new Vector3(0, 0.45f, 0), new Vector3(0.25f), 0.2f);
            space.Add(new WeldJoint(Body, head));
            for (int side = -1; side <= 1; side += 2)
            {
                Entity arm = AddPart(parent, space, new Vector3(side * 0.28f, 0, 0), new Vector3(0.12f, 0.55f, 0.12f), 0.2f);
                AddHinge(space, arm, new Vector3(side * 0.28f, 0.25f, 0));
                Entity leg = AddPart(parent, space, new Vector3(side * 0.1f, -0.68f, 0), new Vector3(0.15f, 0.7f, 0.15f), 0.3f);
                AddHinge(space, leg, new Vector3(side * 0.1f, -0.32f, 0));
            }

            // The parts meet at their joints, so they must not push each other apart.
            for (int i = 0; i < m_Parts.Count; i++)
            {
                for (int j = i + 1; j < m_Parts.Count; j++)
                {
                    CollisionRules.AddRule(m_Parts[i].Entity, m_Parts[j].Entity, CollisionRule.NoBroadPhase);
                }
            }
        }

        /// <summary>
        /// Places the kinematic parts about the transform's origin.
        /// </summary>
        public void SetTransform(Matrix transform)
        {
            foreach (Part part in m_Parts)
            {
                part.Entity.WorldTransform = Matrix.CreateTranslation(part.Offset) * transform;
            }
        }

        /// <summary>
        /// Makes the parts dynamic; each gets its mass share of the impulse, so all of them move
        /// off at impulse / TotalMass.
        /// </summary>
        public void Launch(Vector3 impulse)
        {
            foreach (Part part in m_Parts)
            {
                part.Entity.BecomeDynamic(part.Mass);
                part.Entity.ApplyImpulse(part.Entity.Position, impulse * (part.Mass / TotalMass));
            }
        }

        /// <summary>
        /// Hinges the limb to the torso at the anchor, about the torso's X axis, within
        /// LIMB_SWING either way.
        /// </summary>
        private void AddHinge(Space space, Entity limb, Vector3 anchor)
        {
            space.Add(new RevoluteJoint(limb, Body, anchor, Vector3.Right));
            space.Add(new RevoluteLimit(limb, Body, Vector3.Right, Vector3.Up, -LIMB_SWING, LIMB_SWING));
        }

        private Entity AddPart(GameObject parent, Space space, Vector3 offset, Vector3 size, float mass)
        {
            Box box = new Box(offset, size.X, size.Y, size.Z);
            // The path predictor's ray casts pass through the human.
            box.CollisionInformation.Tag = new EntityTag { NotTargetable = true };
            // The hinges have no friction: strong damping, with the hinges' limits, stops a
            // limb from swinging on and keeping the room from coming to rest.
            box.AngularDamping = 0.9f;
            space.Add(box);

            ComponentWrapper<ModelComponent> model = new ComponentWrapper<ModelComponent>("HumanPart", parent);
            model.Component.Model = parent.GetContentManager().Load<Model>("Content/Models/Human");
            model.Component.Material = parent.Nearest<MaterialSetComponent>()["Human"];
            // The model is a unit box.
            model.AddComponent(new PreTransformComponent(Matrix.CreateScale(size)));
            model.AddComponent(new EntityComponent(box));

            m_Parts.Add(new Part { Entity = box, Offset = offset, Mass = mass });
            TotalMass += mass;
            return box;
        }

        private class Part
        {
            public Entity Entity;
            public Vector3 Offset;
            public float Mass;
        }
    }
}
