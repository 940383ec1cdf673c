using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// A world transform applied to the owner's models after its entity's transform.
    /// </summary>
    public class PostTransformComponent : FrameworkComponent
    {
        public PostTransformComponent(Matrix world)
        {
            World = world;
        }

        public Matrix World;
    }
}
