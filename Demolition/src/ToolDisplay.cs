/*
 * Shows the selected tool in a corner of the screen as its inventory texture beside a dollar sign
 * and its cost. Each update compares the tool manager's selected index with the one last drawn.
 * The texture is reloaded and the text rebuilt only when that index has changed.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalneTix.GameFramework;

namespace Demolition
{
    public class ToolDisplay : GameObject
    {
        SpriteComponent m_Icon;
        int m_LastToolIndex;
        ToolManagerComponent m_ToolManager;
        TextComponent m_Text;

        public ToolDisplay(GameObject parent)
            : base("InventoryDisplay", parent)
        {
            m_ToolManager = Nearest<ToolManagerComponent>();

            RenderableComponent renderComponent = new RenderableComponent();
            Components.Add(renderComponent);

            // -1 matches no tool index, so the first update fills in the icon and text.
            m_LastToolIndex = -1;

            ComponentWrapper<SpriteComponent> iconComponent = new ComponentWrapper<SpriteComponent>("InventoryIcon", this);
            m_Icon = iconComponent.Component;
            m_Icon.Alpha = 1.0f;
            m_Icon.Position = new Vector2(0.1f, 0.85f);
            float scale = 0.1f;
            // Width is 0.5625 times the height, giving 0.05625 by 0.1.
            m_Icon.Size = new Vector2(scale * 0.5625f, scale);
            // Blank placeholder until the first update loads the selected tool's texture.
            m_Icon.Texture = GetContentManager().Load<Texture2D>("GameFrameworkContent/Textures/Blank");

            ComponentWrapper<TextComponent> textComponent = new ComponentWrapper<TextComponent>(this);
            m_Text = textComponent.Component;
            m_Text.Font = GetContentManager().Load<SpriteFont>("GameFrameworkContent/Fonts/DebugFont");
            m_Text.IsShadowed = true;
            m_Text.Position = new Vector2(0.125f, 0.85f);
            m_Text.Size = 0.04f;

            UpdateableComponent updateComponent = new UpdateableComponent();
            updateComponent.OnUpdate = OnUpdate;
            Components.Add(updateComponent);
        }

        void OnUpdate(GameTime gameTime)
        {
            if (m_ToolManager.SelectedToolIndex == m_LastToolIndex)
                return;

            m_Icon.Texture = GetContentManager().Load<Texture2D>(m_ToolManager.SelectedTool.InventoryTexturePath);

            // Setting Length to 0 empties the existing builder so it is reused rather than
            // reallocated on each change.
            m_Text.TextBuilder.Length = 0;
            m_Text.TextBuilder.Append('$');
            m_Text.TextBuilder.Concat(m_ToolManager.SelectedTool.Cost);

            m_LastToolIndex = m_ToolManager.SelectedToolIndex;
        }
    }
}
