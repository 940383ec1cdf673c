using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace Demolition
{
    /// <summary>
    /// A menu of RoomMenuItems laid out as a grid of RowSize columns by RowCount rows that fills
    /// Size, centred at Position. The arrows and the DPad move the selection in the grid.
    /// </summary>
    public class RoomMenu : Menu
    {
        public RoomMenu(GameObject parent)
            : base(parent)
        {
            // Kept for the items, which the room popup builds while it is out of the tree.
            Content = GetContentManager();
            Graphics = Game.GraphicsDevice;
        }

        public int RowSize
        {
            get { return m_Columns; }
            set { m_Columns = value; }
        }

        public int RowCount { get; set; }

        public Vector2 Size { get; set; }

        internal ContentManager Content { get; private set; }

        internal GraphicsDevice Graphics { get; private set; }

        public override void UpdateLayout()
        {
            Vector2 cellSize = Size / new Vector2(RowSize, RowCount);
            for (int i = 0; i < ItemRoot.Children.Count; i++)
            {
                RoomMenuItem item = (RoomMenuItem)ItemRoot.Children[i];
                item.CellSize = cellSize;
                item.Position = Position - Size / 2 + cellSize * new Vector2(i % RowSize + .5f, i / RowSize + .5f);
            }
        }
    }
}
