using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// The scene's sky, from a cube texture. It attaches itself to its owner.
    /// </summary>
    public class SkyCubeComponent : FrameworkComponent
    {
        public SkyCubeComponent(GameObject owner)
        {
            owner.AddComponent(this);
        }

        public TextureCube CubeTexture { get; set; }
    }
}
