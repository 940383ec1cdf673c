using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// The view and projection the renderer uses while its owner is the active camera.
    /// </summary>
    public class CameraComponent : FrameworkComponent
    {
        public Matrix View = Matrix.Identity;
        public Matrix ViewInverse = Matrix.Identity;
        public Matrix Projection = Matrix.Identity;
    }
}
