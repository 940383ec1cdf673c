/*
 * Shows "Score: " followed by the current score in the top-left corner. The constructor creates
 * one shadowed text component plus render and update components; OnUpdate rebuilds the text each
 * frame from GameStateComponent.Score, so the shown value follows the score with no other code
 * having to push changes.
 */
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using TalneTix.GameFramework;

namespace Demolition
{
    public class ScoreDisplay : GameObject
    {
        private GameStateComponent m_GameState;

        private ComponentWrapper<TextComponent> m_Text;

        public ScoreDisplay(GameObject parent)
            : base("ScoreDisplay", parent)
        {
            // Create render component
            RenderableComponent renderComponent = new RenderableComponent();
            AddComponent(renderComponent);

            // Create update component
            UpdateableComponent updateComponent = new UpdateableComponent(this.OnUpdate);
            AddComponent(updateComponent);

            // Create text
            TextComponent text = new TextComponent(50);
            m_Text = new ComponentWrapper<TextComponent>(this, text);
            text.Font = GetContentManager().Load<SpriteFont>("Content/Fonts/LargeFont");
            text.HorizontalAlignment = TextHorizontalAlignment.Left;
            text.IsShadowed = true;
            // Alignment is Left, so this position anchors the start of the text.
            text.Position = new Vector2(0.1f, 0.1f);
            text.Size = 0.045f;
            text.Color = Color.White;

            // Store references to other components
            m_GameState = Nearest<GameStateComponent>();
        }

        private void OnUpdate(GameTime gameTime)
        {
            // Show the current score
            m_Text.Component.TextBuilder.Length = 0;
            m_Text.Component.TextBuilder.Append("Score: ");
            // Appends the integer score through Concat on the builder rather than converting it
            // with ToString.
            m_Text.Component.TextBuilder.Concat(m_GameState.Score);
        }
    }
}
