using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// The scene's sky, from a cube texture. It attaches itself to its owner. Drawing the cube
    /// around the camera needs a shader beyond MonoGame's built-in effects, so the sky is kept
    /// plain: the renderer fills the background with the colour of the cube's top face.
    /// </summary>
    public class SkyCubeComponent : FrameworkComponent
    {
        public SkyCubeComponent(GameObject owner)
        {
            owner.AddComponent(this);
        }

        public TextureCube CubeTexture
        {
            get { return m_CubeTexture; }
            set
            {
                m_CubeTexture = value;
                Color[] texels = new Color[value.Size * value.Size];
                value.GetData(CubeMapFace.PositiveY, texels);
                Color = texels[0];
            }
        }

        /// <summary>
        /// The colour of the first texel of the cube's top face.
        /// </summary>
        public Color Color { get; private set; }

        private TextureCube m_CubeTexture;
    }
}
