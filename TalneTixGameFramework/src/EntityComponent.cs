using BEPUphysics;
using BEPUphysics.Entities;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Links a physics entity to its object: the object is drawn where the entity is. The entity
    /// is added to the nearest space by whoever makes it; on Dispose the component takes it out of
    /// the space that was nearest when the component was attached.
    /// </summary>
    public class EntityComponent : FrameworkComponent
    {
        public EntityComponent()
        {
        }

        public EntityComponent(Entity entity)
        {
            Entity = entity;
        }

        public Entity Entity { get; set; }

        public override void Dispose()
        {
            if (m_Space != null && Entity != null)
            {
                m_Space.Remove(Entity);
                m_Space = null;
            }
        }

        /// <summary>
        /// The space is remembered here, since an object is taken out of the tree before it is
        /// disposed.
        /// </summary>
        protected internal override void OnAttached()
        {
            PhysicsSpaceComponent physics = Owner.Nearest<PhysicsSpaceComponent>();
            if (physics != null)
            {
                m_Space = physics.Space;
            }
        }

        private Space m_Space;
    }
}
