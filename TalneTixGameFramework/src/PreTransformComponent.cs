using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// A world transform applied to the owner's models before its entity's transform.
    /// </summary>
    public class PreTransformComponent : FrameworkComponent
    {
        public PreTransformComponent()
            : this(Matrix.Identity)
        {
        }

        public PreTransformComponent(Matrix world)
        {
            World = world;
        }

        public Matrix World;
    }
}
