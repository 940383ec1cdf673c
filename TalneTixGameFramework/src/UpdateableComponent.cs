using System;
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Calls OnUpdate once a frame while its owner hangs under the game's root.
    /// </summary>
    public class UpdateableComponent : FrameworkComponent
    {
        public UpdateableComponent()
        {
        }

        public UpdateableComponent(Action<GameTime> onUpdate)
        {
            OnUpdate = onUpdate;
        }

        public Action<GameTime> OnUpdate;

        protected internal override void Update(GameTime gameTime)
        {
            if (OnUpdate != null)
            {
                OnUpdate(gameTime);
            }
        }
    }
}
