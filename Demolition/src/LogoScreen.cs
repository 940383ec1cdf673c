/*
 * Shows a logo over a full-screen black sprite, then moves on by itself or on a key press.
 * OnUpdate counts down one second only while the screen is on top and fully transitioned on, then
 * transitions to TitleScreen. Pressing a confirm or back key or button instead transitions to
 * StoryScreen with a very short fade-out.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalneTix.GameFramework;

namespace Demolition
{
    public class LogoScreen : GameObject
    {
        private GameScreenComponent m_Screen;
        /// <summary>
        /// Seconds left before the automatic move to TitleScreen; it only counts down once the
        /// fade-in has finished.
        /// </summary>
        private Single m_WaitTime;
        
        public LogoScreen(ScreenManager screenManager)
            : base("LogoScreen")
        {
            m_WaitTime = 1.0f;

            screenManager.Screens.Add(this);
            m_Screen = new GameScreenComponent();
            m_Screen.TransitionOnTime = 1.0f;
            m_Screen.TransitionOffTime = 1.0f;
            AddComponent(m_Screen);

            AddComponent(new InputHandlerComponent(HandleInput));

            AddComponent(new UpdateableComponent(OnUpdate));

            // Full-size black backdrop for the logo.
            ComponentWrapper<SpriteComponent> black = new ComponentWrapper<SpriteComponent>(this);
            black.Component.Position = new Vector2(0.5f, 0.5f);
            black.Component.Size = new Vector2(1.0f, 1.0f);
            black.Component.Texture = GetContentManager().Load<Texture2D>("GameFrameworkContent/Textures/1PixelBlack");

            ComponentWrapper<SpriteComponent> logo = new ComponentWrapper<SpriteComponent>(this);
            logo.Component.Position = new Vector2(0.5f, 0.5f);
            logo.Component.Texture = GetContentManager().Load<Texture2D>("Content/Textures/BridaNoSplash");
            // The logo keeps its texture's own size instead of being stretched to the screen.
            logo.Component.SetNaturalSize();

            m_Screen.OnTransitionChanged = screenManager.FadeLayer.OnTransitionChanged;
        }

        private void OnUpdate(GameTime gameTime)
        {
            Single seconds = (Single)gameTime.ElapsedGameTime.TotalSeconds;

            if (m_Screen.IsOnTop && m_Screen.TransitionPosition >= 1.0f)
            {
                m_WaitTime -= seconds;
                if (m_WaitTime < 0.0f)
                {
                    // Parking the timer at MaxValue stops later frames from calling TransitionTo
                    // again.
                    m_WaitTime = Single.MaxValue;
                    Game.ScreenManager.TransitionTo( new TitleScreen(Game.ScreenManager) );
                }
            }
        }

        private void HandleInput(InputContext inputContext)
        {
            // A screen that is not on top ignores input, so a skip cannot fire while another
            // screen covers it.
            if (m_Screen.IsOnTop == false)
            {
                return;
            }

            if (inputContext.IsSinglePress(Keys.Escape) || inputContext.IsSinglePress(Keys.Enter) || inputContext.IsSinglePress(Keys.Space) || inputContext.IsSinglePress(Buttons.Start) || inputContext.IsSinglePress(Buttons.A) || inputContext.IsSinglePress(Buttons.B))
            {
                // Shortened from one second to 0.05, so skipping leaves the logo almost at once.
                m_Screen.TransitionOffTime = 0.05f;
                Game.ScreenManager.TransitionTo(new StoryScreen(Game.ScreenManager));
            }
        }


    }
}
