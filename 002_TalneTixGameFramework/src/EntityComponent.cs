using BEPUphysics.Entities;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Links a physics entity to its object: the object is drawn where the entity is.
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
    }
}
