using System;
using System.Collections.Generic;
using System.Linq;
using BEPUphysics;
using BEPUphysics.CollisionRuleManagement;
using BEPUphysics.Collidables;
using BEPUphysics.Entities.Prefabs;
using BEPUphysics.Constraints.TwoEntity.Motors;
using BEPUphysics.Constraints.TwoEntity.Joints;
using BEPUphysics.Materials;
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;
using Demolition.BuildingParts;
using BEPUphysics.Entities;
using BEPUphysics.BroadPhaseSystems;
using BEPUphysics.Constraints.TwoEntity.JointLimits;
using BEPUphysics.Constraints.SingleEntity;
using BEPUphysics.Constraints;
using TalneTix.GameFramework.Resources;

namespace Demolition
{
    /// <summary>
    /// A physics-driven camera. A sphere entity is held at a fixed distance from the player until
    /// other moving objects appear; after that it backs away to fit all of them in view and turns
    /// smoothly toward their average.
    /// </summary>
    public class ActionCamera : GameObject
    {
        private const float CAMERA_DAMPING = 0.95f;
        private const float CAMERA_RADIUS = 0.2f;
        private const int POI_COUNT_MAX = 5;
        /// <summary>
        /// Compared with the sum of squared linear and angular speed, so anything moving at roughly
        /// 0.55 units per second or faster counts as a point of interest.
        /// </summary>
        private const float POI_MOVEMENT_THRESHOLD_SQUARED = .3f;
        private const float POI_RADIUS = 0.1f;

        public Entity PlayerEntity;
        public List<GameObject> TrackedObjects;

        private CameraComponent m_CameraComponent;
        private Sphere m_CameraEntity;

        private Vector3 m_LaunchPosition;

        private DistanceLimit m_PlayerDistanceLimit;

        private PointOnPlaneJoint m_PlayerHeightLimit;

        private List<Vector3> m_Pois;
        private float m_TargetDistance;

        private Sphere m_PlayerProxy;
        private SingleEntityAngularMotor m_ViewDirectionMotor;

        private Space m_Space;
        private Func<FrameworkComponent, bool> m_IsMovingDelegate = IsMoving;

        /// <summary>
        /// Creates a new action camera that tries to encompass all important objects.
        /// </summary>
        public ActionCamera(GameObject parent)
            : base("ActionCamera", parent)
        {
            m_Space = Nearest<PhysicsSpaceComponent>().Space;

            // The camera has a radius so that it doesn't clip through the scenery mesh.
            m_CameraEntity = new Sphere(new Vector3(0, 1, 0), CAMERA_RADIUS, 1);
            // NoBroadPhase keeps the camera out of every collision. SetSceneryMesh then adds a
            // rule so that it collides with the scenery mesh only.
            m_CameraEntity.CollisionInformation.CollisionRules.Personal =
                CollisionRule.NoBroadPhase;
            m_CameraEntity.CollisionInformation.Tag = new EntityTag() { NotTargetable = true };
            m_CameraEntity.IsAffectedByGravity = false;
            // Strong damping stops the launch impulses from carrying the camera on, so it settles
            // quickly once it stops being pushed.
            m_CameraEntity.LinearDamping = CAMERA_DAMPING;
            m_CameraEntity.PositionUpdateMode = BEPUphysics.PositionUpdating.PositionUpdateMode.Continuous;
            m_Space.Add(m_CameraEntity);

            // Create a camera component.
            m_CameraComponent = new CameraComponent();
            AddComponent(m_CameraComponent);

            // Make sure that we update before every other update in the game.
            AddComponent(new UpdateableComponent(OnUpdate));

            // Objects whose moving entities are tracked by the camera.
            TrackedObjects = new List<GameObject>();

            // Create a collidable representing the player entity (proxy).
            m_PlayerProxy = new Sphere(Vector3.Zero, POI_RADIUS);
            // The proxy does not collide with anything; it only serves as an anchor for the
            // distance and height constraints and is moved onto the player every frame.
            m_PlayerProxy.CollisionInformation.CollisionRules.Personal = CollisionRule.NoBroadPhase;
            m_Space.Add(m_PlayerProxy);

            // Create the view direction motor primarily for a smooth look.
            m_ViewDirectionMotor = new SingleEntityAngularMotor(m_CameraEntity);
            m_ViewDirectionMotor.Settings.Mode = MotorMode.Servomechanism;
            m_ViewDirectionMotor.Settings.Servo.Goal = Quaternion.Identity;
            // A stiff spring makes the camera track the target closely while only the player is
            // being followed. OnUpdate lowers it to 75000 once other points of interest appear.
            m_ViewDirectionMotor.Settings.Servo.SpringSettings.StiffnessConstant = 300000;
            m_Space.Add(m_ViewDirectionMotor);


            m_Pois = new List<Vector3>(100);
        }

        /// <summary>
        /// PlayerEntity must be set before this is called. Constraints are only created on the
        /// first call; later calls reuse them and reset their lengths.
        /// </summary>
        public void InitializeFrom(CameraComponent camera)
        {
            m_CameraComponent.Projection = camera.Projection;

            m_CameraEntity.Position = camera.ViewInverse.Translation;
            m_PlayerProxy.Position = PlayerEntity.Position;

            Quaternion cameraOrientation = Quaternion.CreateFromRotationMatrix(camera.ViewInverse);
            m_CameraEntity.Orientation = cameraOrientation;

            m_LaunchPosition = m_CameraEntity.Position;

            // Create the PlayerDistanceLimit. Fix it to the current distance so the
            // camera keeps its distance to the player. Later, once other points of
            // interest appear, this limit will be released.
            Vector3 diff = m_PlayerProxy.Position - m_CameraEntity.Position;
            if (m_PlayerDistanceLimit == null)
            {
                m_PlayerDistanceLimit = new DistanceLimit(m_CameraEntity, m_PlayerProxy,
                    m_CameraEntity.Position, m_PlayerProxy.Position,
                    diff.Length(), diff.Length());

                m_Space.Add(m_PlayerDistanceLimit);
            }
            // Minimum and maximum are equal, which pins the distance exactly. OnUpdate uses this
            // equality to detect that the limit has not been released yet.
            m_PlayerDistanceLimit.MaximumLength = m_PlayerDistanceLimit.MinimumLength = diff.Length();
            m_TargetDistance = m_PlayerDistanceLimit.MinimumLength;

            if (m_PlayerHeightLimit == null)
            {
                // This keeps the camera and proxy on a plane perpendicular to Up, so the camera
                // holds its starting height relative to the player.
                m_PlayerHeightLimit = new PointOnPlaneJoint(m_PlayerProxy, m_CameraEntity,
                    m_CameraEntity.Position, Vector3.Up, m_CameraEntity.Position);
                m_Space.Add(m_PlayerHeightLimit);
            }

            m_ViewDirectionMotor.Settings.Servo.SpringSettings.StiffnessConstant = 300000;
        }

        public void SetSceneryMesh(SceneryMesh mesh)
        {
            // A per-pair rule overrides the camera's NoBroadPhase for this mesh only.
            // Frictionless, bounce-free contact lets the camera slide along walls.
            CollisionRules.AddRule(m_CameraEntity, mesh.StaticMesh, CollisionRule.Normal);
            MaterialManager.MaterialInteractions.Add(
                new MaterialPair(m_CameraEntity.Material, mesh.StaticMesh.Material),
                new InteractionProperties() { Bounciness = 0, KineticFriction = 0, StaticFriction = 0 });
        }

        /// <summary>
        /// Called when the object gets updated; only does work while this object
        /// is the active camera.
        /// </summary>
        private void OnUpdate(GameTime gameTime)
        {
            // Skipping the update also stops the POI bookkeeping, so the limits stay as they were
            // until this camera becomes active again.
            if (Game.RenderManager.ActiveCamera != this)
            {
                return;
            }
            Vector3 lookAt = PlayerEntity.Position;

            m_PlayerProxy.Position = lookAt;

            UpdatePois();


            // Release camera limiter once there are other points of interest.
            if (m_Pois.Count > 1 && m_PlayerDistanceLimit.MaximumLength == m_PlayerDistanceLimit.MinimumLength)
            {
                // Releasing the maximum only lets the camera move farther away. The minimum still
                // holds it at least at its starting distance.
                m_PlayerDistanceLimit.MaximumLength = float.MaxValue;
                m_ViewDirectionMotor.Settings.Servo.SpringSettings.StiffnessConstant = 75000;
            }

            // Compute the average POI.
            Vector3 averagePoi = Vector3.Zero;
            for (int i = 0; i < m_Pois.Count; i++)
                averagePoi += m_Pois[i];
            // The count is never zero here, because UpdatePois always adds the player first.
            averagePoi /= m_Pois.Count;

            // Compute the distance of the POIs from the current camera position.
            Vector3 viewVector = averagePoi - m_CameraEntity.Position;
            float distance = viewVector.Length();

            // Move farther away if points are not all in view.
            if (distance < m_TargetDistance)
            {
                // The camera is pushed back toward where it started rather than straight away from
                // the points of interest. If it is already at the launch position, Normalize
                // yields NaN and no impulse is applied.
                Vector3 impulse = m_LaunchPosition - m_CameraEntity.Position;
                impulse.Normalize();

                // Apply a launch impulse.
                if (!float.IsNaN(impulse.X))
                {
                    // Scaled by frame time, so the push per second stays at 20 regardless of frame
                    // rate.
                    impulse *= (float)gameTime.ElapsedGameTime.TotalSeconds * 20f;
                    m_CameraEntity.ApplyImpulse(m_CameraEntity.Position, impulse);
                }
            }

            // Update the motor's viewing direction.
            viewVector = averagePoi - m_CameraEntity.Position;
            UpdateViewDirectionTarget(viewVector);

            // Compute the look at point.
            Vector3 viewDirection = m_CameraEntity.OrientationMatrix.Forward;
            Vector3 center = m_CameraEntity.Position + viewDirection;

            m_CameraComponent.View = Matrix.CreateLookAt(m_CameraEntity.Position, center, Vector3.Up);
            m_CameraComponent.ViewInverse = Matrix.Invert(m_CameraComponent.View);
        }

        private static bool IsMoving(FrameworkComponent component)
        {
            EntityComponent entity = component as EntityComponent;
            if (entity == null)
            {
                return false;
            }

            EntityTag tag = entity.Entity.Tag as EntityTag;
            if (tag != null && tag.IgnoredByCamera)
            {
                return false;
            }

            // Squared lengths avoid square roots; the linear and angular terms are summed without
            // weighting.
            float movement = entity.Entity.LinearVelocity.LengthSquared();
            movement += entity.Entity.AngularVelocity.LengthSquared();
            if (movement > POI_MOVEMENT_THRESHOLD_SQUARED)
            {
                return true;
            }

            return false;
        }


        private void UpdatePois()
        {
            // The list is pooled and must be given back at the end of UpdatePois; it is cleared
            // because it may still hold a previous caller's contents.
            List<GameObject> movingEntities = GameObjectLists.Take();
            movingEntities.Clear();

            m_Pois.Clear();

            // Always add the player's position.
            m_Pois.Add(m_PlayerProxy.Position);

            for (int i = 0; i < TrackedObjects.Count; i++)
            {
                GameObject gameObject = TrackedObjects[i];
                FindAll<EntityComponent>(movingEntities, gameObject, m_IsMovingDelegate);
            }

            for (int i = 0; i < movingEntities.Count; i++)
            {
                m_Pois.Add(movingEntities[i].Find<EntityComponent>().Entity.Position);
            }

            // Find the view distance needed to fit all the points.
            // We compute the maximum amount of distance in any direction, then we
            // determine the camera distance from that.
            Vector3 centroid = Vector3.Zero;
            for (int i = 0; i < m_Pois.Count; i++)
                centroid += m_Pois[i];
            centroid /= m_Pois.Count;

            float maxCoordinate = 0.0f;
            for (int i = 0; i < m_Pois.Count; i++)
            {
                Vector3 deviation = m_Pois[i] - centroid;
                // Deviations count on either side of the centroid.
                maxCoordinate = MathHelper.Max(maxCoordinate, Math.Abs(deviation.X));
                maxCoordinate = MathHelper.Max(maxCoordinate, Math.Abs(deviation.Y));
                maxCoordinate = MathHelper.Max(maxCoordinate, Math.Abs(deviation.Z));
            }


            const float EPSILON = .01f;
            // With only the player, or with points clustered within 0.01, the previous target
            // distance is kept.
            if (maxCoordinate > EPSILON)
            {
                // The angle is 40 degrees in radians, so the distance is max / tan(40°) × 2.5. For
                // example, a spread of 1 gives about 1 / 0.839 × 2.5 ≈ 2.98.
                m_TargetDistance = maxCoordinate / (float)Math.Tan(0.698131397732844);
                m_TargetDistance *= 2.5f;
            }
            GameObjectLists.GiveBack(movingEntities);
        }

        private void UpdateViewDirectionTarget(Vector3 viewVector)
        {
            Vector3 normalized = viewVector;
            normalized.Normalize();


            float angle = 0;
            // A zero view vector normalizes to NaN; the goal then becomes the identity rotation
            // (angle 0).
            if (!float.IsNaN(normalized.X))
                angle = (float)Math.Acos(Vector3.Dot(normalized, Vector3.Forward));

            Vector3 axis = Vector3.UnitY;
            if (!float.IsNaN(normalized.X))
            {
                axis = Vector3.Cross(Vector3.Forward, normalized);
                axis.Normalize();
                // When the view vector is parallel to Forward the cross product is zero. The angle
                // is then 0 or π, and UnitY serves as a valid turning axis.
                if (float.IsNaN(axis.X))
                {
                    axis = Vector3.UnitY;
                }
            }

            m_ViewDirectionMotor.Settings.Servo.Goal = Quaternion.CreateFromAxisAngle(axis, angle);
        }
    }
}
