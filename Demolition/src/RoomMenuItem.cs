using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace Demolition
{
    /// <summary>
    /// A room button of the room grid: the room number on a button background, with a lock in the
    /// lower right corner while the room is locked and a grade-A mark in the upper right once the
    /// room has been cleared with an A. Position is the centre of its grid cell.
    /// </summary>
    public class RoomMenuItem : SimpleMenuItem
    {
        public RoomMenuItem(RoomMenu menu)
            : base(menu, "")
        {
            m_RoomMenu = menu;
            Font = menu.Content.Load<SpriteFont>("Content/Fonts/MediumFont");
            FontSize = TextComponent.GetNaturalSize(Font, menu.Graphics);
            TransitionOnTime = TransitionOffTime = .15f;

            // The background goes before the number, which is drawn over it.
            m_Background = LoadSprite("Content/Textures/RoomMenuItem");
            Components.Insert(0, m_Background);
            m_Lock = LoadSprite("Content/Textures/LockIcon");
            AddComponent(m_Lock);
            m_GradeA = LoadSprite("Content/Textures/GradeA");
            AddComponent(m_GradeA);
        }

        public int LevelNumber
        {
            get { return m_LevelNumber; }
            set
            {
                m_LevelNumber = value;
                Label = value.ToString();
            }
        }

        public bool ShowLock
        {
            get { return m_Lock.Visible; }
            set { m_Lock.Visible = value; }
        }

        public bool ShowGradeA
        {
            get { return m_GradeA.Visible; }
            set { m_GradeA.Visible = value; }
        }

        public override Vector2 Position
        {
            get { return m_Center; }
            set
            {
                m_Center = value;
                base.Position = value - new Vector2(0, FontSize / 2);
                float iconHeight = CellSize.Y * .35f;
                Vector2 iconSize = new Vector2(iconHeight / m_RoomMenu.Graphics.Viewport.AspectRatio, iconHeight);
                m_Background.Position = value;
                m_Background.Size = CellSize * .9f;
                m_Lock.Position = value + CellSize * new Vector2(.27f, .22f);
                m_Lock.Size = iconSize;
                m_GradeA.Position = value + CellSize * new Vector2(.27f, -.22f);
                m_GradeA.Size = iconSize;
            }
        }

        /// <summary>
        /// The size of the item's grid cell, set by the RoomMenu's layout.
        /// </summary>
        internal Vector2 CellSize;

        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            m_Background.Alpha = m_Lock.Alpha = m_GradeA.Alpha = m_TransitionPosition;
        }

        private SpriteComponent LoadSprite(string textureName)
        {
            SpriteComponent sprite = new SpriteComponent();
            sprite.Texture = m_RoomMenu.Content.Load<Texture2D>(textureName);
            sprite.Alpha = 0;
            return sprite;
        }

        private Vector2 m_Center;
        private RoomMenu m_RoomMenu;
        private SpriteComponent m_GradeA;
        private int m_LevelNumber;
        private SpriteComponent m_Lock;
        private SpriteComponent m_Background;
    }
}
