/*
 * Builds a three-part launcher (base, turning fork, pitching spring) from one model and aims it
 * from gamepad and keyboard input. It also places a loaded ragdoll projectile, a predicted flight
 * path and a follow camera from that aim. HandleInput fills m_AngularInput, and OnUpdate turns it
 * into yaw and pitch before calling UpdateTransforms. UpdateTransforms chains the part matrices
 * and derives everything else from the spring's world matrix. LoadProjectile, Launch and
 * UnloadProjectile set or clear m_Projectile and show or hide the path to match, so a shot uses
 * the aim from the last update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalneTix.GameFramework;

namespace Demolition
{
	/// <summary>
	/// Human man launching device.
	/// </summary>
	public class HumanLauncher : GameObject
	{
		/// <summary>
		/// Creates a HumanLauncher.
		/// </summary>
		/// <param name="parent">the parent GameObject</param>
		public HumanLauncher(GameObject parent) : base("HumanLauncher", parent)
		{
			// Initialize base component
			var baseWrapper = new ComponentWrapper<ModelComponent>("LauncherBase", this);
			// One model is loaded and shared by all three wrappers; each draws only its own mesh
			// because the filter mode is Exclusive.
			Model model = GetContentManager().Load<Model>("Content/Models/LauncherNew");
			baseWrapper.Component.Model = model;
			Material material = Nearest<MaterialSetComponent>()["LauncherNew"];
			baseWrapper.Component.Material = material;
			baseWrapper.Component.MeshFilter = new string[] { "Base" };
			baseWrapper.Component.MeshFilterMode = MeshFilterMode.Exclusive;
			m_BaseTransform = new PreTransformComponent();
			baseWrapper.AddComponent(m_BaseTransform);

			// Initialize fork component
			var forkWrapper = new ComponentWrapper<ModelComponent>("LauncherFork", this);
			forkWrapper.Component.Model = model;
			forkWrapper.Component.Material = material;
			forkWrapper.Component.MeshFilter = new string[] { "Fork" };
			forkWrapper.Component.MeshFilterMode = MeshFilterMode.Exclusive;
			m_ForkTransform = new PreTransformComponent();
			forkWrapper.AddComponent(m_ForkTransform);

			// Initialize spring component
			var springWrapper = new ComponentWrapper<ModelComponent>("LauncherSpring", this);
			springWrapper.Component.Model = model;
			springWrapper.Component.Material = material;
			springWrapper.Component.MeshFilter = new string[] { "Spring" };
			springWrapper.Component.MeshFilterMode = MeshFilterMode.Exclusive;
			m_SpringTransform = new PreTransformComponent();
			springWrapper.AddComponent(m_SpringTransform);

			// Initialize state
			m_Yaw = 0;
			m_Pitch = 0;
			// BaseTransform places the whole launcher; the fork and spring matrices are built on
			// top of it in UpdateTransforms.
			BaseTransform = Matrix.Identity;

			// Add a camera component
			m_Camera = new CameraComponent();
			AddComponent(m_Camera);
			CameraNearDistance = 0.1f;
			CameraFarDistance = 60.0f;

			// Initialize the PathPredictor object
			m_PathPredictor = new PathPredictor(this);
			// Gravity is copied from the physics space so the predicted arc uses the same
			// acceleration as the simulation.
			m_PathPredictor.Gravity = Nearest<PhysicsSpaceComponent>().Space.ForceUpdater.Gravity;

			// Add input handling
			var inputHandlerComponent = new InputHandlerComponent(HandleInput);
			AddComponent(inputHandlerComponent);

			// Add update handling
			var updateableComponent = new UpdateableComponent(OnUpdate);
			AddComponent(updateableComponent);
		}

		/// <summary>
		/// Launches the projectile if loaded.
		/// </summary>
		public void Launch()
		{
			m_PathPredictor.IsVisible = false;
			// Must run before m_Projectile is cleared, because GetLaunchImpulse returns zero once
			// it is null; callers should check IsLoaded first.
			m_Projectile.ApplyLaunchImpulse(GetLaunchImpulse());
			Nearest<SoundBankComponent>().Play("Launch");
			m_Projectile = null;
		}

		/// <summary>
		/// Returns true if the launcher is loaded with a projectile.
		/// </summary>
		/// <value><c>true</c> if this instance is loaded; otherwise, <c>false</c>.</value>
		public bool IsLoaded
		{
			get { return m_Projectile != null; }
		}

		/// <summary>
		/// Loads the ragdoll projectile.
		/// </summary>
		/// <param name="projectile">Projectile.</param>
		public void LoadProjectile(HumanProjectile projectile)
		{
			m_PathPredictor.IsVisible = true;
			m_Projectile = projectile;
		}

		/// <summary>
		/// Unloads the projectile.
		/// </summary>
		public void UnloadProjectile()
		{
			m_Projectile = null;
			m_PathPredictor.IsVisible = false;
		}

		/// <summary>
		/// The gamepad stick overwrites the input, then keys add to it, so stick plus key can reach
		/// 2 on an axis.
		/// </summary>
		private void HandleInput(InputContext context)
		{
			// Ignore input if this isn't the current camera or the game is paused
			if (Game.RenderManager.ActiveCamera != this || !Game.IsActive || !Nearest<GameScreenComponent>().IsOnTop)
				return;

			// Fill angular input from gamepad
        	m_AngularInput = context.CurrentGamePadStates[(int)Game.PrimaryPlayer.Value].ThumbSticks.Left;

			// Fill angular input from keyboard
			if (context.IsDown(Keys.A))
				m_AngularInput.X += -1.0f;
			if (context.IsDown(Keys.D))
				m_AngularInput.X += 1.0f;
			if (context.IsDown(Keys.W))
				m_AngularInput.Y += 1.0f;
			if (context.IsDown(Keys.S))
				m_AngularInput.Y += -1.0f;
		}

		private void OnUpdate(GameTime gameTime)
		{
			// Scale angular input by elapsed time and sensitivity setting
			float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
			float sensitivity = Nearest<GameStateComponent>().GamepadLookSensitivity;
			// Example: at 60 frames per second and sensitivity 1, full deflection turns 2π/60 ≈
			// 0.105 radians per frame, one full turn per second.
			float scalar = MathHelper.TwoPi * elapsedSeconds / sensitivity;

			// Update the view angles according to input
			m_Pitch += scalar * m_AngularInput.Y;
			// Yaw is negated so pushing right lowers the angle about Y, which turns right; yaw is
			// never wrapped, only pitch is clamped.
			m_Yaw += scalar * -m_AngularInput.X;
			m_AngularInput = Vector2.Zero;

			// Clamp the values to maximum and minimum
			m_Pitch = MathHelper.Clamp(m_Pitch, PITCH_MIN, PITCH_MAX);

			// Update the transforms
			UpdateTransforms();
		}

		/// <summary>
		/// The impulse points along the spring's world forward axis and is scaled by POWER.
		/// </summary>
		private Vector3 GetLaunchImpulse()
		{
			if (m_Projectile == null)
				return Vector3.Zero;

			Vector3 launchImpulse = m_SpringTransform.World.Forward;
			launchImpulse *= POWER;
			return launchImpulse;
		}

		/// <summary>
		/// The projectile's mount point, in the spring's local space.
		/// </summary>
		private readonly Vector3 HUMAN_ATTACHMENT = new Vector3(0, 1.1f, -0.3f);
		/// <summary>
		/// Impulse divided by total mass gives the velocity change; with a total mass of 23, the
		/// velocity equals the spring's forward vector.
		/// </summary>
		private Vector3 GetLaunchVelocity()
		{
			if (m_Projectile == null)
				return Vector3.Zero;

			Vector3 launchImpulse = GetLaunchImpulse();
			launchImpulse /= m_Projectile.Ragdoll.TotalMass;
			return launchImpulse;
		}

		/// <summary>
		/// XNA matrices apply left to right, so each part is placed in its parent's space: base,
		/// then fork, then spring.
		/// </summary>
		private void UpdateTransforms()
		{
			// Base
			m_BaseTransform.World = BaseTransform *
				Matrix.CreateTranslation(new Vector3(0, 0.75f, 0));

			// Fork
			m_ForkTransform.World = Matrix.CreateRotationY(m_Yaw) * m_BaseTransform.World;

			// Spring
			m_SpringTransform.World = Matrix.CreateTranslation(new Vector3(0, -1.1f, 0)) *
				Matrix.CreateRotationX(m_Pitch) *
				Matrix.CreateTranslation(new Vector3(0, 1.1f, 0)) *
				m_ForkTransform.World;

			// Projectile
			Matrix projectileMatrix = Matrix.CreateTranslation(HUMAN_ATTACHMENT) * m_SpringTransform.World;
			Vector3 translation = projectileMatrix.Translation;
			// Translation is removed first so the half turn about the up axis spins the projectile
			// in place; the saved position is then restored.
			projectileMatrix.Translation = Vector3.Zero;
			projectileMatrix = projectileMatrix * Matrix.CreateFromAxisAngle(projectileMatrix.Up, MathHelper.Pi);
			projectileMatrix.Translation = translation;

			// Path prediction and animation
			if (m_Projectile != null)
			{
				// Only a loaded projectile drives the path predictor and is moved onto the
				// launcher.
				m_PathPredictor.StartPosition = projectileMatrix.Translation;
				m_PathPredictor.LaunchVelocity = GetLaunchVelocity();
				m_PathPredictor.UpdatePath();
				m_Projectile.SetPositionOnLauncher(projectileMatrix);
			}

			// Camera
			Vector3 toFork = projectileMatrix.Backward;
			toFork.Y = 0;
			toFork.Normalize();
			// The camera sits VIEW_DISTANCE (4) units behind the projectile along the horizontal
			// part of its backward axis, so pitch does not tilt the view.
			var position = projectileMatrix.Translation - toFork * VIEW_DISTANCE;
			// Raises the camera by tan(FOV/2)·4 ≈ 1.68 minus two thirds of the avatar's standard
			// height.
			float heightAdjustment = (float)Math.Tan(FOV / 2) * VIEW_DISTANCE - AvatarComponent.STANDARD_HEIGHT / 1.5f;
			position.Y += heightAdjustment;
			m_Camera.View = Matrix.CreateLookAt(position, position + toFork, Vector3.Up);
			// Shifts the view by 1 unit along view-space X to draw the projectile off centre; this
			// must come before ViewInverse is computed.
			m_Camera.View.Translation += new Vector3(-PROJECTILE_OFFSET_X, 0, 0);
			m_Camera.ViewInverse = Matrix.Invert(m_Camera.View);
			// Uses the viewport's aspect ratio, not the ASPECT constant.
			m_Camera.Projection = Matrix.CreatePerspectiveFieldOfView(FOV, Game.GraphicsDevice.Viewport.AspectRatio, CameraNearDistance, CameraFarDistance);
		}

		public float CameraFarDistance;
		public float CameraNearDistance;
		public Matrix BaseTransform;
		private Vector2 m_AngularInput;
		private PreTransformComponent m_BaseTransform;
		private CameraComponent m_Camera;
		private PreTransformComponent m_ForkTransform;
		private PathPredictor m_PathPredictor;
		private float m_Pitch;
		private HumanProjectile m_Projectile;
		private PreTransformComponent m_SpringTransform;
		private float m_Yaw;
		/// <summary>
		/// Magnitude of the launch impulse along the spring's forward axis.
		/// </summary>
		private static readonly float POWER = 23.0f;
		private const float ASPECT = 1.778f;
		private const float FOV = 0.79521567f; // radians
		/// <summary>
		/// Pitch is limited to the range -30° to +60°.
		/// </summary>
		private const float PITCH_MAX = MathHelper.Pi / 3; // radians
		private const float PITCH_MIN = -MathHelper.Pi / 6; // radians
		private const float PROJECTILE_OFFSET_X = -1.0f;
		private const float VIEW_DISTANCE = 4.0f;
	}
}
