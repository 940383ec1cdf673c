using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Light that reaches every surface alike; the scene's ambient lights add up.
    /// </summary>
    public class AmbientLightComponent : FrameworkComponent
    {
        public Vector4 Color { get; set; }
    }
}
