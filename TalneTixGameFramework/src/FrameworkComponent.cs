using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Base of all components. A component belongs to one GameObject, its Owner.
    /// </summary>
    public class FrameworkComponent
    {
        public FrameworkComponent()
        {
        }

        public GameObject Owner
        {
            get { return m_Owner; }
        }

        /// <summary>
        /// Releases what the component holds.
        /// </summary>
        public virtual void Dispose()
        {
        }

        /// <summary>
        /// Called once the component is attached to its owner.
        /// </summary>
        protected internal virtual void OnAttached()
        {
        }

        /// <summary>
        /// Called once a frame while the owner hangs under the game's root.
        /// </summary>
        protected internal virtual void Update(GameTime gameTime)
        {
        }

        internal void Attach(GameObject owner)
        {
            m_Owner = owner;
            if (owner != null)
            {
                OnAttached();
            }
        }

        private GameObject m_Owner;
    }
}
