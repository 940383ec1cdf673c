using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// A light that shines from a point within a radius. MonoGame's BasicEffect has no point
    /// lights, so the renderer does not show it.
    /// </summary>
    public class PointLightComponent : FrameworkComponent
    {
        public float Radius { get; set; }

        public Vector3 Position { get; set; }
    }
}
