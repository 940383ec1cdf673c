using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Draws a model with its owner's transforms and a material.
    /// </summary>
    public class ModelComponent : RenderableComponent
    {
        public Model Model { get; set; }

        public Material Material { get; set; }

        public string[] MeshFilter { get; set; }

        public MeshFilterMode MeshFilterMode { get; set; }
    }
}
