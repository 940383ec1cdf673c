/*
 * Runs a first-person camera with its own physics space that holds a character controller whose
 * body carries the eye. HandleInput only records mouse, keyboard and gamepad state into per-frame
 * fields and recentres the mouse. OnUpdate turns that input into yaw, pitch and a yaw-relative
 * movement direction, clears the fields so each batch of input is applied once, and then rebuilds
 * the view and projection matrices. Yaw and pitch persist across frames and are overwritten in
 * degrees by SetPosition. SetArea adds a frictionless static mesh, built from a model mesh, to the
 * nearest physics space.
 */
using System;
using BEPUphysics;
using BEPUphysics.CollisionRuleManagement;
using BEPUphysics.Collidables;
using BEPUphysics.Entities;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalneTix.GameFramework;

namespace Demolition
{
    public class GameplayCamera : GameObject
    {
        /// <summary>
        /// Pitch clamp bounds in radians, applied in OnUpdate; the view may tilt further down than
        /// up, and both stay well inside ±π/2.
        /// </summary>
        const float MAX_PITCH = 0.47123894f;
        const float MIN_PITCH = -0.9424779f;
        const float MOUSE_SENSITIVITY = 1.5f;
        const int LOOK_STICK_EXPONENT = 2;
        /// <summary>
        /// Added to the body position in UpdateCameraMatrices, so the eye sits 0.8 units above the
        /// body centre.
        /// </summary>
        static readonly Vector3 EYE_OFFSET = new Vector3(0, 0.8f, 0);

        CameraComponent m_CameraComponent;
        Space m_CameraSpace;
        SimpleCharacterController m_Character;
        /// <summary>
        /// Set to π/4 × 4/3 = π/3 radians; it scales mouse look and is the projection's field of
        /// view.
        /// </summary>
        float m_Fov;
        /// <summary>
        /// This field and the two below are written by HandleInput, read once by OnUpdate and reset
        /// to zero there.
        /// </summary>
        Vector2 m_MouseLookInput;
        Vector2 m_GamepadLookInput;
        float m_Pitch;
        Vector3 m_VelocityInput;
        float m_Yaw;

        /// <summary>
        /// Pauses or resumes this camera's physics space; with no space component found, the getter
        /// reports true and the setter does nothing.
        /// </summary>
        public bool MovementEnabled
        {
            get
            {
                var space = Find<PhysicsSpaceComponent>();
                return (space == null || space.IsActive);
            }

            set
            {
                var space = Find<PhysicsSpaceComponent>();
                if (space != null)
                    space.IsActive = value;
            }
        }

        public float FarDistance { get; set; }

        /// <summary>
        /// Besides gravity, this also decides whether the vertical fly inputs in HandleInput are
        /// read.
        /// </summary>
        public bool GravityEnabled
        {
            get { return (m_Character.Body.IsAffectedByGravity); }
            set { m_Character.Body.IsAffectedByGravity = value; }
        }

        public float NearDistance { get; set; }

        /// <summary>
        /// Falls back to Vector3.Zero, and ignores writes, while the character has no body.
        /// </summary>
        public Vector3 Position
        {
            get 
            {
                if (m_Character.Body != null)
                    return (m_Character.Body.Position);
                return (Vector3.Zero);
            }

            set
            {
                if (m_Character.Body != null)
                    m_Character.Body.Position = value;
            }
        }

        /// <summary>
        /// Damping is copied to the body only in the constructor, so changing it later does not
        /// affect the body; the movement scale is read on every update.
        /// </summary>
        public float FREE_FLY_DAMPING = 0.9995f;
        public float FREE_FLY_MOVEMENT_SCALE = 1.0f;

        public GameplayCamera(GameObject parent) :
            base("GameplayCamera", parent)
        {
            // Example: π/4 ≈ 0.785, × 4/3 ≈ 1.047 rad, which is 60 degrees.
            m_Fov = MathHelper.PiOver4 * 4.0f / 3.0f;

            NearDistance = 0.1f;
            FarDistance = 70;

            m_Pitch = 0;
            m_Yaw = 0;

            // The physics space comes first because the character, the free-fly setup and
            // UpdateCameraMatrices below all depend on the character being in it.
            var physics = new PhysicsSpaceComponent();
            m_CameraSpace = physics.Space;
            m_CameraSpace.ForceUpdater.Gravity = new Vector3(0, -9.81f, 0);
            Components.Add(physics);

            m_Character = new SimpleCharacterController(
                Vector3.Zero, 
                1.5f,
                1.3f, 0.1f, 1.0f);

            m_Character.Acceleration = 12.0f;
            m_Character.TractionDeceleration = 12.0f;
            m_Character.MaxSpeed = 3.0f;
            m_CameraSpace.Add(m_Character);

            // Free-fly turns off broad-phase collision so the body passes through geometry, turns
            // off gravity and stops the controller, leaving the impulses in OnUpdate, slowed by
            // damping, as the only way to move.
            if (DebugSettings.NoCameraRestriction)
            {
                m_Character.Body.CollisionInformation.CollisionRules.Personal = CollisionRule.NoBroadPhase;
                GravityEnabled = false;
                m_Character.IsUpdating = false;
                m_Character.Body.LinearDamping = FREE_FLY_DAMPING;
            }

            m_CameraComponent = new CameraComponent();

            Components.Add(m_CameraComponent);

            // Needs both the character body and the camera component, so it must follow both of
            // them.
            UpdateCameraMatrices();

            var inputHandler = new InputHandlerComponent();
            inputHandler.HandleInput = HandleInput;
            Components.Add(inputHandler);

            var updater = new UpdateableComponent();
            updater.OnUpdate = OnUpdate;
            Components.Add(updater);
        }

        /// <summary>
        /// Both frictions are zeroed, so this mesh adds no friction against the character.
        /// </summary>
        public void SetArea(ModelMesh areaMesh, Matrix areaTransform)
        {
            Vector3[] vertices;
            int[] indices;
            GeometryUtilities.GetVerticesAndIndicesFromMesh(areaMesh, areaTransform,
                out vertices, out indices);
            var staticMesh = new StaticMesh(vertices, indices);
            staticMesh.Material.StaticFriction = 0.0f;
            staticMesh.Material.KineticFriction = 0.0f;
            Nearest<PhysicsSpaceComponent>().Space.Add(staticMesh);
        }

        /// <summary>
        /// Angles are given in degrees; pitch is not clamped here and only gets clamped on the next
        /// OnUpdate.
        /// </summary>
        public void SetPosition(Vector3 position, float pitch, float yaw)
        {
            m_Character.Body.Position = position;
            m_Yaw = MathHelper.ToRadians(yaw);
            m_Pitch = MathHelper.ToRadians(pitch);
        }

        void HandleInput(InputContext context)
        {
            // Returning here also skips recentring the mouse, so an inactive camera or an
            // unfocused window leaves the cursor free.
            if (Game.RenderManager.ActiveCamera != this ||
                !Game.IsActive)
                return;

            // The centre comes from the display mode, while the look scaling below uses the
            // viewport size.
            var screenCenter = new Point(Game.GraphicsDevice.DisplayMode.Width / 2,
                                         Game.GraphicsDevice.DisplayMode.Height / 2);

            // Example for the check below: a delta of (200, 150) sums to 350, which is over 300,
            // so it is discarded.
            var mouseDelta = new Point(0, 0);
            if (!DebugSettings.MouseDisabled)
                mouseDelta = new Point(context.CurrentMouseState.X - screenCenter.X,
                                       context.CurrentMouseState.Y - screenCenter.Y);

            // prevent sudden jumps by checking the mouse delta distance
            if (Math.Abs(mouseDelta.X) + Math.Abs(mouseDelta.Y) > 300)
                mouseDelta = new Point(0, 0);

            float screenWidth = Game.GraphicsDevice.Viewport.Width;
            float screenHeight = Game.GraphicsDevice.Viewport.Height;

            // Example: 128 px right on a 1280 px viewport gives −0.1 × π/3 ≈ −0.105 rad, × 1.5 ≈
            // −0.157 rad of yaw; negative yaw turns the view right.
            m_MouseLookInput.X = -(mouseDelta.X / screenWidth) * m_Fov;
            // Turns the horizontal angle into a vertical one by dividing by the aspect ratio, so
            // vertical pixels map onto the narrower vertical span.
            float screenFov = m_Fov / Game.GraphicsDevice.Viewport.AspectRatio;
            m_MouseLookInput.Y = -(mouseDelta.Y / screenHeight) * screenFov;

            m_MouseLookInput.X *= MOUSE_SENSITIVITY;
            m_MouseLookInput.Y *= MOUSE_SENSITIVITY;

            var gamepadState = context.CurrentGamePadStates[0];

            m_GamepadLookInput = gamepadState.ThumbSticks.Right;

            // The stick's Y is positive when pushed up, so it is negated into −Z, which is
            // forward.
            var velocityInput = context.CurrentGamePadStates[0].ThumbSticks.Left;

            m_VelocityInput.X = velocityInput.X;
            m_VelocityInput.Z = -velocityInput.Y;

            // Vertical movement exists only while gravity is off, whether from the gamepad or from
            // the keyboard.
            if (!GravityEnabled)
            {
                if (context.IsDown(Buttons.DPadUp))
                    m_VelocityInput += Vector3.Up;
                if (context.IsDown(Buttons.DPadDown))
                    m_VelocityInput += Vector3.Down;
            }

            // Keys add on top of the stick, so the sum can exceed length 1; OnUpdate scales it
            // back.
            if (context.IsDown(Keys.A))
                m_VelocityInput += Vector3.Left;
            if (context.IsDown(Keys.D))
                m_VelocityInput += Vector3.Right;
            if (context.IsDown(Keys.W))
                m_VelocityInput += Vector3.Forward;
            if (context.IsDown(Keys.S))
                m_VelocityInput += Vector3.Backward;
            if (!GravityEnabled)
            {
                if (context.IsDown(Keys.R))
                    m_VelocityInput += Vector3.Up;
                if (context.IsDown(Keys.F))
                    m_VelocityInput += Vector3.Down;
            }

            // Mouse is always locked to the center of the screen.
            if (!DebugSettings.MouseDisabled)
                Microsoft.Xna.Framework.Input.Mouse.SetPosition(screenCenter.X, screenCenter.Y);
        }

        void OnUpdate(GameTime gameTime)
        {
            var gameState = Nearest<GameStateComponent>();

            // Evaluates as (2π / sensitivity) × seconds. Example: sensitivity 4 at 1/60 s gives
            // about 0.026 rad per frame at full deflection, which is a full turn in 4 seconds.
            float lookChangeScale = (MathHelper.TwoPi / 
                                    (gameState.GamepadLookSensitivity) * 
                                    (float)gameTime.ElapsedGameTime.TotalSeconds);

            // Apply the scale to initial gamepad input.
            m_GamepadLookInput *= lookChangeScale;
            // X is negated so that pushing the stick right gives negative yaw, the same as moving
            // the mouse right.
            m_GamepadLookInput.X *= -1.0f;

            m_Yaw += m_MouseLookInput.X + m_GamepadLookInput.X;
            // Keeps yaw within −π..π so it does not grow without bound.
            m_Yaw = MathHelper.WrapAngle(m_Yaw);
            m_Pitch += m_MouseLookInput.Y + m_GamepadLookInput.Y;
            m_Pitch = MathHelper.Clamp(m_Pitch, MIN_PITCH, MAX_PITCH);

            // Movement is rotated by yaw only, so looking up or down does not change the walking
            // direction.
            var rotationMatrix = Matrix.CreateRotationY(m_Yaw);
            var worldDirection = Vector3.Transform(m_VelocityInput, rotationMatrix);

            // Keep consistent movement speed on diagonals at max movement speed.
            var directionLength = worldDirection.Length();
            // Example: W+D gives (1, 0, −1) before rotation, with length ≈ 1.414, which is scaled
            // to about 0.707 per axis.
            if (directionLength > 1)
                worldDirection *= 1 / directionLength;

            // Use information from the input device and the camera to determine how to move the camera
            m_Character.MovementDirection.X = worldDirection.X;
            // The controller's direction is two-dimensional; its Y takes world Z.
            m_Character.MovementDirection.Y = worldDirection.Z;

            // Special case for 'free-fly' cheat
            if (DebugSettings.NoCameraRestriction)
            {
                // Applied at the body's own position, so the impulse adds no spin; it is applied
                // each frame that has input.
                m_Character.Body.ApplyImpulse(m_Character.Body.Position, worldDirection * FREE_FLY_MOVEMENT_SCALE);
            }

            UpdateCameraMatrices();

            // Cleared so stale input is not applied again if no new input arrives before the next
            // update.
            m_VelocityInput = Vector3.Zero;
            m_GamepadLookInput = Vector2.Zero;
            m_MouseLookInput = Vector2.Zero;
        }

        /// <summary>
        /// Pitch is applied before yaw so the tilt happens about the world X axis and then turns
        /// with yaw; the reverse order would tilt about the wrong axis once the camera has yawed.
        /// </summary>
        void UpdateCameraMatrices()
        {
            Vector3 viewVector = Vector3.Forward;

            viewVector = Vector3.Transform(viewVector, Matrix.CreateRotationX(m_Pitch));
            viewVector = Vector3.Transform(viewVector, Matrix.CreateRotationY(m_Yaw));

            // Pitch is clamped within ±π/2, so the view never lines up with Up and these cross
            // products never collapse to zero.
            Vector3 right = Vector3.Cross(viewVector, Vector3.Up);
            Vector3 up = Vector3.Cross(right, viewVector);

            var eyePosition = m_Character.Body.Position + EYE_OFFSET;

            // Calculate the camera matrices.

            m_CameraComponent.View = Matrix.CreateLookAt(eyePosition, 
                                                               eyePosition + viewVector, 
                                                               up);

            // The inverse of the view is the camera's world transform.
            m_CameraComponent.ViewInverse = Matrix.Invert(m_CameraComponent.View);

            // Rebuilt on every call, so changes to the viewport aspect and to NearDistance or
            // FarDistance take effect on the next update.
            m_CameraComponent.Projection =
               Matrix.CreatePerspectiveFieldOfView(m_Fov,
                                                   Game.GraphicsDevice.Viewport.AspectRatio,
                                                   NearDistance, FarDistance);
        }
    }
}
