using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    public class DirectionalLightComponent : FrameworkComponent
    {
        public Vector3 Direction { get; set; }

        public Vector4 Color { get; set; }

        public bool ShadowsEnabled { get; set; }
    }
}
