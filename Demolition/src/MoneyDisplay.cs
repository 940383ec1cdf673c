/*
 * Draws a shadowed money readout whose text is rebuilt on every update from the player's money in
 * the nearest game state. When ShowMoneySpent is set and MoneySpent is non-zero, a "Spent" amount
 * follows on the same line. The game state is looked up once at construction and reused.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalneTix.GameFramework;

namespace Demolition
{
    public class MoneyDisplay : GameObject
    {
        GameStateComponent m_GameState;
        TextComponent m_Text;

        public int MoneySpent { get; set; }

        public bool ShowMoneySpent { get; set; }

        public MoneyDisplay(GameObject parent) :
            base("MoneyDisplay", parent)
        {
            var renderer = new RenderableComponent();
            Components.Add(renderer);

            m_Text = new TextComponent(40);
            m_Text.Font = GetContentManager().Load<SpriteFont>("GameFrameworkContent/Fonts/DebugFont");
            m_Text.IsShadowed = true;
            m_Text.Position = new Vector2(0.1f, 0.1f);
            m_Text.Size = 0.04f;

            new ComponentWrapper<TextComponent>(this, m_Text);

            var updater = new UpdateableComponent();
            updater.OnUpdate = OnUpdate;
            Components.Add(updater);

            // It must be reachable when this object is built, because it is not looked up again.
            m_GameState = Nearest<GameStateComponent>();

            MoneySpent = 0;
            ShowMoneySpent = false;
        }

        void OnUpdate(GameTime gameTime)
        {
            // Clearing the length reuses the same builder every frame rather than making a new
            // string.
            m_Text.TextBuilder.Length = 0;
            m_Text.TextBuilder.Append("$ ");
            m_Text.TextBuilder.Concat(m_GameState.PlayerMoney);

            // A spent amount of zero shows nothing, even when display is turned on.
            if (ShowMoneySpent && MoneySpent != 0)
            {
                m_Text.TextBuilder.Append("  ( Spent: $");
                m_Text.TextBuilder.Concat(MoneySpent);
                m_Text.TextBuilder.Append(" )");
            }
        }
    }
}
