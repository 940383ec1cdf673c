using BEPUphysics;
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Owns a physics space and steps it each update while active.
    /// </summary>
    public class PhysicsSpaceComponent : FrameworkComponent
    {
        public PhysicsSpaceComponent()
        {
            Space = new Space();
            IsActive = true;
        }

        public Space Space { get; private set; }

        public bool IsActive { get; set; }

        protected internal override void Update(GameTime gameTime)
        {
            if (IsActive)
            {
                Space.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
            }
        }
    }
}
