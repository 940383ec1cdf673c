// Replacement for BEPUphysics v1 over Jitter2 2.13.0: only the types and members the game calls.
using System.Collections.Generic;
using BEPUphysics.Constraints.TwoEntity.Motors;
using BEPUphysics.Entities;
using Jitter2;
using Jitter2.Dynamics;
using Jitter2.Dynamics.Constraints;
using Microsoft.Xna.Framework;

namespace BEPUphysics.Constraints.TwoEntity.Motors
{
    public enum MotorMode
    {
        /// <summary>
        /// Driven toward Servo.Goal by a spring.
        /// </summary>
        Servomechanism
    }

    /// <summary>
    /// How a motor drives its entities: a Jitter2 AngularServo with unlimited torque, which takes
    /// the settings before every step.
    /// </summary>
    public class MotorSettings
    {
        internal MotorSettings()
        {
            Servo = new ServoSettings();
        }

        public MotorMode Mode { get; set; }
        public ServoSettings Servo { get; private set; }

        /// <summary>
        /// Makes the servo, which turns body 2 toward the goal relative to body 1.
        /// </summary>
        internal void Build(World world, RigidBody body1, RigidBody body2, List<Constraint> constraints)
        {
            m_World = world;
            m_Servo = world.CreateConstraint<AngularServo>(body1, body2);
            m_Servo.Initialize(Servo.Goal.ToJitter());
            m_Servo.MaximumTorque = float.PositiveInfinity;
            world.PreStep += Apply;
            constraints.Add(m_Servo);
        }

        private void Apply(TimeStep timeStep)
        {
            if (!m_Servo.IsValid)
            {
                m_World.PreStep -= Apply;
                return;
            }
            float stepStiffness = Servo.SpringSettings.StiffnessConstant * Space.TIME_STEP;
            m_Servo.TargetRelativeOrientation = Quaternion.Normalize(Servo.Goal).ToJitter();
            m_Servo.Softness = 1f / (Servo.SpringSettings.DampingConstant + stepStiffness);
            m_Servo.Bias = stepStiffness * m_Servo.Softness;
        }

        private World m_World;
        private AngularServo m_Servo;
    }

    public class ServoSettings
    {
        internal ServoSettings()
        {
            Goal = Quaternion.Identity;
            SpringSettings = new SpringSettings();
        }

        /// <summary>
        /// The orientation to reach: for one entity its orientation in the world, for two the
        /// orientation of A relative to B, in B's frame.
        /// </summary>
        public Quaternion Goal { get; set; }
        public SpringSettings SpringSettings { get; private set; }
    }

    public class AngularMotor : SolverUpdateable
    {
        public AngularMotor(Entity connectionA, Entity connectionB)
            : base(connectionA, connectionB)
        {
            Settings = new MotorSettings();
        }

        public MotorSettings Settings { get; private set; }

        internal override void Build(World world, List<Constraint> constraints)
        {
            Settings.Build(world, m_ConnectionB.Body, m_ConnectionA.Body, constraints);
        }
    }
}

namespace BEPUphysics.Constraints.SingleEntity
{
    /// <summary>
    /// Turns one entity, working against the world.
    /// </summary>
    public class SingleEntityAngularMotor : SolverUpdateable
    {
        public SingleEntityAngularMotor(Entity entity)
            : base(entity, null)
        {
            Settings = new MotorSettings();
        }

        public MotorSettings Settings { get; private set; }

        internal override void Build(World world, List<Constraint> constraints)
        {
            Settings.Build(world, world.NullBody, m_ConnectionA.Body, constraints);
        }
    }
}
