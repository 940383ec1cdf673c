/*
 * Shows a full-size credits image as its own screen and returns to a new TitleScreen when a
 * confirm or back key or button is pressed. It registers itself with the screen manager, fades in
 * over one second and out over half a second through the fade layer, and receives input through an
 * InputHandlerComponent.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalneTix.GameFramework;

namespace Demolition
{
    public class CreditsScreen : GameObject
    {
        private GameScreenComponent m_Screen;

        public CreditsScreen(ScreenManager screenManager)
            : base("CreditsScreen")
        {
            screenManager.Screens.Add(this);
            m_Screen = new GameScreenComponent();
            m_Screen.TransitionOnTime = 1.0f;
            m_Screen.TransitionOffTime = 0.5f;
            m_Screen.OnTransitionChanged = screenManager.FadeLayer.OnTransitionChanged;
            AddComponent(m_Screen);

            AddComponent(new InputHandlerComponent(HandleInput));

            ComponentWrapper<SpriteComponent> credits = new ComponentWrapper<SpriteComponent>(this);
            credits.Component.Position = new Vector2(0.5f, 0.5f);
            credits.Component.Size = new Vector2(1.0f, 1.0f);
            credits.Component.Texture = GetContentManager().Load<Texture2D>("Content/Textures/Credits");
        }

        private void HandleInput(InputContext inputContext)
        {
            // Input is ignored unless this is the topmost screen, so the credits screen does not
            // react while another screen covers it.
            if (m_Screen.IsOnTop == false)
            {
                return;
            }

            if (inputContext.IsSinglePress(Keys.Escape) || inputContext.IsSinglePress(Keys.Enter) || inputContext.IsSinglePress(Keys.Space) || inputContext.IsSinglePress(Buttons.Start) || inputContext.IsSinglePress(Buttons.A) || inputContext.IsSinglePress(Buttons.B))
            {
                // Each exit builds a fresh TitleScreen rather than returning to an existing one.
                Game.ScreenManager.TransitionTo(new TitleScreen(Game.ScreenManager));
            }
        }
    }
}
