// Replacement for BEPUphysics v1 over Jitter2 2.13.0: only the types and members the game calls.
using System;
using BEPUphysics.Collidables.MobileCollidables;
using BEPUphysics.CollisionRuleManagement;
using BEPUphysics.Materials;
using BEPUphysics.PositionUpdating;
using Jitter2.Collision.Shapes;
using Jitter2.Dynamics;
using Microsoft.Xna.Framework;

namespace BEPUphysics.Entities
{
    /// <summary>
    /// A rigid body. Made with a mass it is dynamic; made without one it is kinematic: it moves
    /// only where it is put and is pushed by neither collisions nor impulses. In a space a Jitter2
    /// body carries its state; outside one the entity keeps its pose and settings itself.
    /// </summary>
    public abstract class Entity : ISpaceObject, ICollisionRulesOwner
    {
        internal Entity(Vector3 position, float mass)
        {
            m_Position = position;
            m_Orientation = Quaternion.Identity;
            m_Mass = mass;
            m_LinearDamping = 0.03f;
            m_AngularDamping = 0.15f;
            m_IsAffectedByGravity = true;
            m_Material = new Material();
            CollisionInformation = new EntityCollidable(this);
        }

        /// <summary>
        /// Raised after each step in which the entity's body was awake.
        /// </summary>
        public event Action<Entity> PositionUpdated;

        public EntityCollidable CollisionInformation { get; private set; }
        public object Tag { get; set; }

        CollisionRules ICollisionRulesOwner.CollisionRules
        {
            get { return CollisionInformation.CollisionRules; }
        }

        public Vector3 Position
        {
            get { return m_Body != null ? m_Body.Position.ToXna() : m_Position; }
            set
            {
                m_Position = value;
                if (m_Body != null)
                {
                    m_Body.Position = value.ToJitter();
                }
            }
        }

        public Quaternion Orientation
        {
            get { return m_Body != null ? m_Body.Orientation.ToXna() : m_Orientation; }
            set
            {
                m_Orientation = Quaternion.Normalize(value);
                if (m_Body != null)
                {
                    m_Body.Orientation = m_Orientation.ToJitter();
                }
            }
        }

        public Matrix OrientationMatrix
        {
            get { return Matrix.CreateFromQuaternion(Orientation); }
        }

        /// <summary>
        /// Rotation and translation; a matrix that is set must not scale.
        /// </summary>
        public Matrix WorldTransform
        {
            get
            {
                Matrix transform = Matrix.CreateFromQuaternion(Orientation);
                transform.Translation = Position;
                return transform;
            }
            set
            {
                Orientation = Quaternion.CreateFromRotationMatrix(value);
                Position = value.Translation;
            }
        }

        public Vector3 LinearVelocity
        {
            get { return m_Body != null ? m_Body.Velocity.ToXna() : Vector3.Zero; }
        }

        public Vector3 AngularVelocity
        {
            get { return m_Body != null ? m_Body.AngularVelocity.ToXna() : Vector3.Zero; }
        }

        /// <summary>
        /// The fraction of linear velocity lost per second, from 0 to 1.
        /// </summary>
        public float LinearDamping
        {
            set { m_LinearDamping = value; ApplySettings(); }
        }

        /// <summary>
        /// The fraction of angular velocity lost per second, from 0 to 1.
        /// </summary>
        public float AngularDamping
        {
            set { m_AngularDamping = value; ApplySettings(); }
        }

        public bool IsAffectedByGravity
        {
            get { return m_IsAffectedByGravity; }
            set { m_IsAffectedByGravity = value; ApplySettings(); }
        }

        /// <summary>
        /// An always active entity never sleeps, and neither does its island.
        /// </summary>
        public bool IsAlwaysActive
        {
            set { m_IsAlwaysActive = value; ApplySettings(); }
        }

        /// <summary>
        /// Setting it true wakes the body.
        /// </summary>
        public bool IsActive
        {
            set
            {
                if (m_Body != null && value)
                {
                    m_Space.Wake(m_Body);
                }
            }
        }

        public bool IsDynamic
        {
            get { return m_Mass > 0; }
        }

        /// <summary>
        /// Continuous turns on Jitter2's continuous collision detection for the body.
        /// </summary>
        public PositionUpdateMode PositionUpdateMode
        {
            set { m_PositionUpdateMode = value; ApplySettings(); }
        }

        public Material Material
        {
            get { return m_Material; }
            set { m_Material = value; ApplySettings(); }
        }

        /// <summary>
        /// Applies an impulse at a world position; it changes the velocity of a dynamic entity in
        /// a space and does nothing otherwise.
        /// </summary>
        public void ApplyImpulse(Vector3 location, Vector3 impulse)
        {
            if (m_Body != null)
            {
                m_Space.Wake(m_Body);
                m_Body.ApplyImpulse(impulse.ToJitter(), location.ToJitter(), true);
            }
        }

        /// <summary>
        /// Makes the entity dynamic with the given mass, e.g. a kinematic one that is let go.
        /// </summary>
        public void BecomeDynamic(float mass)
        {
            m_Mass = mass;
            if (m_Body != null)
            {
                m_Body.MotionType = MotionType.Dynamic;
                m_Body.SetMassInertia(mass);
            }
        }

        internal RigidBody Body
        {
            get { return m_Body; }
        }

        /// <summary>
        /// The shape in the entity's frame; a new one is made each time the entity enters a
        /// space, since a Jitter2 shape belongs to one body.
        /// </summary>
        internal RigidBodyShape Shape
        {
            get { return m_Shape ?? (m_Shape = CreateShape()); }
        }

        internal abstract RigidBodyShape CreateShape();

        /// <summary>
        /// Called after the shape's size changed; a dynamic body's inertia follows it.
        /// </summary>
        internal void OnShapeChanged()
        {
            if (m_Body != null && IsDynamic)
            {
                m_Body.SetMassInertia(m_Mass);
            }
        }

        internal void RaisePositionUpdated()
        {
            PositionUpdated?.Invoke(this);
        }

        void ISpaceObject.OnAdded(Space space)
        {
            m_Space = space;
            m_Shape = CreateShape();
            m_Body = space.World.CreateRigidBody();
            m_Body.Tag = CollisionInformation;
            m_Body.AddShape(m_Shape);
            if (IsDynamic)
            {
                m_Body.SetMassInertia(m_Mass);
            }
            else
            {
                m_Body.MotionType = MotionType.Kinematic;
            }
            Position = m_Position;
            Orientation = m_Orientation;
            ApplySettings();
            space.AddEntity(this);
        }

        void ISpaceObject.OnRemoved(Space space)
        {
            m_Position = Position;
            m_Orientation = Orientation;
            space.RemoveEntity(this);
            space.World.Remove(m_Body);
            m_Body = null;
            m_Space = null;
        }

        /// <summary>
        /// Jitter2 damps per step: the per-second fraction d becomes 1 - (1 - d)^(step length).
        /// </summary>
        private void ApplySettings()
        {
            if (m_Body == null)
            {
                return;
            }
            m_Body.AffectedByGravity = m_IsAffectedByGravity;
            m_Body.EnableCcd = m_PositionUpdateMode == PositionUpdateMode.Continuous;
            m_Body.Friction = m_Material.Friction;
            m_Body.Restitution = m_Material.Restitution;
            m_Body.Damping = (PerStep(m_LinearDamping), PerStep(m_AngularDamping));
            m_Body.DeactivationTime = m_IsAlwaysActive ? TimeSpan.MaxValue : TimeSpan.FromSeconds(1);
        }

        private static float PerStep(float damping)
        {
            return 1f - (float)Math.Pow(1f - MathHelper.Clamp(damping, 0, 1), Space.TIME_STEP);
        }

        private float m_Mass;
        private Space m_Space;
        private RigidBody m_Body;
        private RigidBodyShape m_Shape;
        private Vector3 m_Position;
        private Quaternion m_Orientation;
        private float m_LinearDamping;
        private float m_AngularDamping;
        private bool m_IsAffectedByGravity;
        private bool m_IsAlwaysActive;
        private PositionUpdateMode m_PositionUpdateMode;
        private Material m_Material;
    }
}

namespace BEPUphysics.PositionUpdating
{
    public enum PositionUpdateMode
    {
        Discrete,
        /// <summary>
        /// Sweeps fast bodies so that they do not pass through thin ones between steps.
        /// </summary>
        Continuous
    }
}
