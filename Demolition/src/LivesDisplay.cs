/*
 * Draws the player's remaining lives as a row of up to five icons in the top-right, with a
 * selection marker, a D-pad hint and a button hint for the active equipment. The constructor
 * builds every sprite and hint hidden; OnUpdate then reads GameStateComponent each frame and
 * decides what is visible and which texture each icon uses. Icon textures are picked by casting an
 * EquipmentType to an int index into the loaded texture list, so the load order and the enum
 * values must line up.
 */
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using TalneTix.GameFramework;

namespace Demolition
{
    public class LivesDisplay : GameObject
    {
        private GameStateComponent m_GameState;

        /// <summary>
        /// Only this many icon children are created, and OnUpdate loops over the children, so lives
        /// beyond five are not drawn.
        /// </summary>
        private const int ICONS_MAX = 5;

        private const float ICON_SIZE = 0.1f;

        /// <summary>
        /// Negative, so the step between icon centres is smaller than an icon's width and
        /// neighbouring icons overlap: the step is (0.1 - 0.04) = 0.06 before the aspect-ratio
        /// correction.
        /// </summary>
        private const float ICON_SPACING = -0.04f;

        /// <summary>
        /// Indexed by casting EquipmentType to int, in both the constructor and OnUpdate.
        /// </summary>
        private List<Texture2D> m_Textures;

        private GameObject m_IconsParent;

        private ComponentWrapper<SpriteComponent> m_SelectionIndicator;

        private ButtonText m_ExplosiveHint;

        private ButtonText m_JammingHint;

        private ButtonText m_SelectionHint;

        public LivesDisplay(GameObject parent)
            : base("LivesDisplay", parent)
        {
            // Render component
            RenderableComponent renderComponent = new RenderableComponent();
            AddComponent(renderComponent);

            // Update component
            UpdateableComponent updateComponent = new UpdateableComponent(this.OnUpdate);
            AddComponent(updateComponent);

            // Store textures for reuse later
            m_Textures = new List<Texture2D>();
            m_Textures.Add(GetContentManager().Load<Texture2D>("Content/Textures/LivesIconNormal"));
            m_Textures.Add(GetContentManager().Load<Texture2D>("Content/Textures/LivesIconExplosive"));
            m_Textures.Add(GetContentManager().Load<Texture2D>("Content/Textures/LivesIconJamming"));

            // Create a parent object to contain all the lives icons
            m_IconsParent = new GameObject("LivesIconParent", this);

            // Create lives icons
            float aspectRatio = Game.GraphicsDevice.Viewport.AspectRatio;
            Vector2 topRightCenter = new Vector2(0.9f, 0.15f);
            // Width is divided by the viewport aspect ratio so it is measured in the same scale as
            // the height; at 16:9 (about 1.778) the icon is about 0.056 wide and 0.1 tall.
            Vector2 size = new Vector2(ICON_SIZE / aspectRatio, ICON_SIZE);
            // Each icon is parented to m_IconsParent, so OnUpdate can reach them in creation order
            // through Children; index 0 is the rightmost icon.
            for (int i = 0; i < ICONS_MAX; i++)
            {
                // Create the lives icon
                ComponentWrapper<SpriteComponent> sprite = new ComponentWrapper<SpriteComponent>("LivesIcon", m_IconsParent);
                sprite.Component.Position = topRightCenter;
                sprite.Component.Size = size;
                sprite.Component.Texture = m_Textures[(int)EquipmentType.Normal];
                sprite.Component.Visible = false;

                // Move left for the next icon
                topRightCenter.X -= (ICON_SIZE + ICON_SPACING) / aspectRatio;
            }

            // Create the selection indicator ball
            m_SelectionIndicator = new ComponentWrapper<SpriteComponent>("LivesSelectionIndicator", this);
            m_SelectionIndicator.Component.Texture = GetContentManager().Load<Texture2D>("Content/Textures/LivesIconSelection");
            // After the loop the position is one step past the fifth icon; OnUpdate moves the
            // indicator onto a real icon before showing it.
            m_SelectionIndicator.Component.Position = topRightCenter;
            m_SelectionIndicator.Component.Size = size;

            // Create the ability hint text
            m_ExplosiveHint = new ButtonText(this);
            m_ExplosiveHint.Position = new Vector2(0.915f, 0.2f);
            m_ExplosiveHint.TextFont = GetContentManager().Load<SpriteFont>("Content/Fonts/SmallFont");
            m_ExplosiveHint.HorizontalAlignment = TextHorizontalAlignment.Right;
            m_ExplosiveHint.SetNaturalSize();
            // The hint stays hidden until OnUpdate sees explosive equipment that is active and not
            // yet used.
            m_ExplosiveHint.SetText("{X} Detonate");

            // Create the other version of the hint
            m_JammingHint = m_ExplosiveHint.Clone();
            // Cloned after the font, alignment and size are set; only the text is changed
            // afterwards.
            m_JammingHint.SetText("{X} Jam Alarms");

            // Hide the hint by default
            m_ExplosiveHint.Visible = false;
            m_JammingHint.Visible = false;

            // Create hint for the current selection
            m_SelectionHint = new ButtonText(this);
            m_SelectionHint.TextSize = 0.025f;
            m_SelectionHint.Position = new Vector2(0.946f, 0.125f);
            m_SelectionHint.SetText("{DPad}");
            m_SelectionHint.Visible = false;

            // Lookup other components
            m_GameState = Nearest<GameStateComponent>();
        }

        /// <summary>
        /// Runs every frame: shows one icon per life with that life's texture, places the selection
        /// marker, then shows at most one equipment hint.
        /// </summary>
        private void OnUpdate(GameTime gameTime)
        {
            // Show the relevant number of icons
            for (int i = 0; i < m_IconsParent.Children.Count; i++)
            {
                SpriteComponent sprite = m_IconsParent.Children[i].Find<SpriteComponent>();
                // Icon i is shown only while there is a life at index i; with 3 lives, icons 0 to
                // 2 are shown and 3 and 4 are hidden.
                if (m_GameState.Lives.Count > i)
                {
                    // Show the icon
                    sprite.Visible = true;
                    sprite.Texture = m_Textures[(int)m_GameState.Lives[i]];

                    // Move the selection over the currently selected icon and show it
                    m_SelectionIndicator.Component.Position = sprite.Position;
                    m_SelectionIndicator.Component.Visible = true;
                    m_SelectionHint.Visible = true;
                }
                else
                {
                    // Hide the icon
                    sprite.Visible = false;
                }
            }

            // Hide the selection icon if there is only one kind of equipment remaining
            if (!(m_GameState.Lives.Count > 0) || !m_GameState.MultipleEquipmentTypes)
            {
                m_SelectionIndicator.Component.Visible = false;
                m_SelectionHint.Visible = false;
            }

            // Show the explosive hint
            m_ExplosiveHint.Visible = false;
            m_JammingHint.Visible = false;
            if (!m_GameState.ActiveEquipmentUsed)
            {
                // Equipment types other than Explosive and Jamming leave both hints hidden.
                switch (m_GameState.ActiveProjectileEquipment)
                {
                    case EquipmentType.Explosive:
                        m_ExplosiveHint.Visible = true;
                        break;

                    case EquipmentType.Jamming:
                        m_JammingHint.Visible = true;
                        break;
                }
            }
        }
    }
}
