using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// A menu whose items stand one under the other, centred on Position.X, the first at
    /// Position.Y.
    /// </summary>
    public class ListMenu : Menu
    {
        public ListMenu(GameObject parent)
            : base(parent)
        {
        }

        public override void UpdateLayout()
        {
            Vector2 position = Position;
            foreach (SimpleMenuItem item in ItemRoot.Children)
            {
                item.Position = position;
                position.Y += item.Size.Y;
            }
        }
    }
}
