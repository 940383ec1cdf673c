// Replacement for BEPUphysics v1 over Jitter2 2.13.0: only the types and members the game calls.
using System;
using System.Collections.Generic;
using BEPUphysics.BroadPhaseSystems;
using BEPUphysics.Collidables;
using BEPUphysics.Collidables.MobileCollidables;
using BEPUphysics.CollisionRuleManagement;
using BEPUphysics.Entities;
using BEPUphysics.Materials;
using BEPUphysics.NarrowPhaseSystems.Pairs;
using Jitter2;
using Jitter2.Collision;
using Jitter2.Collision.Shapes;
using Jitter2.Dynamics;
using Jitter2.LinearMath;
using Microsoft.Xna.Framework;

namespace BEPUphysics
{
    /// <summary>
    /// The physics world, a Jitter2 World stepped in fixed steps of 1/60 s. Gravity starts at
    /// zero, as in BEPUphysics; the owner sets ForceUpdater.Gravity.
    /// </summary>
    public class Space
    {
        internal const float TIME_STEP = 1f / 60f;
        private const int MAX_STEPS_PER_UPDATE = 3;

        public Space()
        {
            World = new World();
            World.Gravity = JVector.Zero;
            Filters filters = new Filters(World);
            World.BroadPhaseFilter = filters;
            World.NarrowPhaseFilter = filters;
            ForceUpdater = new ForceUpdater(World);
            BroadPhase = new BroadPhase(World);
            ThreadManager = new ThreadManager();
            m_RayPreFilter = proxy => m_RayFilter(OwnerOf(proxy));
        }

        public ForceUpdater ForceUpdater { get; private set; }
        public BroadPhase BroadPhase { get; private set; }
        public ThreadManager ThreadManager { get; private set; }
        internal World World { get; private set; }

        public void Add(ISpaceObject spaceObject)
        {
            spaceObject.OnAdded(this);
        }

        public void Remove(ISpaceObject spaceObject)
        {
            spaceObject.OnRemoved(this);
        }

        /// <summary>
        /// Runs as many steps of 1/60 s as the elapsed time covers and carries the rest over; at
        /// most three per call, dropping the time beyond so that a slow frame does not snowball.
        /// </summary>
        public void Update(float dt)
        {
            m_TimeRemainder += dt;
            // The tolerance keeps a frame of 1/60 s from missing its step through rounding.
            for (int i = 0; i < MAX_STEPS_PER_UPDATE && m_TimeRemainder >= TIME_STEP * 0.99f; i++)
            {
                Step();
                m_TimeRemainder -= TIME_STEP;
            }
            m_TimeRemainder = Math.Min(m_TimeRemainder, TIME_STEP);
        }

        /// <summary>
        /// Finds the nearest hit along the ray within maximumLength (in units of the ray's
        /// direction) among the entries the filter accepts.
        /// </summary>
        public bool RayCast(Ray ray, float maximumLength, Func<BroadPhaseEntry, bool> filter, out RayCastResult result)
        {
            m_RayFilter = filter;
            bool hit = World.DynamicTree.RayCast(ray.Position.ToJitter(), ray.Direction.ToJitter(), maximumLength,
                filter == null ? null : m_RayPreFilter, null, out IDynamicTreeProxy _, out JVector normal, out float lambda);
            m_RayFilter = null;
            result = new RayCastResult { HitData = new RayHit(ray, lambda, normal) };
            return hit;
        }

        internal static BroadPhaseEntry OwnerOf(IDynamicTreeProxy proxy)
        {
            return (BroadPhaseEntry)((RigidBodyShape)proxy).RigidBody.Tag;
        }

        internal void AddEntity(Entity entity)
        {
            m_Entities.Add(entity);
            entity.Body.BeginCollide += OnBeginCollide;
            entity.Body.EndCollide += OnEndCollide;
        }

        internal void RemoveEntity(Entity entity)
        {
            m_Entities.Remove(entity);
            m_Pending.RemoveAll(p => p.Body1 == entity.Body || p.Body2 == entity.Body);
        }

        /// <summary>
        /// Wakes a dynamic body now and once more after the next step, since an island that
        /// reaches its sleep time in that step would otherwise fall asleep again at once.
        /// </summary>
        internal void Wake(RigidBody body)
        {
            if (body.MotionType == MotionType.Dynamic)
            {
                body.SetActivationState(true);
                m_Waking.Add(body);
            }
        }

        private void Step()
        {
            World.Step(TIME_STEP, ThreadManager.ThreadCount > 0);
            foreach (RigidBody body in m_Waking)
            {
                if (body.IsValid)
                {
                    body.SetActivationState(true);
                }
            }
            m_Waking.Clear();
            RaiseCollisionEvents();

            m_Updated.Clear();
            m_Updated.AddRange(m_Entities);
            foreach (Entity entity in m_Updated)
            {
                if (entity.Body != null && entity.Body.IsActive)
                {
                    entity.RaisePositionUpdated();
                }
            }
        }

        /// <summary>
        /// Jitter2 reports a new pair while it steps. The pair waits until a step has solved it
        /// with a positive normal impulse, so the event carries the force of the real hit; a
        /// predicted contact that never touches raises nothing.
        /// </summary>
        private void OnBeginCollide(Arbiter arbiter)
        {
            if ((HasHandlers(arbiter.Body1) || HasHandlers(arbiter.Body2)) && !m_Pending.Exists(p => p.Arbiter == arbiter))
            {
                m_Pending.Add((arbiter, arbiter.Body1, arbiter.Body2));
            }
        }

        private void OnEndCollide(Arbiter arbiter)
        {
            m_Pending.RemoveAll(p => p.Arbiter == arbiter);
        }

        private static bool HasHandlers(RigidBody body)
        {
            EntityCollidable collidable = body.Tag as EntityCollidable;
            return collidable != null && collidable.Events.HasHandlers;
        }

        private void RaiseCollisionEvents()
        {
            m_Raising.Clear();
            m_Raising.AddRange(m_Pending);
            foreach ((Arbiter Arbiter, RigidBody Body1, RigidBody Body2) pending in m_Raising)
            {
                Arbiter arbiter = pending.Arbiter;
                // A handler may have removed an entity and with it the pair. Jitter2 pools
                // arbiters, so one that now joins other bodies has ended.
                if (!m_Pending.Contains(pending) || arbiter.Handle.IsZero || arbiter.Body1 != pending.Body1 || arbiter.Body2 != pending.Body2)
                {
                    m_Pending.Remove(pending);
                    continue;
                }

                // Bits 4 to 7 of the usage mask mark the contacts used in the last solve.
                ref ContactData data = ref arbiter.Handle.Data;
                float[] impulses = { data.Contact0.Impulse, data.Contact1.Impulse, data.Contact2.Impulse, data.Contact3.Impulse };
                CollidablePairHandler pair = new CollidablePairHandler();
                for (int i = 0; i < 4; i++)
                {
                    if ((data.UsageMask & (16u << i)) != 0)
                    {
                        pair.Contacts.Add(new ContactInformation { NormalForce = impulses[i] });
                    }
                }
                pair.Contacts.Sort((x, y) => y.NormalForce.CompareTo(x.NormalForce));
                if (pair.Contacts.Count == 0 || pair.Contacts[0].NormalForce <= 0)
                {
                    continue;
                }

                m_Pending.Remove(pending);
                Collidable a = (Collidable)arbiter.Body1.Tag;
                Collidable b = (Collidable)arbiter.Body2.Tag;
                (a as EntityCollidable)?.Events.Raise((EntityCollidable)a, b, pair);
                (b as EntityCollidable)?.Events.Raise((EntityCollidable)b, a, pair);
            }
        }

        /// <summary>
        /// Collision rules decide which pairs Jitter2 tests; material interactions set the
        /// friction and restitution of a pair's arbiter before its contacts are made.
        /// </summary>
        private sealed class Filters : IBroadPhaseFilter, INarrowPhaseFilter
        {
            public Filters(World world)
            {
                m_World = world;
            }

            public bool Filter(IDynamicTreeProxy proxyA, IDynamicTreeProxy proxyB)
            {
                Collidable a = (Collidable)OwnerOf(proxyA);
                Collidable b = (Collidable)OwnerOf(proxyB);
                return a != b && CollisionRules.AllowsCollision(a.CollisionRules, b.CollisionRules);
            }

            public bool Filter(RigidBodyShape shapeA, RigidBodyShape shapeB, ref JVector pointA, ref JVector pointB, ref JVector normal, ref float penetration)
            {
                if (!m_EdgeFilter.Filter(shapeA, shapeB, ref pointA, ref pointB, ref normal, ref penetration))
                {
                    return false;
                }
                InteractionProperties properties;
                if (MaterialManager.MaterialInteractions.Count > 0 &&
                    MaterialManager.TryGetInteraction(((Collidable)shapeA.RigidBody.Tag).ContactMaterial,
                        ((Collidable)shapeB.RigidBody.Tag).ContactMaterial, out properties))
                {
                    // Jitter2 keys an arbiter by the shape ids, lower first.
                    RigidBodyShape first = shapeA.ShapeId < shapeB.ShapeId ? shapeA : shapeB;
                    RigidBodyShape second = first == shapeA ? shapeB : shapeA;
                    m_World.GetOrCreateArbiter(first.ShapeId, second.ShapeId, first.RigidBody, second.RigidBody, out Arbiter arbiter);
                    arbiter.Handle.Data.Friction = Material.ToFriction(properties.StaticFriction, properties.KineticFriction);
                    arbiter.Handle.Data.Restitution = Material.ToRestitution(properties.Bounciness);
                }
                return true;
            }

            private readonly World m_World;
            private readonly TriangleEdgeCollisionFilter m_EdgeFilter = new TriangleEdgeCollisionFilter();
        }

        private readonly List<Entity> m_Entities = new List<Entity>();
        private readonly List<Entity> m_Updated = new List<Entity>();
        private readonly List<(Arbiter Arbiter, RigidBody Body1, RigidBody Body2)> m_Pending = new List<(Arbiter, RigidBody, RigidBody)>();
        private readonly List<(Arbiter Arbiter, RigidBody Body1, RigidBody Body2)> m_Raising = new List<(Arbiter, RigidBody, RigidBody)>();
        private readonly List<RigidBody> m_Waking = new List<RigidBody>();
        private readonly DynamicTree.RayCastFilterPre m_RayPreFilter;
        private Func<BroadPhaseEntry, bool> m_RayFilter;
        private float m_TimeRemainder;
    }

    public interface ISpaceObject
    {
        internal void OnAdded(Space space);
        internal void OnRemoved(Space space);
    }

    public class ForceUpdater
    {
        internal ForceUpdater(World world)
        {
            m_World = world;
        }

        public Vector3 Gravity
        {
            get { return m_World.Gravity.ToXna(); }
            set { m_World.Gravity = value.ToJitter(); }
        }

        private readonly World m_World;
    }

    /// <summary>
    /// Once a thread is added the space steps with Jitter2's thread pool.
    /// </summary>
    public class ThreadManager
    {
        internal ThreadManager()
        {
        }

        public void AddThread()
        {
            ThreadCount++;
        }

        internal int ThreadCount { get; private set; }
    }

    public struct RayCastResult
    {
        public RayHit HitData;
    }

    /// <summary>
    /// A ray hit: where, the surface normal there, and T, the distance along the ray in units of
    /// the ray's direction.
    /// </summary>
    public struct RayHit
    {
        internal RayHit(Ray ray, float lambda, JVector normal)
        {
            Location = ray.Position + ray.Direction * lambda;
            Normal = normal.ToXna();
            T = lambda;
        }

        public Vector3 Location;
        public Vector3 Normal;
        public float T;
    }

    internal static class JitterConversions
    {
        public static JVector ToJitter(this Vector3 v) => new JVector(v.X, v.Y, v.Z);
        public static Vector3 ToXna(this JVector v) => new Vector3(v.X, v.Y, v.Z);
        public static JQuaternion ToJitter(this Quaternion q) => new JQuaternion(q.X, q.Y, q.Z, q.W);
        public static Quaternion ToXna(this JQuaternion q) => new Quaternion(q.X, q.Y, q.Z, q.W);
    }
}
