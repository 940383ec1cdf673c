using System.Collections.Generic;
using BEPUphysics;
using BEPUphysics.BroadPhaseSystems;
using BEPUphysics.Collidables.MobileCollidables;
using BEPUphysics.Entities;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// While the left mouse button is down, picks the dynamic body under the crosshair (the
    /// screen centre of the active camera) and holds its centre in front of the camera at the
    /// distance it was picked, with gravity off; releasing the button lets it fall again. Bodies tagged
    /// NotTargetable, such as the camera's own, are passed over.
    /// </summary>
    public class DebugGrabber : GameObject
    {
        public DebugGrabber(GameObject parent)
            : base("DebugGrabber", parent)
        {
        }

        protected override void Update(GameTime gameTime)
        {
            GameObject camera = Game.RenderManager.ActiveCamera;
            if (Game.Input.CurrentMouseState.LeftButton != ButtonState.Pressed || camera == null)
            {
                if (m_Held != null)
                {
                    m_Held.IsAffectedByGravity = m_HeldWasAffectedByGravity;
                    m_Held = null;
                }
                return;
            }
            Matrix viewInverse = camera.Find<CameraComponent>().ViewInverse;
            Ray ray = new Ray(viewInverse.Translation, viewInverse.Forward);
            if (m_Held == null)
            {
                Pick(ray);
            }
            if (m_Held != null)
            {
                m_Held.Position = ray.Position + ray.Direction * m_Distance;
            }
        }

        private void Pick(Ray ray)
        {
            m_Entries.Clear();
            Nearest<PhysicsSpaceComponent>().Space.BroadPhase.QueryAccelerator.GetEntries(new BoundingSphere(ray.Position, REACH), m_Entries);
            m_Distance = REACH;
            for (int i = 0; i < m_Entries.Count; i++)
            {
                EntityCollidable collidable = m_Entries[i] as EntityCollidable;
                EntityTag tag = m_Entries[i].Tag as EntityTag;
                RayHit hit;
                if (collidable != null && collidable.Entity.IsDynamic && (tag == null || !tag.NotTargetable) &&
                    collidable.RayCast(ray, m_Distance, out hit))
                {
                    m_Held = collidable.Entity;
                    m_Distance = hit.T;
                }
            }
            if (m_Held != null)
            {
                m_Distance = Vector3.Distance(ray.Position, m_Held.Position);
                m_HeldWasAffectedByGravity = m_Held.IsAffectedByGravity;
                m_Held.IsAffectedByGravity = false;
            }
        }

        private float m_Distance;
        private List<BroadPhaseEntry> m_Entries = new List<BroadPhaseEntry>();
        private Entity m_Held;
        private bool m_HeldWasAffectedByGravity;

        private const float REACH = 100f;
    }
}
