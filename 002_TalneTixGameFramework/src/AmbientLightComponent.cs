using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    public class AmbientLightComponent : FrameworkComponent
    {
        public Vector4 Color { get; set; }
    }
}
