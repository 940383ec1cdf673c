using System.Collections.Generic;
using BEPUphysics;
using BEPUphysics.Entities;
using BEPUphysics.Entities.Prefabs;
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;

namespace Demolition
{
    public abstract class BuildingPart : GameObject
    {
        #region Constants

        /// <summary>
        /// Weldable boxes are grown by 0.1% on each axis, e.g. a width of 2 becomes 2.002.
        /// </summary>
        private const float WELD_SCALING = 1.001f;

        #endregion

        #region Instance Fields

        public bool IsDestructible;

        #endregion

        #region Constructors

        public BuildingPart(string name) : base(name) { }

        #endregion

        #region Other Methods

        /// <summary>
        /// Does nothing by default; subclasses that take damage override it.
        /// </summary>
        public virtual void ApplyDamage(float amount) { }

        /// <summary>
        /// Parent must be set, since removal goes through Parent.Remove. The renderer is hidden
        /// before removal so the part stops drawing at once.
        /// </summary>
        public void DestroyAndRemove()
        {
            RenderableComponent renderable = Find<RenderableComponent>();
            if (renderable != null)
            {
                renderable.Visible = false;
            }

            Parent.Remove(this);
            Dispose();
        }

        protected void AddPartToParent(
            PartSettings partSettings,
            GameObject buildingRoot,
            GameObject sceneryRoot)
        {
            if (partSettings.Weldable)
            {
                // Add to buildingRoot, where it can be affected by explosions.
                // Parts added here will use much more CPU than those being sent to sceneryRoot,
                // due to more intense constraint solves.
                buildingRoot.Add(this);
            }
            else
            {
                // Add to sceneryRoot, which has better performance because
                // there are far fewer solves that take place for constraints
                // between elements here.
                sceneryRoot.Add(this);
            }
        }

        protected void AddEntityComponent(Entity entity, PartSettings partSettings)
        {
            EntityComponent entityComponent = new EntityComponent();
            entityComponent.Entity = entity;
            // The tag links the physics entity back to its component, so explosion code can go
            // from a hit entity to the owning BuildingPart.
            entityComponent.Entity.Tag = new EntityTag { Owner = entityComponent };
            Nearest<PhysicsSpaceComponent>().Space.Add(entityComponent.Entity);
            AddComponent(entityComponent);

            Box entityAsBox = entity as Box;
            // Only weldable Box entities are resized; other shapes and non-weldable boxes keep
            // their given size.
            if (partSettings.Weldable && (entityAsBox != null))
            {
                entityAsBox.Width *= WELD_SCALING;
                entityAsBox.Height *= WELD_SCALING;
                entityAsBox.Length *= WELD_SCALING;
            }

            // Position and orientation are applied after any resizing.
            entityComponent.Entity.Position = partSettings.Position;
            entityComponent.Entity.Orientation = partSettings.Orientation;
        }

        #endregion
    }
}
