namespace TalneTix.GameFramework
{
    /// <summary>
    /// Stand-in for an Xbox avatar, which needs an online sign-in service that is not rebuilt:
    /// the player has no avatar, so none is ever drawn.
    /// </summary>
    public class AvatarComponent : RenderableComponent
    {
        /// <summary>
        /// The height of a standard avatar, in world units.
        /// </summary>
        public const float STANDARD_HEIGHT = 1.8f;
    }
}
