/*
 * A renderable component that holds a particle system, which is given at construction and can be
 * replaced through the property; it adds no drawing code itself.
 */
using TalneTix.Particle3DSample;

namespace TalneTix.GameFramework
{
    public class ParticleRenderingComponent : RenderableComponent
    {
        #region PROPERTIES
        public ParticleSystem ParticleSystem { get; set; }
        #endregion //PROPERTIES
        #region CONSTRUCTION
        public ParticleRenderingComponent(ParticleSystem system)
        {
            this.ParticleSystem = system;
        }
        #endregion //CONSTRUCTION
    }
}
