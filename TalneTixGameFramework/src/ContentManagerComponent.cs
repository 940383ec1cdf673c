using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Supplies GetContentManager for its owner's subtree and unloads that content on dispose.
    /// </summary>
    public class ContentManagerComponent : FrameworkComponent
    {
        public ContentManagerComponent(Game game)
        {
            Content = new ContentManager(game.Services, game.Content.RootDirectory);
        }

        public ContentManager Content { get; private set; }

        public override void Dispose()
        {
            Content.Unload();
        }
    }
}
