/*
 * Popup shown at the end of a level run; the whole result is worked out once, in the constructor.
 * A level counts as passed when no alarm went off and no crates remain; it then turns each spare
 * life into points, stores a new high score, picks a grade and schedules its reveal, otherwise it
 * offers a retry. The screen transition fades the background, title and button prompt in and out.
 * HandleInput waits for the fade-in to finish, then sends the two buttons to the next level, a
 * retry or level select, and GoToNextLevelOrReturn unlocks progress and saves before it changes
 * screen.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

using TalneTix.GameFramework;

namespace Demolition
{
    public class StageCompletePopup : GameObject
    {
        /// <summary>
        /// Worked example: 3 spare lives add 3 * 200 = 600 to the score.
        /// </summary>
        private const int SCORE_FOR_UNUSED_LIFE = 200;

        /// <summary>
        /// Full opacity of the dark backing; Screen_TransitionChanged scales it by the transition
        /// position.
        /// </summary>
        private static readonly float BACKGROUND_ALPHA = 0.9f;


        private GameScreenComponent m_Screen;

        private ButtonText m_ButtonText;

        private GameStateComponent m_GameState;

        /// <summary>
        /// Set once in the constructor; it decides what both the A and B buttons do.
        /// </summary>
        private bool m_LevelCompleted;

        private LevelManagerComponent m_LevelManager;

        private SpriteComponent m_MenuBackground;

        private TextComponent m_TitleText;

        public StageCompletePopup(ScreenManager screenManager)
            : base("StageCompletePopup")
        {
            // Add self to its own popup list
            screenManager.Popups.Add(this);

            // Create screen component
            m_Screen = new GameScreenComponent();
            m_Screen.TransitionOnTime = 0.15f;
            m_Screen.TransitionOffTime = 0.15f;
            // Only the background, title and button prompt fade with the transition; the other
            // texts keep their own alpha.
            m_Screen.OnTransitionChanged = Screen_TransitionChanged;
            AddComponent(m_Screen);

            // Create input component
            InputHandlerComponent inputComponent = new InputHandlerComponent();
            inputComponent.HandleInput = HandleInput;
            AddComponent(inputComponent);

            // Create renderable component
            RenderableComponent renderComponent = new RenderableComponent();
            AddComponent(renderComponent);

            // Create background object
            GameObject background = new GameObject("PopupBg");
            Children.Add(background);

            // Create menu background sprite
            m_MenuBackground = new SpriteComponent();
            m_MenuBackground.Alpha = BACKGROUND_ALPHA;
            // A one-pixel black texture stretched to 0.6 x 0.6 and centred on the screen forms the
            // panel behind the text.
            m_MenuBackground.Texture = GetContentManager().Load<Texture2D>("GameFrameworkContent/Textures/1PixelBlack");
            m_MenuBackground.Size = new Vector2(0.6f, 0.6f);
            m_MenuBackground.Position = new Vector2(0.5f, 0.5f);
            background.AddComponent(m_MenuBackground);

            // Create text
            ComponentWrapper<TextComponent> title = new ComponentWrapper<TextComponent>("TitleText", this);
            m_TitleText = title.Component;
            m_TitleText.Color = Color.White;
            m_TitleText.Font = GetContentManager().Load<SpriteFont>("Content/Fonts/LargeFont");
            m_TitleText.Size = 0.06f;
            m_TitleText.Position = new Vector2(0.5f, 0.25f);
            m_TitleText.HorizontalAlignment = TextHorizontalAlignment.Center;

            // Create button text
            m_ButtonText = new ButtonText(this);
            m_ButtonText.TextFont = GetContentManager().Load<SpriteFont>("Content/Fonts/SmallFont");
            m_ButtonText.SetNaturalSize();
            m_ButtonText.Position = new Vector2(0.25f, 0.67f);
            m_ButtonText.HorizontalAlignment = TextHorizontalAlignment.Left;

            // Create lives text
            ComponentWrapper<TextComponent> livesText = new ComponentWrapper<TextComponent>("LivesText", this);
            livesText.Component.Color = Color.Green;
            livesText.Component.Font = GetContentManager().Load<SpriteFont>("Content/Fonts/LargeFont");
            livesText.Component.Size = 0.04f;
            livesText.Component.Position = new Vector2(0.5f, 0.35f);
            livesText.Component.HorizontalAlignment = TextHorizontalAlignment.Center;

            // Create score text
            ComponentWrapper<TextComponent> scoreText = new ComponentWrapper<TextComponent>("ScoreText", this);
            scoreText.Component.Color = Color.White;
            scoreText.Component.Font = GetContentManager().Load<SpriteFont>("Content/Fonts/LargeFont");
            scoreText.Component.Size = 0.16f;
            scoreText.Component.Position = new Vector2(0.5f, 0.4f);
            scoreText.Component.HorizontalAlignment = TextHorizontalAlignment.Center;

            // Create new high score text that is initially hidden
            ComponentWrapper<TextComponent> newHighText = new ComponentWrapper<TextComponent>("NewHighText", this);
            newHighText.Component.Color = Color.Green;
            newHighText.Component.Font = GetContentManager().Load<SpriteFont>("Content/Fonts/LargeFont");
            newHighText.Component.Size = 0.05f;
            newHighText.Component.Position = new Vector2(0.5f, 0.58f);
            newHighText.Component.HorizontalAlignment = TextHorizontalAlignment.Center;
            newHighText.Component.TextBuilder.Append("New High Score");
            newHighText.Component.Visible = false;

            // Create grade text
            ComponentWrapper<TextComponent> gradeText = new ComponentWrapper<TextComponent>("GradeText", this);
            gradeText.Component.Color = Color.White;
            // Starts fully transparent; only the animations started on a passed level make it
            // visible, so on failure the grade text never appears.
            gradeText.Component.Alpha = 0.0f;
            gradeText.Component.Font = GetContentManager().Load<SpriteFont>("Content/Fonts/LargeFont");
            gradeText.Component.Size = 0.05f;
            gradeText.Component.Position = new Vector2(0.61f, 0.68f);
            gradeText.Component.HorizontalAlignment = TextHorizontalAlignment.Left;
            gradeText.Component.TextBuilder.Append("Grade:");

            // Create grade sprite
            ComponentWrapper<SpriteComponent> gradeSprite = new ComponentWrapper<SpriteComponent>("GradeSprite", this);
            // Starts transparent for the same reason; the GradeA texture below is only a
            // placeholder that the grade switch replaces.
            gradeSprite.Component.Alpha = 0.0f;
            gradeSprite.Component.Position = new Vector2(0.73f, 0.7f);
            gradeSprite.Component.Size = new Vector2(0.07f, 0.1239f);
            gradeSprite.Component.Texture = GetContentManager().Load<Texture2D>("Content/Textures/GradeA");

            // Create event timer
            EventTimer timer = new EventTimer(this);

            // Connect to components
            m_GameState = Nearest<GameStateComponent>();
            m_LevelManager = Nearest<LevelManagerComponent>();

            // See if this was the highest level completed
            int levelIndex = m_LevelManager.CurrentLevel.Index;

            // A level fails on a triggered alarm even with no crates left; "< 1" counts zero or
            // any lower count as cleared.
            m_LevelCompleted = !m_GameState.AlarmTriggered && m_GameState.CratesRemaining < 1;
            if (m_LevelCompleted)
            {
                // Award points for the remaining lives
                int livesRemaining = m_GameState.Lives.Count;
                if (livesRemaining > 0)
                {
                    int awardedScore = livesRemaining * SCORE_FOR_UNUSED_LIFE;
                    m_GameState.Score += awardedScore;
                    // Lives are cleared once they are turned into points, so they are counted only
                    // once and the lives display shows none.
                    m_GameState.Lives.Clear();

                    // Show the awarded points
                    Nearest<SoundBankComponent>().Play("PointsAwarded");
                    // Singular wording for exactly one life; 2 lives read "2 Spare Lives:  +400".
                    if (livesRemaining < 2)
                    {
                        livesText.Component.TextBuilder.Append(livesRemaining.ToString() + " Spare Life:  +" + awardedScore.ToString());
                    }
                    else
                    {
                        livesText.Component.TextBuilder.Append(livesRemaining.ToString() + " Spare Lives:  +" + awardedScore.ToString());
                    }
                }

                // Show the total score
                m_TitleText.TextBuilder.Append("Room Complete");
                // The total includes the spare-life bonus added above.
                scoreText.Component.TextBuilder.Concat(m_GameState.Score);

                // Store the score if it's higher than the existing one
                int oldScore = m_LevelManager.HighScores[levelIndex];
                if (m_GameState.Score > oldScore)
                {
                    m_LevelManager.HighScores[levelIndex] = m_GameState.Score;
                    // The banner is shown only when a positive high score is beaten: a first clear
                    // with an old score of 0 and a new score of 350 is stored but not announced.
                    if (oldScore > 0)
                    {
                        newHighText.Component.Visible = true;
                    }
                }

                // Show grade text
                ScoreGrade grade = m_LevelManager.CurrentLevel.GetScoreGrade(m_GameState.Score);
                switch (grade)
                {
                    case ScoreGrade.A:
                        gradeSprite.Component.Texture = GetContentManager().Load<Texture2D>("Content/Textures/GradeA");
                        break;

                    case ScoreGrade.B:
                        gradeSprite.Component.Texture = GetContentManager().Load<Texture2D>("Content/Textures/GradeB");

                        break;

                    case ScoreGrade.C:
                        gradeSprite.Component.Texture = GetContentManager().Load<Texture2D>("Content/Textures/GradeC");

                        break;
                }

                // Create grade animations
                PropertyAnimation gradeAlphaAnimation = new PropertyAnimation<SpriteComponent, float>(this, new SpriteAlphaSetter(gradeSprite.Component), new FloatInterpolator(0.0f, 1.0f, InterpolationType.EaseOut), 0.7f);
                // Shrinks the sprite from three times its final size down to that size; it is
                // started only for grade A.
                PropertyAnimation gradeSizeAnimation = new PropertyAnimation<SpriteComponent, Vector2>(this, new SpriteSizeSetter(gradeSprite.Component), new Vector2Interpolator(gradeSprite.Component.Size * 3, gradeSprite.Component.Size, InterpolationType.EaseOut), 0.7f);
                PropertyAnimation gradeTextAnimation = new PropertyAnimation<TextComponent, float>(this, new TextAlphaSetter(gradeText.Component), new FloatInterpolator(0.0f, 1.0f, InterpolationType.EaseOut), 0.7f);

                // Show the grade in a timed event so we can perfectly sync it with a sound effect
                timer.At(0.7f, delegate()
                {
                    gradeAlphaAnimation.Start();
                    if (grade == ScoreGrade.A)
                    {
                        gradeSizeAnimation.Start();
                    }
                    gradeTextAnimation.Start();
                });

                if (grade == ScoreGrade.A)
                {
                    timer.At(1.1f, delegate()
                    {
                        Nearest<SoundBankComponent>().Play("GoodGrade");
                    });
                }

                // Start the event timer
                timer.Start();
            }
            else
            {
                m_TitleText.TextBuilder.Append("Try Again?");
                // On failure the score line is left empty.
                scoreText.Component.TextBuilder.Length = 0;
            }

            // Play the level-over sound
            if (m_LevelCompleted)
            {
                Nearest<SoundBankComponent>().Play("LevelPassed");
            }
            else if (!m_LevelCompleted && !m_GameState.AlarmTriggered)
            {
                Nearest<SoundBankComponent>().Play("LevelFailed");
            }

            // Change the button text based on the success/failure
            if (m_LevelCompleted)
            {
                m_ButtonText.SetText("{A} Next      {B} Retry");
            }
            else
            {
                // The single Yes/No prompt is centred on failure, while the two-choice prompt on
                // success stays left-aligned at 0.25.
                m_ButtonText.Position.X = 0.5f;
                m_ButtonText.HorizontalAlignment = TextHorizontalAlignment.Center;
                m_ButtonText.SetText("{A} Yes      {B} No");
            }
        }

        /// <summary>
        /// At transition position 0.5 the background alpha is 0.45 and the title and prompt are at
        /// 0.5.
        /// </summary>
        private void Screen_TransitionChanged(float transitionPosition)
        {
            m_MenuBackground.Alpha = transitionPosition * BACKGROUND_ALPHA;
            m_TitleText.Alpha = transitionPosition;
            m_ButtonText.Alpha = transitionPosition;
        }

        private void GoToGameplay()
        {
            // Transition this popup off and change to a new gameplay screen
            Game.ScreenManager.TransitionPopupOff(this);
            // Builds a fresh gameplay screen both for retries and for the next level; the next
            // level only differs because SetCurrentLevel is called first.
            Game.ScreenManager.TransitionTo(new GameplayScreen(Game.ScreenManager));
        }

        /// <summary>
        /// Unlocks what comes next and continues within a floor. At the end of a floor, or after
        /// the last level, it goes back to level select.
        /// </summary>
        private void GoToNextLevelOrReturn()
        {
            // See if the next level is on the same stage
            int currentFloor = m_LevelManager.CurrentLevel.Floor;
            // The next level is the next entry in the Levels list; with 10 levels and current
            // index 9, nothing follows and the player returns to level select.
            int nextLevelIndex = m_LevelManager.CurrentLevel.Index + 1;
            GameLevel nextLevel = null;
            if (nextLevelIndex < m_LevelManager.Levels.Count)
            {
                nextLevel = m_LevelManager.Levels[nextLevelIndex];
            }

            if (nextLevel != null)
            {
                // Unlock the next level and relevant floor
                if (nextLevel.Index > m_GameState.HighestUnlockedLevelIndex)
                {
                    m_GameState.HighestUnlockedLevelIndex = nextLevel.Index;
                }
                if (nextLevel.Floor > m_GameState.HighestUnlockedFloor)
                {
                    m_GameState.HighestUnlockedFloor = nextLevel.Floor;
                }
            }

            // If there is no (valid) next level or we're moving to a different floor, go back to the level select
            if (nextLevel == null || nextLevel.Floor != currentFloor)
            {
                // Save the game state for future runs
                m_GameState.SaveData();
                GoToStageSelect();
            }

            // Next level is on the current floor, go to it
            else
            {
                // Set before saving and before the gameplay screen is built, so both see the new
                // level.
                m_LevelManager.SetCurrentLevel(nextLevelIndex);

                // Save the game state for future runs
                m_GameState.SaveData();
                GoToGameplay();
            }
        }

        private void GoToStageSelect()
        {
            // Transition this popup off and change to the level select screen
            Game.ScreenManager.TransitionPopupOff(this);
            Game.ScreenManager.TransitionTo(new LevelSelectScreen(Game.ScreenManager, true));
        }

        private void HandleInput(InputContext inputContext)
        {
            // Ensure input is only handled when the screen is on top and active
            if (!m_Screen.IsOnTop || m_Screen.TransitionPosition < 1.0f)
            {
                return;
            }

            // A button goes to next stage or retries
            if (inputContext.IsSinglePress(Buttons.A, Game.PrimaryPlayer) ||
                inputContext.IsSinglePress(Keys.Enter) ||
                inputContext.IsSinglePress(Keys.Space))
            {
                if (m_LevelCompleted)
                {
                    GoToNextLevelOrReturn();
                }
                else
                {
                    GoToGameplay();
                }
            }

            // B button retries or returns to the stage select
            if (inputContext.IsSinglePress(Buttons.B, Game.PrimaryPlayer) ||
                inputContext.IsSinglePress(Keys.Escape))
            {
                if (m_LevelCompleted)
                {
                    GoToGameplay();
                }
                else
                {
                    GoToStageSelect();
                }
            }
        }
    }
}
