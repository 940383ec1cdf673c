using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    public class PointLightComponent : FrameworkComponent
    {
        public float Radius { get; set; }

        public Vector3 Position { get; set; }
    }
}
