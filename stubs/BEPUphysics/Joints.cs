// Replacement for BEPUphysics v1 over Jitter2 2.13.0: only the types and members the game calls.
using System.Collections.Generic;
using BEPUphysics.Constraints.TwoEntity.Joints;
using BEPUphysics.Entities;
using Jitter2;
using Jitter2.Dynamics;
using Jitter2.Dynamics.Constraints;
using Jitter2.LinearMath;
using Microsoft.Xna.Framework;
using JDistanceLimit = Jitter2.Dynamics.Constraints.DistanceLimit;
using JWeldJoint = Jitter2.Dynamics.Constraints.WeldJoint;

namespace BEPUphysics.Constraints
{
    /// <summary>
    /// Base of the joints and motors. Its Jitter2 constraints are made when it enters a space,
    /// from the world-space anchors and axes it was given and the poses its entities (already in
    /// that space) have then; they are removed when it leaves. For two entities A and B, Jitter2's
    /// first body is B and its second is A, so limits and servo goals measure A relative to B.
    /// </summary>
    public abstract class SolverUpdateable : ISpaceObject
    {
        internal SolverUpdateable(Entity connectionA, Entity connectionB)
        {
            m_ConnectionA = connectionA;
            m_ConnectionB = connectionB;
        }

        void ISpaceObject.OnAdded(Space space)
        {
            Build(space.World, m_Constraints);
        }

        void ISpaceObject.OnRemoved(Space space)
        {
            // Removing an entity already took away its constraints. Jitter2 leaves sleeping bodies
            // asleep when a constraint goes, so they are woken to fall or swing free.
            foreach (Constraint constraint in m_Constraints)
            {
                if (constraint.IsValid)
                {
                    RigidBody body1 = constraint.Body1;
                    RigidBody body2 = constraint.Body2;
                    space.World.Remove(constraint);
                    space.Wake(body1);
                    space.Wake(body2);
                }
            }
            m_Constraints.Clear();
        }

        internal abstract void Build(World world, List<Constraint> constraints);

        internal readonly Entity m_ConnectionA;
        internal readonly Entity m_ConnectionB;
        private readonly List<Constraint> m_Constraints = new List<Constraint>();
    }

    /// <summary>
    /// A spring: stiffness (torque per radian of error) and damping (torque per radian per
    /// second). For a step h Jitter2 takes them as softness 1 / (c + h k) and bias
    /// h k / (c + h k).
    /// </summary>
    public class SpringSettings
    {
        internal SpringSettings()
        {
            StiffnessConstant = 600000;
            DampingConstant = 90000;
        }

        public float StiffnessConstant { get; set; }
        public float DampingConstant { get; set; }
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
            : base(connectionA, connectionB)
        {
            m_Anchor = anchor.ToJitter();
            m_Axis = freeAxis.ToJitter();
        }

        internal override void Build(World world, List<Constraint> constraints)
        {
            constraints.AddRange(new HingeJoint(world, m_ConnectionB.Body, m_ConnectionA.Body, m_Anchor, m_Axis).Constraints);
        }

        private readonly JVector m_Anchor;
        private readonly JVector m_Axis;
    }

    /// <summary>
    /// Holds two entities together as they are, about the midpoint of their positions, until it
    /// is removed from the space.
    /// </summary>
    public class WeldJoint : SolverUpdateable
    {
        public WeldJoint(Entity connectionA, Entity connectionB)
            : base(connectionA, connectionB)
        {
            BallSocketJoint = new BallSocketJoint();
        }

        public BallSocketJoint BallSocketJoint { get; private set; }

        internal override void Build(World world, List<Constraint> constraints)
        {
            Vector3 anchor = (m_ConnectionA.Position + m_ConnectionB.Position) / 2;
            JWeldJoint weld = new JWeldJoint(world, m_ConnectionA.Body, m_ConnectionB.Body, anchor.ToJitter());
            BallSocketJoint.Constraint = weld.BallSocket;
            constraints.AddRange(weld.Constraints);
        }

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
            : base(connectionA, connectionB)
        {
            LocalAnchorA = Vector3.Transform(anchorA, Matrix.Invert(connectionA.WorldTransform));
            LocalAnchorB = Vector3.Transform(anchorB, Matrix.Invert(connectionB.WorldTransform));
            m_Distance = (anchorB - anchorA).Length();
        }

        public Entity ConnectionA
        {
            get { return m_ConnectionA; }
        }

        public Entity ConnectionB
        {
            get { return m_ConnectionB; }
        }

        public Vector3 LocalAnchorA { get; private set; }

        public Vector3 LocalAnchorB { get; private set; }

        internal override void Build(World world, List<Constraint> constraints)
        {
            JDistanceLimit limit = world.CreateConstraint<JDistanceLimit>(ConnectionA.Body, ConnectionB.Body);
            limit.Initialize(Vector3.Transform(LocalAnchorA, ConnectionA.WorldTransform).ToJitter(),
                Vector3.Transform(LocalAnchorB, ConnectionB.WorldTransform).ToJitter());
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
            : base(connectionA, connectionB)
        {
            m_PlaneAnchor = planeAnchor.ToJitter();
            m_PlaneNormal = planeNormal.ToJitter();
            m_PointAnchor = pointAnchor.ToJitter();
        }

        internal override void Build(World world, List<Constraint> constraints)
        {
            PointOnPlane joint = world.CreateConstraint<PointOnPlane>(m_ConnectionA.Body, m_ConnectionB.Body);
            joint.Initialize(m_PlaneNormal, m_PlaneAnchor, m_PointAnchor);
            constraints.Add(joint);
        }

        private readonly JVector m_PlaneAnchor;
        private readonly JVector m_PlaneNormal;
        private readonly JVector m_PointAnchor;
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
    /// limit enters the space; the measurement axis is not needed for that.
    /// </summary>
    public class RevoluteLimit : SolverUpdateable
    {
        public RevoluteLimit(Entity connectionA, Entity connectionB, Vector3 axis, Vector3 measurementAxis, float minimumAngle, float maximumAngle)
            : base(connectionA, connectionB)
        {
            m_Axis = axis.ToJitter();
            m_Limit = new AngularLimit(JAngle.FromRadian(minimumAngle), JAngle.FromRadian(maximumAngle));
        }

        internal override void Build(World world, List<Constraint> constraints)
        {
            TwistAngle twist = world.CreateConstraint<TwistAngle>(m_ConnectionB.Body, m_ConnectionA.Body);
            twist.Initialize(m_Axis, m_Axis, m_Limit);
            constraints.Add(twist);
        }

        private readonly JVector m_Axis;
        private readonly AngularLimit m_Limit;
    }

    /// <summary>
    /// Keeps the distance between two anchors between a minimum and a maximum, both changeable.
    /// </summary>
    public class DistanceLimit : SolverUpdateable
    {
        public DistanceLimit(Entity connectionA, Entity connectionB, Vector3 anchorA, Vector3 anchorB, float minimumLength, float maximumLength)
            : base(connectionA, connectionB)
        {
            m_AnchorA = anchorA.ToJitter();
            m_AnchorB = anchorB.ToJitter();
            m_Minimum = minimumLength;
            m_Maximum = maximumLength;
        }

        public float MinimumLength
        {
            get { return m_Minimum; }
            set { m_Minimum = value; ApplyLimits(); }
        }

        public float MaximumLength
        {
            get { return m_Maximum; }
            set { m_Maximum = value; ApplyLimits(); }
        }

        internal override void Build(World world, List<Constraint> constraints)
        {
            m_Limit = world.CreateConstraint<JDistanceLimit>(m_ConnectionA.Body, m_ConnectionB.Body);
            m_Limit.Initialize(m_AnchorA, m_AnchorB);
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

        private readonly JVector m_AnchorA;
        private readonly JVector m_AnchorB;
        private float m_Minimum;
        private float m_Maximum;
        private JDistanceLimit m_Limit;
    }
}
