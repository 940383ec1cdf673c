/*
 * Builds a popup that shows one level's title and best score over a dark panel. Once it is on top
 * and fully shown, A, Enter or Space starts that level and B or Escape closes it. SetLevel must be
 * called before any input arrives, because HandleInput reads the level that SetLevel stores. The
 * constructor only lays out the panel, the two empty texts and the button hint.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalneTix.GameFramework;

namespace Demolition
{
    /// <summary>
    /// Shows a level's title and best score; A starts the level, B closes the popup.
    /// </summary>
    public class StageDescriptionPopup : GameObject
    {
        public StageDescriptionPopup(ScreenManager screenManager)
            : base("StageDescriptionPopup")
        {
            screenManager.Popups.Add(this);

            m_Screen = new GameScreenComponent();
            m_Screen.TransitionOnTime = 0.15f;
            m_Screen.TransitionOffTime = 0.15f;
            AddComponent(m_Screen);
            AddComponent(new InputHandlerComponent(HandleInput));

            ComponentWrapper<SpriteComponent> background = new ComponentWrapper<SpriteComponent>("PopupBg", this);
            background.Component.Texture = GetContentManager().Load<Texture2D>("GameFrameworkContent/Textures/1PixelBlack");
            background.Component.Alpha = 0.9f;
            // Positions and sizes are fractions of the screen, so the panel is centred and covers
            // 60% of the width by 40% of the height.
            background.Component.Position = new Vector2(0.5f, 0.5f);
            background.Component.Size = new Vector2(0.6f, 0.4f);

            SpriteFont font = GetContentManager().Load<SpriteFont>("Content/Fonts/DialogFont");
            m_TitleText = new ComponentWrapper<TextComponent>("TitleText", this).Component;
            m_ScoreText = new ComponentWrapper<TextComponent>("ScoreText", this).Component;
            TextComponent[] texts = { m_TitleText, m_ScoreText };
            for (int i = 0; i < texts.Length; i++)
            {
                texts[i].Font = font;
                texts[i].SetNaturalSize(Game.GraphicsDevice);
                texts[i].Color = Color.White;
                texts[i].HorizontalAlignment = TextHorizontalAlignment.Center;
                // The title sits at 0.4 and the score at 0.5 of the height, one tenth apart, and
                // the button hint sits below them at 0.62.
                texts[i].Position = new Vector2(0.5f, 0.4f + i * 0.1f);
            }

            ButtonText buttonText = new ButtonText(this);
            buttonText.TextFont = GetContentManager().Load<SpriteFont>("Content/Fonts/SmallFont");
            buttonText.SetNaturalSize();
            buttonText.Position = new Vector2(0.5f, 0.62f);
            buttonText.HorizontalAlignment = TextHorizontalAlignment.Center;
            buttonText.SetText("{A} Start  {B} Back");
        }

        public void SetLevel(GameLevel level)
        {
            m_Level = level;
            // Setting Length to 0 empties the builder, so calling SetLevel again replaces the old
            // text instead of adding to it.
            m_TitleText.TextBuilder.Length = 0;
            m_TitleText.TextBuilder.Append(level.Title);
            m_ScoreText.TextBuilder.Length = 0;
            m_ScoreText.TextBuilder.Append("Best Score: ");
            // HighScores is indexed by the level's Index, so the level must come from this
            // LevelManagerComponent's Levels.
            m_ScoreText.TextBuilder.Concat(Nearest<LevelManagerComponent>().HighScores[level.Index]);
        }

        private void HandleInput(InputContext inputContext)
        {
            // Input is ignored while another popup is above this one or while it is still fading
            // in.
            if (!m_Screen.IsOnTop || m_Screen.TransitionPosition < 1.0f)
            {
                return;
            }

            if (inputContext.IsSinglePress(Buttons.A) || inputContext.IsSinglePress(Keys.Enter) || inputContext.IsSinglePress(Keys.Space))
            {
                // This runs before the gameplay screen is built, because that screen's constructor
                // reads CurrentLevel.
                Nearest<LevelManagerComponent>().SetCurrentLevel(m_Level.Index);
                Game.ScreenManager.TransitionPopupOff(this);
                Game.ScreenManager.TransitionTo(new GameplayScreen(Game.ScreenManager));
            }
            else if (inputContext.IsSinglePress(Buttons.B) || inputContext.IsSinglePress(Keys.Escape))
            {
                Game.ScreenManager.TransitionPopupOff(this);
            }
        }

        private GameLevel m_Level;
        private GameScreenComponent m_Screen;
        private TextComponent m_ScoreText;
        private TextComponent m_TitleText;
    }
}
