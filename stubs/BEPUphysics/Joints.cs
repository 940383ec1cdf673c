// Replacement for BEPUphysics v1 over Jitter2 2.13.0: only the types and members the game calls.
using System.Collections.Generic;
using BEPUphysics.Constraints.TwoEntity.Joints;
using BEPUphysics.Entities;
using Jitter2;
using Jitter2.Dynamics.Constraints;
using Microsoft.Xna.Framework;
using JDistanceLimit = Jitter2.Dynamics.Constraints.DistanceLimit;
using JWeldJoint = Jitter2.Dynamics.Constraints.WeldJoint;

namespace BEPUphysics.Constraints
{
    /// <summary>
    /// Base of the joints and motors. Anchors and axes given in world space are kept in the
    /// frames of the entities they belong to; the Jitter2 constraints are made from them when the
    /// joint enters a space (its entities must be in that space) and removed when it leaves. For
    /// two entities A and B, Jitter2's first body is B and its second is A, so limits and servo
    /// goals measure A relative to B.
    /// </summary>
    public abstract class SolverUpdateable : ISpaceObject
    {
        internal SolverUpdateable()
        {
        }

        void ISpaceObject.OnAdded(Space space)
        {
            m_World = space.World;
            Build(space.World, m_Constraints);
        }

        void ISpaceObject.OnRemoved(Space space)
        {
            // Removing an entity already took away the constraints on it.
            foreach (Constraint constraint in m_Constraints)
            {
                if (constraint.IsValid)
                {
                    m_World.Remove(constraint);
                }
            }
            m_Constraints.Clear();
            m_World = null;
        }

        internal abstract void Build(World world, List<Constraint> constraints);

        internal static Vector3 ToLocal(Entity entity, Vector3 point)
        {
            return Vector3.Transform(point, Matrix.Invert(entity.WorldTransform));
        }

        internal static Vector3 ToWorld(Entity entity, Vector3 point)
        {
            return Vector3.Transform(point, entity.WorldTransform);
        }

        internal static Vector3 DirectionToLocal(Entity entity, Vector3 direction)
        {
            return Vector3.Transform(direction, Quaternion.Inverse(entity.Orientation));
        }

        internal static Vector3 DirectionToWorld(Entity entity, Vector3 direction)
        {
            return Vector3.Transform(direction, entity.Orientation);
        }

        private readonly List<Constraint> m_Constraints = new List<Constraint>();
        private World m_World;
    }

    /// <summary>
    /// A spring: stiffness (torque per radian of error) and damping (torque per radian per
    /// second). Over a step h Jitter2 takes them as softness 1 / (c + h k) and bias
    /// h k / (c + h k).
    /// </summary>
    public class SpringSettings
    {
        internal SpringSettings(System.Action changed)
        {
            m_Changed = changed;
            m_Stiffness = 600000;
            m_Damping = 90000;
        }

        public float StiffnessConstant
        {
            get { return m_Stiffness; }
            set
            {
                m_Stiffness = value;
                m_Changed();
            }
        }

        public float DampingConstant
        {
            get { return m_Damping; }
            set
            {
                m_Damping = value;
                m_Changed();
            }
        }

        internal float Softness
        {
            get { return 1f / (m_Damping + Space.TIME_STEP * m_Stiffness); }
        }

        internal float Bias
        {
            get { return Space.TIME_STEP * m_Stiffness / (m_Damping + Space.TIME_STEP * m_Stiffness); }
        }

        private readonly System.Action m_Changed;
        private float m_Stiffness;
        private float m_Damping;
    }
}

namespace BEPUphysics.Constraints.SolverGroups
{
    /// <summary>
    /// A hinge: A and B share the anchor and turn relative to each other only about the free axis.
    /// </summary>
    public class RevoluteJoint : SolverUpdateable
    {
        public RevoluteJoint(Entity connectionA, Entity connectionB, Vector3 anchor, Vector3 freeAxis)
        {
            m_ConnectionA = connectionA;
            m_ConnectionB = connectionB;
            m_Anchor = ToLocal(connectionB, anchor);
            m_Axis = DirectionToLocal(connectionB, freeAxis);
        }

        internal override void Build(World world, List<Constraint> constraints)
        {
            HingeJoint hinge = new HingeJoint(world, m_ConnectionB.Body, m_ConnectionA.Body,
                ToWorld(m_ConnectionB, m_Anchor).ToJitter(), DirectionToWorld(m_ConnectionB, m_Axis).ToJitter());
            constraints.AddRange(hinge.Constraints);
        }

        private readonly Entity m_ConnectionA;
        private readonly Entity m_ConnectionB;
        private readonly Vector3 m_Anchor;
        private readonly Vector3 m_Axis;
    }

    /// <summary>
    /// Holds two entities together as they are, at the midpoint of their positions, until it is
    /// removed from the space.
    /// </summary>
    public class WeldJoint : SolverUpdateable
    {
        public WeldJoint(Entity connectionA, Entity connectionB)
        {
            m_ConnectionA = connectionA;
            m_ConnectionB = connectionB;
            m_Anchor = ToLocal(connectionA, (connectionA.Position + connectionB.Position) / 2);
            BallSocketJoint = new BallSocketJoint();
        }

        /// <summary>
        /// The linear part of the weld.
        /// </summary>
        public BallSocketJoint BallSocketJoint { get; private set; }

        internal override void Build(World world, List<Constraint> constraints)
        {
            JWeldJoint weld = new JWeldJoint(world, m_ConnectionA.Body, m_ConnectionB.Body, ToWorld(m_ConnectionA, m_Anchor).ToJitter());
            BallSocketJoint.Constraint = weld.BallSocket;
            constraints.AddRange(weld.Constraints);
        }

        private readonly Entity m_ConnectionA;
        private readonly Entity m_ConnectionB;
        private readonly Vector3 m_Anchor;
    }
}

namespace BEPUphysics.Constraints.TwoEntity.Joints
{
    /// <summary>
    /// Keeps the two anchors at the distance they had when the joint was made.
    /// </summary>
    public class DistanceJoint : SolverUpdateable
    {
        public DistanceJoint(Entity connectionA, Entity connectionB, Vector3 anchorA, Vector3 anchorB)
        {
            ConnectionA = connectionA;
            ConnectionB = connectionB;
            LocalAnchorA = ToLocal(connectionA, anchorA);
            LocalAnchorB = ToLocal(connectionB, anchorB);
            m_Distance = (anchorB - anchorA).Length();
        }

        public Entity ConnectionA { get; private set; }
        public Entity ConnectionB { get; private set; }

        /// <summary>
        /// The anchor on A in A's local frame.
        /// </summary>
        public Vector3 LocalAnchorA { get; private set; }

        /// <summary>
        /// The anchor on B in B's local frame.
        /// </summary>
        public Vector3 LocalAnchorB { get; private set; }

        internal override void Build(World world, List<Constraint> constraints)
        {
            JDistanceLimit limit = world.CreateConstraint<JDistanceLimit>(ConnectionA.Body, ConnectionB.Body);
            limit.Initialize(ToWorld(ConnectionA, LocalAnchorA).ToJitter(), ToWorld(ConnectionB, LocalAnchorB).ToJitter());
            limit.TargetDistance = m_Distance;
            constraints.Add(limit);
        }

        private readonly float m_Distance;
    }

    /// <summary>
    /// Keeps an anchor of B on a plane fixed to A.
    /// </summary>
    public class PointOnPlaneJoint : SolverUpdateable
    {
        public PointOnPlaneJoint(Entity connectionA, Entity connectionB, Vector3 planeAnchor, Vector3 planeNormal, Vector3 pointAnchor)
        {
            m_ConnectionA = connectionA;
            m_ConnectionB = connectionB;
            m_PlaneAnchor = ToLocal(connectionA, planeAnchor);
            m_PlaneNormal = DirectionToLocal(connectionA, planeNormal);
            m_PointAnchor = ToLocal(connectionB, pointAnchor);
        }

        internal override void Build(World world, List<Constraint> constraints)
        {
            PointOnPlane joint = world.CreateConstraint<PointOnPlane>(m_ConnectionA.Body, m_ConnectionB.Body);
            joint.Initialize(DirectionToWorld(m_ConnectionA, m_PlaneNormal).ToJitter(),
                ToWorld(m_ConnectionA, m_PlaneAnchor).ToJitter(), ToWorld(m_ConnectionB, m_PointAnchor).ToJitter());
            constraints.Add(joint);
        }

        private readonly Entity m_ConnectionA;
        private readonly Entity m_ConnectionB;
        private readonly Vector3 m_PlaneAnchor;
        private readonly Vector3 m_PlaneNormal;
        private readonly Vector3 m_PointAnchor;
    }

    /// <summary>
    /// The shared-anchor part of a weld.
    /// </summary>
    public class BallSocketJoint
    {
        internal BallSocketJoint()
        {
        }

        /// <summary>
        /// The linear impulse the joint applied in the last step (1/60 s); zero outside a space.
        /// </summary>
        public Vector3 TotalImpulse
        {
            get { return Constraint != null && Constraint.IsValid ? Constraint.Impulse.ToXna() : Vector3.Zero; }
        }

        internal BallSocket Constraint { get; set; }
    }
}

namespace BEPUphysics.Constraints.TwoEntity.JointLimits
{
    /// <summary>
    /// Limits how far A turns relative to B about the axis, counted from their poses when the
    /// limit enters the space. The measurement axis is not needed for that.
    /// </summary>
    public class RevoluteLimit : SolverUpdateable
    {
        public RevoluteLimit(Entity connectionA, Entity connectionB, Vector3 axis, Vector3 measurementAxis, float minimumAngle, float maximumAngle)
        {
            m_ConnectionA = connectionA;
            m_ConnectionB = connectionB;
            m_AxisA = DirectionToLocal(connectionA, axis);
            m_AxisB = DirectionToLocal(connectionB, axis);
            m_Limit = new AngularLimit(Jitter2.LinearMath.JAngle.FromRadian(minimumAngle), Jitter2.LinearMath.JAngle.FromRadian(maximumAngle));
        }

        internal override void Build(World world, List<Constraint> constraints)
        {
            TwistAngle twist = world.CreateConstraint<TwistAngle>(m_ConnectionB.Body, m_ConnectionA.Body);
            twist.Initialize(DirectionToWorld(m_ConnectionB, m_AxisB).ToJitter(), DirectionToWorld(m_ConnectionA, m_AxisA).ToJitter(), m_Limit);
            constraints.Add(twist);
        }

        private readonly Entity m_ConnectionA;
        private readonly Entity m_ConnectionB;
        private readonly Vector3 m_AxisA;
        private readonly Vector3 m_AxisB;
        private readonly AngularLimit m_Limit;
    }

    /// <summary>
    /// Keeps the distance between two anchors between a minimum and a maximum, both of which can
    /// change at any time.
    /// </summary>
    public class DistanceLimit : SolverUpdateable
    {
        public DistanceLimit(Entity connectionA, Entity connectionB, Vector3 anchorA, Vector3 anchorB, float minimumLength, float maximumLength)
        {
            m_ConnectionA = connectionA;
            m_ConnectionB = connectionB;
            m_AnchorA = ToLocal(connectionA, anchorA);
            m_AnchorB = ToLocal(connectionB, anchorB);
            m_Minimum = minimumLength;
            m_Maximum = maximumLength;
        }

        public float MinimumLength
        {
            get { return m_Minimum; }
            set
            {
                m_Minimum = value;
                ApplyLimits();
            }
        }

        public float MaximumLength
        {
            get { return m_Maximum; }
            set
            {
                m_Maximum = value;
                ApplyLimits();
            }
        }

        internal override void Build(World world, List<Constraint> constraints)
        {
            m_Limit = world.CreateConstraint<JDistanceLimit>(m_ConnectionA.Body, m_ConnectionB.Body);
            m_Limit.Initialize(ToWorld(m_ConnectionA, m_AnchorA).ToJitter(), ToWorld(m_ConnectionB, m_AnchorB).ToJitter());
            ApplyLimits();
            constraints.Add(m_Limit);
        }

        /// <summary>
        /// Jitter2 keeps the distance minus its target between two offsets; with a target of zero
        /// the offsets are the lengths themselves.
        /// </summary>
        private void ApplyLimits()
        {
            if (m_Limit != null && m_Limit.IsValid)
            {
                ref JDistanceLimit.DistanceLimitData data = ref m_Limit.Data;
                data.Distance = 0;
                data.LimitMin = m_Minimum;
                data.LimitMax = m_Maximum;
            }
        }

        private readonly Entity m_ConnectionA;
        private readonly Entity m_ConnectionB;
        private readonly Vector3 m_AnchorA;
        private readonly Vector3 m_AnchorB;
        private float m_Minimum;
        private float m_Maximum;
        private JDistanceLimit m_Limit;
    }
}
