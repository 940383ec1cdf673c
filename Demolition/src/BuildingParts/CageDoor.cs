/*
 * Builds a swinging cage door from two BEPU physics bodies: a dynamic box for the door and a fixed
 * bar for the hinge, placed from the part's position and orientation. A revolute joint pins the
 * door to the hinge. A limit keeps its swing between closed and a quarter turn, and a servo motor
 * drives it to a goal orientation. The constructor keeps the motor in a field so that OnUpdate can
 * switch the motor's goal between open and closed every two seconds.
 */
using System;
using BEPUphysics.CollisionRuleManagement;
using BEPUphysics.Constraints.SolverGroups;
using BEPUphysics.Constraints.TwoEntity.JointLimits;
using BEPUphysics.Constraints.TwoEntity.Motors;
using BEPUphysics.Entities.Prefabs;
using BEPUphysics.PositionUpdating;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace Demolition.BuildingParts {
    /// <summary>
    /// A swinging cage door to demonstrate revolute joints with limits and motors.
    /// </summary>
    public class CageDoor : BuildingPart {
        public CageDoor(PartSettings partSettings, GameObject buildingRoot, GameObject sceneryRoot) : base(partSettings.SettingsString) {
            AddPartToParent(partSettings, buildingRoot, sceneryRoot);

            // Door
            float width = 2.0f;
            float height = 2.0f;
            float depth = 0.1f;
            float mass = 0.25f;
            var door = new Box(Vector3.Zero, width, height, depth, mass);
            // Continuous mode sweeps the door between physics steps, so the 0.1-thick box is less
            // likely to pass through fast bodies.
            door.PositionUpdateMode = PositionUpdateMode.Continuous;
            door.Material = EntityMaterials.RoughFirm;
            AddEntityComponent(door, partSettings);
            
            // The camera ignores the door
            var cameraTag = Nearest<EntityComponent>().Entity.Tag as EntityTag;
            // This expects Nearest to return the door's component added just above; if the tag is
            // not an EntityTag, the as-cast gives null and this line throws.
            cameraTag.IgnoredByCamera = true;

            // Hinge
            var hinge = new Box(Vector3.Zero, width, 0.1f, 0.1f);
            // The 0.95 upward offset is taken in the part's local frame and rotated by its
            // orientation, so the bar sits near the top edge of the 2-unit door however the part
            // is turned.
            hinge.Position = partSettings.Position + Vector3.Transform(new Vector3(0.0f, 0.95f, 0.0f), partSettings.Orientation);
            hinge.Orientation = partSettings.Orientation;

            var space = Nearest<PhysicsSpaceComponent>().Space;
            space.Add(hinge);

            // Ignore collisions between the door and hinge
            CollisionRules.AddRule(door, hinge, CollisionRule.NoBroadPhase);

            // Joints
            var revoluteJoint = new RevoluteJoint(door, hinge, hinge.Position, hinge.OrientationMatrix.Right);
            // The joint anchors the door at the hinge position and leaves rotation free only about
            // the hinge's right axis.
            space.Add(revoluteJoint);

            // Limit rotation to 90 degrees
            var revoluteLimit = new RevoluteLimit(door, 
                                                  hinge, 
                                                  hinge.OrientationMatrix.Right, 
                                                  hinge.OrientationMatrix.Up, 
                                                  0.0f, 
                                                  (float)Math.PI / 2.0f);

            // The angle is measured against the hinge's up axis and kept between 0 (closed) and
            // pi/2, which is also the motor's open goal.
            space.Add(revoluteLimit);

            // Motor to close the door
            m_DoorMotor = new AngularMotor(door, hinge);
            // In servo mode the motor drives the door's orientation relative to the hinge toward
            // Goal, and identity is the closed pose.
            m_DoorMotor.Settings.Mode = MotorMode.Servomechanism;
            m_DoorMotor.Settings.Servo.Goal = Quaternion.Identity;
            // A stiffness of 100 and damping of 15 set how hard the door is pulled to the goal and
            // how quickly its swing settles.
            m_DoorMotor.Settings.Servo.SpringSettings.StiffnessConstant = 100;
            m_DoorMotor.Settings.Servo.SpringSettings.DampingConstant = 15;
            space.Add(m_DoorMotor);

            // Display
            var instancedModelComponent = new InstancedModelComponent();
            instancedModelComponent.Model = GetContentManager().Load<Model>("Content/Models/CageDoor");
            instancedModelComponent.Material = Nearest<MaterialSetComponent>()["CageDoor"];
            AddComponent(instancedModelComponent);
            AddComponent(new UpdateableComponent(OnUpdate));            
        }

        /// <summary>
        /// Time accumulates each frame, and once it passes 2 seconds it resets to zero, dropping
        /// any overshoot. At 60 fps that is about one switch every 120 frames.
        /// </summary>
        void OnUpdate(GameTime gameTime) {
            m_ElapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Swing the door
            if (m_ElapsedTime > 2.0f) {
                m_ElapsedTime = 0.0f;

                // m_DoorOpen starts false, so the first switch opens the door by turning it a
                // quarter turn about the right axis.
                if (!m_DoorOpen) {
                    // Open the door
                    m_DoorMotor.Settings.Servo.Goal = Quaternion.CreateFromAxisAngle(Vector3.Right, (float)Math.PI / 2.0f);
                } else {
                    // Close the door
                    m_DoorMotor.Settings.Servo.Goal = Quaternion.Identity;
                }

                m_DoorOpen = !m_DoorOpen;
            }
        }

        /// <summary>
        /// Seconds since the last switch; m_DoorOpen records which goal was set last, and the motor
        /// is shared between the constructor and OnUpdate.
        /// </summary>
        float m_ElapsedTime;
        bool m_DoorOpen;
        AngularMotor m_DoorMotor;
    }
} // Demolition.BuildingParts
