using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using BEPUphysics;
using BEPUphysics.BroadPhaseSystems;
using BEPUphysics.Collidables;
using TalneTix.GameFramework;

namespace Demolition
{
	/// <summary>
	/// Projectile path predictor object.
	/// </summary>
	public class PathPredictor : GameObject
	{
		/// <summary>
		/// Creates a PathPredictor.
		/// </summary>
		/// <param name="parent">the parent GameObject</param>
		public PathPredictor(GameObject parent) : base("PathPredictor", parent)
		{
			// Initialize components
			m_Renderable = new RenderableComponent();
			AddComponent(m_Renderable);

			// Initialize  path dots
			m_PathDots = new List<PathDot>(DOTS_MAX);
			for (int i = 0; i < DOTS_MAX; ++i)
			{
				m_PathDots.Add(new PathDot(this));
				m_PathDots[i].IsVisible = false;
				Add(m_PathDots[i]);
			}

			// Inititalize target
			m_PathTarget = new PathTarget(this);

			// Initialize count
			m_UpdateCount = 0;

			// Initialize cached data
			m_Space = Nearest<PhysicsSpaceComponent>().Space;
			m_RayCastFilterDelegate = RayCastFilter;

			// Animation defaults to off
			IsAnimated = false;

		}

		/// <summary>
		/// Updates the path.
		/// </summary>
		public void UpdatePath()
		{
			float t = 0;
			float g = Gravity.Y;
			// Horizontal and vertical motion are split: horizontal is linear, vertical follows
			// constant gravity.
			var v0 = LaunchVelocity * new Vector3(1, 0, 1);
			var p0 = StartPosition * new Vector3(1, 0, 1);
			float y0 = StartPosition.Y;
			float vy0 = LaunchVelocity.Y;

			// Damping shortens the preview slightly, roughly allowing for drag the plain equation
			// leaves out.
			v0 *= PREDICTION_DAMPING_FACTOR;
			vy0 *= PREDICTION_DAMPING_FACTOR;

			if (IsAnimated)
			{
				m_UpdateCount++;
				// The start time steps through fifteen sub-steps of one dot spacing, so dots
				// appear to crawl along the arc.
				t += DOT_TIMESTEP * ((m_UpdateCount % 15) / 15.0f);
			}

			bool beyondLandingPosition = false;
			for (int i = 0; i < DOTS_MAX; ++i)
			{
				// Switch all remaining path dots off if we've already hit a landing position
				if (beyondLandingPosition)
				{
					m_PathDots[i].IsVisible = false;
					continue;
				}
				m_PathDots[i].IsVisible = true;
				Vector3 position = v0 * t + p0;
				// Standard projectile height: y0 plus vy0 times t plus half g t squared.
				position.Y = 1.0f / 2.0f * g * t * t + vy0 * t + y0;
				m_PathDots[i].Position = position;

				// Do a ray cast only for the dots after the first
				if (i > 0)
				{
					Vector3 difference = m_PathDots[i].Position - m_PathDots[i - 1].Position;
					float length = difference.Length();
					// Zero length would give a non-finite direction; each step is nonzero while
					// time advances.
					difference /= length;
					var ray = new Ray(m_PathDots[i - 1].Position, difference);

					// Cast ray to find targets
					RayCastResult result;
					 // Only the segment between consecutive dots is tested, so a hit marks the
					 // landing point and ends the visible path.
					 beyondLandingPosition = m_Space.RayCast(ray, length, m_RayCastFilterDelegate, out result);

					// Update target if there was a ray cast hit
					if (beyondLandingPosition)
					{
						Vector3 normal = result.HitData.Normal;
						normal.Normalize();
						// Lifted slightly off the surface along the normal so the marker does not
						// clip into it.
						m_PathTarget.Position = result.HitData.Location + normal * TARGET_OFFSET;
						m_PathTarget.Normal = normal;
						// Hide this dot because it's beyond the landing point
						m_PathDots[i].IsVisible = false;
					}
				}

				t += DOT_TIMESTEP;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is visible.
		/// </summary>
		/// <value><c>true</c> if this instance is visible; otherwise, <c>false</c>.</value>
		public bool IsVisible
		{
			get { return m_Renderable.Visible; }
			set { m_Renderable.Visible = value; }
		}

		// Skips entries that are tagged as not targetable
		private bool RayCastFilter(BroadPhaseEntry broadPhaseEntry)
		{
			var tag = broadPhaseEntry.Tag as EntityTag;
			// Entries with no EntityTag count as targetable.
			if (tag != null && tag.NotTargetable)
				return false;
			return true;
		}

		/// <summary>
		/// The gravity value to use in the path prediction equation.
		/// </summary>
		public Vector3 Gravity;

		/// <summary>
		/// Indicates whether rendering of the path should be animated.
		/// </summary>
		public bool IsAnimated;

		/// <summary>
		/// The initial velocity of the projectile upon launch, without initial velocity.
		/// </summary>
		public Vector3 LaunchVelocity;

		/// <summary>
		/// The start position of the projectile upon launch.
		/// </summary>
		public Vector3 StartPosition;

		private Func<BroadPhaseEntry, bool> m_RayCastFilterDelegate;
		private RenderableComponent m_Renderable;
		private float PREDICTION_DAMPING_FACTOR = 0.99f;
		private List<PathDot> m_PathDots;
		private PathTarget m_PathTarget;
		private BEPUphysics.Space m_Space;
		private int m_UpdateCount;
		private const int DOTS_MAX = 40;
		private const float DOT_TIMESTEP = 0.15f;
		private const float TARGET_OFFSET = 0.05f;
	}
}
