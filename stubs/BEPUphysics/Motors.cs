// Replacement for BEPUphysics v1 over Jitter2 2.13.0: only the types and members the game calls.
using System;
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
        /// Not driven: the motor does nothing until it is switched to Servomechanism.
        /// </summary>
        VelocityMotor,
        /// <summary>
        /// Driven toward Servo.Goal by a spring.
        /// </summary>
        Servomechanism
    }

    /// <summary>
    /// How a motor drives its entities. A servo is a Jitter2 AngularServo with unlimited torque.
    /// </summary>
    public class MotorSettings
    {
        internal MotorSettings()
        {
            Servo = new ServoSettings(Apply);
        }

        public MotorMode Mode
        {
            get { return m_Mode; }
            set
            {
                m_Mode = value;
                Apply();
            }
        }

        public ServoSettings Servo { get; private set; }

        /// <summary>
        /// Makes the servo constraint between two bodies; body 2 is driven toward the goal
        /// orientation relative to body 1.
        /// </summary>
        internal void Build(World world, RigidBody body1, RigidBody body2, List<Constraint> constraints)
        {
            m_Servo = world.CreateConstraint<AngularServo>(body1, body2);
            m_Servo.Initialize(Servo.Goal.ToJitter());
            m_Servo.MaximumTorque = float.PositiveInfinity;
            Apply();
            constraints.Add(m_Servo);
        }

        private void Apply()
        {
            if (m_Servo != null && m_Servo.IsValid)
            {
                m_Servo.IsEnabled = m_Mode == MotorMode.Servomechanism;
                m_Servo.TargetRelativeOrientation = Servo.Goal.ToJitter();
                m_Servo.Softness = Servo.SpringSettings.Softness;
                m_Servo.Bias = Servo.SpringSettings.Bias;
            }
        }

        private MotorMode m_Mode;
        private AngularServo m_Servo;
    }

    public class ServoSettings
    {
        internal ServoSettings(Action changed)
        {
            m_Changed = changed;
            m_Goal = Quaternion.Identity;
            SpringSettings = new SpringSettings(changed);
        }

        /// <summary>
        /// The orientation to reach: for one entity its orientation in the world, for two the
        /// orientation of A relative to B, in B's frame.
        /// </summary>
        public Quaternion Goal
        {
            get { return m_Goal; }
            set
            {
                m_Goal = Quaternion.Normalize(value);
                m_Changed();
            }
        }

        public SpringSettings SpringSettings { get; private set; }

        private readonly Action m_Changed;
        private Quaternion m_Goal;
    }

    /// <summary>
    /// Turns entity A relative to entity B.
    /// </summary>
    public class AngularMotor : SolverUpdateable
    {
        public AngularMotor(Entity connectionA, Entity connectionB)
        {
            m_ConnectionA = connectionA;
            m_ConnectionB = connectionB;
            Settings = new MotorSettings();
        }

        public MotorSettings Settings { get; private set; }

        internal override void Build(World world, List<Constraint> constraints)
        {
            Settings.Build(world, m_ConnectionB.Body, m_ConnectionA.Body, constraints);
        }

        private readonly Entity m_ConnectionA;
        private readonly Entity m_ConnectionB;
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
        {
            m_Entity = entity;
            Settings = new MotorSettings();
        }

        public MotorSettings Settings { get; private set; }

        internal override void Build(World world, List<Constraint> constraints)
        {
            Settings.Build(world, world.NullBody, m_Entity.Body, constraints);
        }

        private readonly Entity m_Entity;
    }
}
