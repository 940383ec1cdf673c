using TalneTix.GameFramework;

namespace Demolition
{
    /// <summary>
    /// Plays the current level's room.
    /// </summary>
    public class GameplayScreen : GameObject
    {
        public GameplayScreen(ScreenManager screenManager)
            : base("GameplayScreen")
        {
            screenManager.Screens.Add(this);

            m_Screen = new GameScreenComponent();
            m_Screen.TransitionOnTime = 0.5f;
            m_Screen.TransitionOffTime = 0.5f;
            m_Screen.OnTransitionChanged = screenManager.FadeLayer.OnTransitionChanged;
            AddComponent(m_Screen);
        }

        private GameScreenComponent m_Screen;
    }
}
