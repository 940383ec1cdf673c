using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Draws one instance of a model shared by many objects, with its own tint.
    /// </summary>
    public class InstancedModelComponent : RenderableComponent
    {
        public InstancedModelComponent()
        {
            InstanceTint = Vector4.One;
        }

        public Model Model { get; set; }

        public Material Material { get; set; }

        public Vector4 InstanceTint { get; set; }
    }
}
