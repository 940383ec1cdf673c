// Replacement for BEPUphysics v1 over Jitter2 2.13.0: only the types and members the game calls.
using System.Collections.Generic;
using System.Linq;
using BEPUphysics.BroadPhaseSystems;
using BEPUphysics.Collidables.Events;
using BEPUphysics.CollisionRuleManagement;
using BEPUphysics.CollisionShapes.ConvexShapes;
using BEPUphysics.Entities;
using BEPUphysics.Materials;
using BEPUphysics.NarrowPhaseSystems.Pairs;
using Jitter2.Collision;
using Jitter2.Collision.Shapes;
using Jitter2.Dynamics;
using Jitter2.LinearMath;
using Microsoft.Xna.Framework;
using JTriangleMesh = Jitter2.Collision.Shapes.TriangleMesh;

namespace BEPUphysics.Collidables
{
    /// <summary>
    /// A broad-phase entry that takes part in collisions and has its own collision rules.
    /// </summary>
    public abstract class Collidable : BroadPhaseEntry, ICollisionRulesOwner
    {
        internal Collidable()
        {
            CollisionRules = new CollisionRules();
        }

        public CollisionRules CollisionRules { get; private set; }

        internal abstract Material ContactMaterial { get; }
    }

    /// <summary>
    /// A fixed triangle mesh: a static Jitter2 body with one triangle shape per triangle, and one
    /// more with the winding turned, since Jitter2's triangles collide from their front only and
    /// the mesh catches bodies from either side.
    /// </summary>
    public class StaticMesh : Collidable, ISpaceObject
    {
        public StaticMesh(Vector3[] vertices, int[] indices)
        {
            JVector[] points = new JVector[vertices.Length];
            for (int i = 0; i < vertices.Length; i++)
            {
                points[i] = vertices[i].ToJitter();
            }
            m_Mesh = new JTriangleMesh(points, indices, true);
            int[] turned = (int[])indices.Clone();
            for (int i = 0; i + 2 < turned.Length; i += 3)
            {
                (turned[i + 1], turned[i + 2]) = (turned[i + 2], turned[i + 1]);
            }
            m_BackMesh = new JTriangleMesh(points, turned, true);
            m_Material = new Material();
        }

        public Material Material
        {
            get { return m_Material; }
            set
            {
                m_Material = value;
                if (m_Body != null)
                {
                    (m_Body.Friction, m_Body.Restitution) = (value.Friction, value.Restitution);
                }
            }
        }

        internal override Material ContactMaterial
        {
            get { return m_Material; }
        }

        void ISpaceObject.OnAdded(Space space)
        {
            m_Body = space.World.CreateRigidBody();
            m_Body.Tag = this;
            m_Body.MotionType = MotionType.Static;
            m_Body.AddShapes(TriangleShape.CreateAllShapes(m_Mesh).Concat(TriangleShape.CreateAllShapes(m_BackMesh)), MassInertiaUpdateMode.Preserve);
            Material = m_Material;
        }

        void ISpaceObject.OnRemoved(Space space)
        {
            space.World.Remove(m_Body);
            m_Body = null;
        }

        private readonly JTriangleMesh m_Mesh;
        private readonly JTriangleMesh m_BackMesh;
        private Material m_Material;
        private RigidBody m_Body;
    }
}

namespace BEPUphysics.Collidables.MobileCollidables
{
    public class EntityCollidable : Collidable
    {
        internal EntityCollidable(Entity entity)
        {
            Entity = entity;
            Shape = new ConvexShape();
            Events = new ContactEventManager();
        }

        public Entity Entity { get; private set; }
        public ConvexShape Shape { get; private set; }
        public ContactEventManager Events { get; private set; }

        internal override Material ContactMaterial
        {
            get { return Entity.Material; }
        }

        /// <summary>
        /// Casts the ray against this entity's own shape where the entity is now.
        /// </summary>
        public bool RayCast(Ray ray, float maximumLength, out RayHit rayHit)
        {
            RigidBodyShape shape = Entity.Shape;
            JQuaternion orientation = Entity.Orientation.ToJitter();
            JVector position = Entity.Position.ToJitter();
            JVector origin = ray.Position.ToJitter();
            JVector direction = ray.Direction.ToJitter();
            bool hit = NarrowPhase.RayCast(in shape, in orientation, in position, in origin, in direction, out float lambda, out JVector normal)
                && lambda <= maximumLength;
            rayHit = new RayHit(ray, lambda, normal);
            return hit;
        }
    }
}

namespace BEPUphysics.CollisionShapes.ConvexShapes
{
    /// <summary>
    /// Shape settings of an entity. Jitter2 collides the exact shape with speculative contacts
    /// and has no margin, so CollisionMargin is only kept.
    /// </summary>
    public class ConvexShape
    {
        internal ConvexShape()
        {
        }

        public float CollisionMargin { get; set; }
    }
}

namespace BEPUphysics.Collidables.Events
{
    public delegate void InitialCollisionDetectedEventHandler<T>(T sender, Collidable other, CollidablePairHandler pair);

    public class ContactEventManager
    {
        internal ContactEventManager()
        {
        }

        /// <summary>
        /// Raised once when the entity starts touching another collidable, after the step that
        /// first pushed them apart.
        /// </summary>
        public event InitialCollisionDetectedEventHandler<MobileCollidables.EntityCollidable> InitialCollisionDetected;

        internal bool HasHandlers
        {
            get { return InitialCollisionDetected != null; }
        }

        internal void Raise(MobileCollidables.EntityCollidable sender, Collidable other, CollidablePairHandler pair)
        {
            InitialCollisionDetected?.Invoke(sender, other, pair);
        }
    }
}

namespace BEPUphysics.NarrowPhaseSystems.Pairs
{
    public class CollidablePairHandler
    {
        internal CollidablePairHandler()
        {
            Contacts = new List<ContactInformation>(4);
        }

        /// <summary>
        /// The pair's contacts, largest normal impulse first.
        /// </summary>
        public List<ContactInformation> Contacts { get; private set; }
    }

    public struct ContactInformation
    {
        /// <summary>
        /// The normal impulse the solver applied at this contact in the last step (1/60 s).
        /// </summary>
        public float NormalForce;
    }
}
