using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// How a model is drawn: its tint and its texture, if any.
    /// </summary>
    public class Material
    {
        public Vector4 Tint = Vector4.One;

        public Texture2D Texture;
    }
}
