using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using TalneTix.GameFramework;
using BEPUphysics;
using BEPUphysics.BroadPhaseSystems;
using BEPUphysics.CollisionRuleManagement;
using BEPUphysics.CollisionShapes.ConvexShapes;
using BEPUphysics.Entities;
using BEPUphysics.Entities.Prefabs;

namespace Demolition
{
	/// <summary>
	/// Camera that flies through the scene.
	/// </summary>
	public class FlyingCamera : GameObject
	{
		/// <summary>
		/// Creates a FlyingCamera.
		/// </summary>
		/// <param name="parent">the parent GameObject</param>
		public FlyingCamera(GameObject parent)
			: base("FlyingCamera", parent)
		{
			m_Fov = MathHelper.Pi / 3;
			NearDistance = 0.1f;
			FarDistance = 70.0f;
			m_Pitch = 0.0f;
			m_Yaw = 0.0f;

			// Create camera components
			m_CameraEntity = new Sphere(Vector3.Up, 0.5f, 1.0f);
			// The camera body never enters the broad phase, so it flies through geometry and is
			// never hit by it.
			m_CameraEntity.CollisionInformation.CollisionRules.Personal = CollisionRule.NoBroadPhase;
			// Tagged as not targetable so the path predictor's ray casts pass through the camera
			// sphere.
			m_CameraEntity.CollisionInformation.Tag = new EntityTag() { NotTargetable = true };
			m_CameraEntity.LinearDamping = FREE_FLY_DAMPING;
			// Gravity is off so the camera only moves under input impulses and hangs still
			// otherwise.
			m_CameraEntity.IsAffectedByGravity = false;
			// The sphere must be in the physics space before the view is built, since the view
			// reads its position.
			Nearest<PhysicsSpaceComponent>().Space.Add(m_CameraEntity);
			AddComponent(new EntityComponent(m_CameraEntity));
			m_CameraComponent = new CameraComponent();
			AddComponent(m_CameraComponent);
			UpdateCameraMatrices();

			// Add input handling
			var inputHandlerComponent = new InputHandlerComponent();
			inputHandlerComponent.HandleInput = HandleInput;
			AddComponent(inputHandlerComponent);

			// Add update handling
			var updateableComponent = new UpdateableComponent();
			updateableComponent.OnUpdate = OnUpdate;
			AddComponent(updateableComponent);
		}

		/// <summary>
		/// Updates the view matrix of this camera.
		/// </summary>
		public void UpdateCameraMatrices()
		{
			// Pitch is applied before yaw so pitch tilts about the camera's own side axis, not
			// about world X after turning.
			Vector3 forward = Vector3.Forward;
			forward = Vector3.Transform(forward, Matrix.CreateRotationX(m_Pitch));
			forward = Vector3.Transform(forward, Matrix.CreateRotationY(m_Yaw));
			// The side axis degenerates when forward is near vertical, which the pitch clamp keeps
			// away from.
			Vector3 side = Vector3.Cross(forward, Vector3.Up);
			Vector3 up = Vector3.Cross(side, forward);
			var position = m_CameraEntity.Position;
			m_CameraComponent.View = Matrix.CreateLookAt(position, position + forward, up);
			// The inverse is cached here so readers of ViewInverse see the same frame as View.
			m_CameraComponent.ViewInverse = Matrix.Invert(m_CameraComponent.View);
			m_CameraComponent.Projection = Matrix.CreatePerspectiveFieldOfView(m_Fov, Game.GraphicsDevice.Viewport.AspectRatio, NearDistance, FarDistance);

			if (DebugSettings.LogCameraPosition)
				Debug("FlyingCamera: Position " + position);
		}

		/// <summary>
		/// Sets the position.
		/// </summary>
		/// <param name="position">Position.</param>
		/// <param name="pitch">Pitch.</param>
		/// <param name="yaw">Yaw.</param>
		public void SetPosition(Vector3 position, float pitch, float yaw)
		{
			m_CameraEntity.Position = position;
			// Angles are passed in degrees and stored in radians.
			m_Yaw = MathHelper.ToRadians(yaw);
			m_Pitch = MathHelper.ToRadians(pitch);
		}

		/// <summary>
		/// Gets or sets the Position.
		/// </summary>
		/// <value>The position.</value>
		public Vector3 Position
		{
			get
			{
				if (m_CameraEntity != null)
					return m_CameraEntity.Position;
				return Vector3.Zero;
			}
			set
			{
				if (m_CameraEntity != null)
					m_CameraEntity.Position = value;
			}
		}

		/// <summary>
		/// Applied as linear damping on the camera body, so speed decays after input stops.
		/// </summary>
		public float FREE_FLY_DAMPING = 0.9995f;

		// In units per second
		public float FREE_FLY_MOVEMENT_SCALE = 1.0f;

		private void HandleInput(InputContext context)
		{
			// Ignore input if this isn't the current camera or the game is paused
			if (Game.RenderManager.ActiveCamera != this || !Game.IsActive)
				return;

			// Get the difference between the mouse position and the screen center
			Point center = new Point(Game.GraphicsDevice.DisplayMode.Width / 2, Game.GraphicsDevice.DisplayMode.Height / 2);
			// Stays zero when the mouse is disabled, so mouse look adds nothing.
			Point difference = new Point(0, 0);
			if (!DebugSettings.MouseDisabled)
				difference = new Point(context.CurrentMouseState.X - center.X, context.CurrentMouseState.Y - center.Y);

			// Avoid jerky camera when mouse leaves the window
			if (Math.Abs(difference.X) + Math.Abs(difference.Y) > 300)
				difference = new Point(0, 0);

			// Get new mouse look input
			float screenWidth = Game.GraphicsDevice.Viewport.Width;
			float screenHeight = Game.GraphicsDevice.Viewport.Height;
			// A full half-screen mouse offset turns the view by half the horizontal field of view,
			// before sensitivity.
			m_MouseLookInput.X = -(difference.X / screenWidth) * m_Fov;
			// Vertical field of view is derived from the aspect ratio, e.g. pi/3 over 16/9 gives
			// about 0.59 radians.
			float fovV = m_Fov / Game.GraphicsDevice.Viewport.AspectRatio;
			m_MouseLookInput.Y = -(difference.Y / screenHeight) * fovV;
			m_MouseLookInput *= MOUSE_SENSITIVITY;

			// Get new gamepad look input
			var gamepadState = context.CurrentGamePadStates[0];
			m_GamepadLookInput = gamepadState.ThumbSticks.Right;

			// Get new translation input
			var leftInput = context.CurrentGamePadStates[0].ThumbSticks.Left;
			m_VelocityInput.X = leftInput.X;
			// Stick up means forward, which is negative Z in view space.
			m_VelocityInput.Z = -leftInput.Y;
			if (context.IsDown(Buttons.DPadUp))
				m_VelocityInput += Vector3.Up;
			if (context.IsDown(Buttons.DPadDown))
				m_VelocityInput += Vector3.Down;

			if (context.IsDown(Keys.A))
				m_VelocityInput += Vector3.Left;
			if (context.IsDown(Keys.D))
				m_VelocityInput += Vector3.Right;
			if (context.IsDown(Keys.W))
				m_VelocityInput += Vector3.Forward;
			if (context.IsDown(Keys.S))
				m_VelocityInput += Vector3.Backward;
			if (context.IsDown(Keys.R))
				m_VelocityInput += Vector3.Up;
			if (context.IsDown(Keys.F))
				m_VelocityInput += Vector3.Down;

			// Scenes demand the mouse stay centered
			if (!DebugSettings.MouseDisabled)
				Mouse.SetPosition(center.X, center.Y);
		}
		private void OnUpdate(GameTime gameTime)
		{
			var gameState = Nearest<GameStateComponent>();

			// Scale gamepad look input
			float lookScalar = MathHelper.Pi * 4 / gameState.GamepadLookSensitivity * (float)gameTime.ElapsedGameTime.TotalSeconds;
			m_GamepadLookInput *= lookScalar;
			// Stick right turns right, which is a negative yaw change.
			m_GamepadLookInput.X *= -1;

			// Update look angles
			m_Yaw += m_MouseLookInput.X + m_GamepadLookInput.X;
			m_Yaw = MathHelper.WrapAngle(m_Yaw);
			m_Pitch += m_MouseLookInput.Y + m_GamepadLookInput.Y;
			// The clamp, about 81 degrees either way, stops the view flipping past straight up or
			// down.
			m_Pitch = MathHelper.Clamp(m_Pitch, MIN_PITCH, MAX_PITCH);

			// Apply velocity impulse, clamping to sane values
			Matrix rotationMatrix = Matrix.CreateRotationY(m_Yaw);
			Vector3 transformedVelocityInput = Vector3.Transform(m_VelocityInput, rotationMatrix);
			float inputMagnitude = transformedVelocityInput.Length();
			// Diagonal or combined keys are cut to length 1 so they move no faster than one axis;
			// smaller stick inputs keep their size.
			if (inputMagnitude > 1)
				transformedVelocityInput /= inputMagnitude;
			m_CameraEntity.ApplyImpulse(m_CameraEntity.Position, transformedVelocityInput * FREE_FLY_MOVEMENT_SCALE);

			// Update the camera and reset temporary inputs
			UpdateCameraMatrices();
			// Inputs are cleared after use because HandleInput adds to the velocity input instead
			// of replacing it.
			m_VelocityInput = Vector3.Zero;
			m_GamepadLookInput = Vector2.Zero;
			m_MouseLookInput = Vector2.Zero;
		}

		private CameraComponent m_CameraComponent;
		private Sphere m_CameraEntity;
		public float FarDistance;
		private float m_Fov;
		private Vector2 m_MouseLookInput;
		private Vector2 m_GamepadLookInput;
		public float NearDistance;
		private float m_Pitch;
		private Vector3 m_VelocityInput;
		private float m_Yaw;
		private const float MAX_PITCH = 1.4137167f;
		private const float MIN_PITCH = -1.4137167f;
		private const float MOUSE_SENSITIVITY = 1.5f;
		private const int LOOK_STICK_EXPONENT = 2;
	}
}
