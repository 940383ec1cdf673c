using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// A light from far away. The renderer uses the first three in the scene; no shadows are drawn
    /// (see ShadowManager).
    /// </summary>
    public class DirectionalLightComponent : FrameworkComponent
    {
        /// <summary>
        /// Points from the scene toward the light, e.g. (0, 1, 0) lights from straight above.
        /// </summary>
        public Vector3 Direction { get; set; }

        public Vector4 Color { get; set; }

        public bool ShadowsEnabled { get; set; }
    }
}
